/*
 * Drives one shelf slot of the shop. Reset fills labels and sprites from a CommonShopData, and
 * Update plays a timed horizontal flip. ItemOnClick checks the slot and the player's money before
 * handing the purchase to the market UI. While no data is set, the read-only properties return
 * zero or default ids, and clicks do nothing.
 */
using System;
using UnityEngine;

/// <summary>
/// 商店中的一个货架: 显示商品(CommonShopData), 点击购买, 刷新时播放翻牌动画.
/// </summary>
public class MarketItem : MonoBehaviour
{
    public const float REFRESH_ANIMATION_TIME = 0.3f;

    public UISprite iconSprite;
    public UILabel nameLabel;
    public UILabel numberLabel;
    public UISprite moneySprite;
    public UILabel priceLabel;
    public GameObject soldMark;
    public GameObject cutMark;

    private CommonShopData shopData;
    private bool isSold;
    private float animationDelay;
    /// <summary>
    /// A negative value means no animation is running; RefreshAnimation sets it to 0 and
    /// ResetAnimation sets it back to -1.
    /// </summary>
    private float animationTime = -1f;

    public int Index { get { return shopData != null ? shopData.pos : 0; } }

    public int ItemId { get { return shopData != null ? shopData.rid : 0; } }

    public ItemType ItemType { get { return shopData != null ? (ItemType)shopData.type : ItemType.Resource; } }

    public int SellingResourceAmount { get { return shopData != null ? shopData.num : 0; } }

    public ResourceId MoneyResourceId { get { return shopData != null ? (ResourceId)shopData.currency : ResourceId.Diamond; } }

    public int MoneyResourceAmount { get { return shopData != null ? shopData.price : 0; } }

    public bool IsCut { get { return shopData != null && shopData.isCut; } }

    public bool IsSold
    {
        get { return isSold; }
        set
        {
            isSold = value;
            if (soldMark != null)
            { soldMark.SetActive(isSold); }
        }
    }

    public bool IsAnimationPlaying { get { return animationTime >= 0f; } }

    /// <summary>
    /// 显示新的商品.
    /// </summary>
    public void Reset(CommonShopData whichShopData)
    {
        shopData = whichShopData;
        // Requires non-null data. Setting through IsSold also shows or hides soldMark.
        IsSold = !shopData.canBuy;

        BaseAdaptedItemData itemData = ItemHelper.CreateAdaptedItemData(shopData.rid, (ItemType)shopData.type);
        if (iconSprite != null && itemData != null)
        { iconSprite.spriteName = itemData.SpriteName; }
        if (nameLabel != null && itemData != null)
        { nameLabel.text = itemData.Name; }
        if (numberLabel != null)
        { numberLabel.text = shopData.num.ToString(); }
        Resource money;
        if (moneySprite != null && GameSystem.Resources.TryGetValue(MoneyResourceId, out money))
        { moneySprite.spriteName = money.SpriteNameText; }
        if (priceLabel != null)
        { priceLabel.text = shopData.price.ToString(); }
        if (cutMark != null)
        { cutMark.SetActive(shopData.isCut); }
    }

    /// <summary>
    /// delay秒后播放刷新(翻牌)动画.
    /// </summary>
    public void RefreshAnimation(float delay)
    {
        animationDelay = delay;
        animationTime = 0f;
        transform.localScale = Vector3.one;
    }

    public void ResetAnimation()
    {
        animationTime = -1f;
        transform.localScale = Vector3.one;
    }

    void Update()
    {
        if (!IsAnimationPlaying)
        { return; }
        // The delay runs out first while animationTime stays at 0, so slots given growing delays
        // flip one after another.
        if (animationDelay > 0f)
        {
            animationDelay -= RealTime.deltaTime;
            return;
        }
        animationTime += RealTime.deltaTime;
        float rate = Mathf.Clamp01(animationTime / REFRESH_ANIMATION_TIME);
        // Width shrinks to zero halfway and grows back. Over 0.3 s, rate 0 gives scale 1, 0.25
        // gives 0.5, 0.5 gives 0, and 1 gives 1 again, which reads as a card flipping.
        transform.localScale = new Vector3(Mathf.Abs(1f - 2f * rate), 1f, 1f);
        // Restores full scale and stops, so the next Update returns at once.
        if (rate >= 1f)
        { ResetAnimation(); }
    }

    /// <summary>
    /// 点击购买: 已售出或钱不够时提示, 否则交给商店界面购买.
    /// </summary>
    public void ItemOnClick()
    {
        // Clicks during a flip are ignored, so a purchase never targets a slot whose contents are
        // changing.
        if (shopData == null || IsSold || IsAnimationPlaying)
        { return; }
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        // Without enough money, a dialog names the currency and no purchase is requested.
        if (GameSystem.GetResourceCount(MoneyResourceId) < MoneyResourceAmount)
        {
            string msg = string.Format(LocalizationTool.GetText("resource_not_enough"), GameSystem.Resources[MoneyResourceId].NameText);
            UISystem.ShowDialog(msg, null, ConfirmStyle.Yes, XiaoChanStyle.naughty);
            return;
        }
        UISystem.Instance.marketUI.BuyItem(this);
    }
}

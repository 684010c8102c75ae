/*
 * Shows one exclusive-shop entry built from a TraderData and turns a click on it into a purchase
 * request. Reset fills in the icon, title and price, and decides whether the info sprite shows. It
 * also keeps one subscription to the diamond count, so the price color follows the player's
 * balance; OnDestroy removes that subscription. ItemOnClick checks the remaining buy count and the
 * YuanBao balance in turn, then asks for confirmation before passing the trader ID to
 * exclusiveShopUI.BuyShopItem.
 */
using UnityEngine;
using SLGSanGuo.DataClass;

public class ExclusiveShopItem : MonoBehaviour
{
    public UILabel titleLabel;
    public UILabel costLabel;
    public UISprite infoSprite;
    public Transform iconRoot;
    public GameObject discount;

    /// <summary>
    /// Adapted view of the goods, built in Reset; InfoOnClick and ItemOnClick both read it, so
    /// Reset must run before either click is handled.
    /// </summary>
    BaseAdaptedItemData mItemData;

    int mCost;
    int mItemCount;

    TraderData mTraderData;
    public TraderData TraderData { get { return mTraderData; } }

    public void Reset(TraderData traderData)
    {
        // Unsubscribes before the data is replaced, so calling Reset repeatedly leaves at most one
        // handler on the diamond event.
        if (mTraderData != null)
        {
            GameSystem.Resources[ResourceId.Diamond].Event_CountChanged -= UpdateCostLabelColor;
        }

        mTraderData = traderData;

        if (mTraderData != null)
        {
            GameSystem.Resources[ResourceId.Diamond].Event_CountChanged += UpdateCostLabelColor;
        }

        mItemData = ItemHelper.CreateAdaptedItemData(mTraderData.Goods, (ItemType)mTraderData.Type);
		mCost = traderData.price;
        mItemCount = traderData.num;
        ItemHelper.GetIconItem(mItemData, iconRoot);
        costLabel.text = mCost.ToString();
        // The title is the name, then "x", then the count; for example a name of Sword with num 5
        // gives "Swordx5".
        titleLabel.text = mItemData.Name + "x" + mItemCount;

        // The info sprite is shown only for these four item types and hidden for every other type.
        if (mItemData.ItemType == ItemType.Hero
            || mItemData.ItemType == ItemType.Prop
            || mItemData.ItemType == ItemType.Soldier
            || mItemData.ItemType == ItemType.HeroSoul)
        {
            infoSprite.gameObject.SetActive(true);
        }
        else
        {
            infoSprite.gameObject.SetActive(false);
        }
        // Sets the starting color; later changes arrive through the diamond event subscribed
        // above.
        UpdateCostLabelColor();
    }

    void OnDestroy()
    {
        if (mTraderData != null)
        {
            GameSystem.Resources[ResourceId.Diamond].Event_CountChanged -= UpdateCostLabelColor;
        }
    }

    /// <summary>
    /// Matches the Event_CountChanged signature; the resource argument is ignored and the color is
    /// simply recomputed.
    /// </summary>
    void UpdateCostLabelColor(Resource whichResource)
    {
        UpdateCostLabelColor();
    }

    void UpdateCostLabelColor()
    {
        if (mTraderData != null)
        {
            // The price counts as affordable when the diamond count is at least the price: with a
            // price of 100, 100 diamonds give the affordable color and 99 give red.
            if (GameSystem.GetResourceCount(ResourceId.Diamond) >= mTraderData.price)
            {
                costLabel.color = Constant.ColorByteToFloat(255, 237, 0, 255);
            }
            else
            {
                costLabel.color = Color.red;
            }
        }
    }

    /// <summary>
    /// 点击物品   
    /// </summary>
    public void ItemOnClick()
    {
        // Checks run in order: remaining buy count, then YuanBao, then an already-owned hero; the
        // first failed check shows its dialog and no purchase is requested.
        if (Constant.TRADER_BUY_MAX > Player.TraderBuyCount)
        {
            if (Player.YuanBao >= mTraderData.price)//判断元宝是否足够
            {
                //英雄且已拥有提示弹窗
                if (mItemData.ItemType == ItemType.Hero && GameSystem.Heros[(HeroId)(mItemData.ItemId)].Gained)
                {
                    UISystem.ShowDialog(LocalizationTool.GetText("has_gain_this_hero"),
                        string.Empty,
                        ConfirmStyle.Yes, XiaoChanStyle.normal);
                    return;
                }
                //购买确认
                string ownText = mItemData.GetCurrentOwnText();
                // Both branches send the same BuyShopItem request on confirm; they differ only in
                // whether the owned-count text is added on a new line.
                if (string.IsNullOrEmpty(ownText))
                {
                    UISystem.ShowDialog(LocalizationTool.GetText("buy_confirm_content"),
                                    LocalizationTool.GetText("buy_confirm_title"), ConfirmStyle.Yes, XiaoChanStyle.normal, flag =>
                                    {
                                        if (flag)
                                        {
                                            UISystem.Instance.exclusiveShopUI.BuyShopItem(mTraderData.ID);
                                        }
                                    });
                }
                else
                {
                    UISystem.ShowDialog(LocalizationTool.GetText("buy_confirm_content") + "\n" + ownText,
                                    LocalizationTool.GetText("buy_confirm_title"), ConfirmStyle.Yes, XiaoChanStyle.normal, flag =>
                                    {
                                        if (flag)
                                        {
                                            UISystem.Instance.exclusiveShopUI.BuyShopItem(mTraderData.ID);
                                        }
                                    });
                }
            }
            else
            {
                // Not enough YuanBao: RechargeUI.JumpToRechargeUI is passed as the dialog
                // callback, along with the "jump_to" text.
                UISystem.ShowDialog(LocalizationTool.GetText("diamond_not_enough"), null,
                                    ConfirmStyle.Yes, XiaoChanStyle.naughty, RechargeUI.JumpToRechargeUI, null, LocalizationTool.GetText("jump_to"));
            }
        }
        else
            UISystem.ShowDialog(string.Format(LocalizationTool.GetText("not_enough_buy_count"), Player.TraderResetCost), null,
                                ConfirmStyle.YesNo, XiaoChanStyle.naughty, (flag)=> {
                                    // The buy count is used up; on confirm, exclusiveShopUI resets
                                    // it, at the cost from Player.TraderResetCost shown in the
                                    // message.
                                    if (flag)
                                    {
                                        UISystem.Instance.exclusiveShopUI.ResetBuyCountOnCLick();
                                    }
                                });
    }

    public void InfoOnClick()
    {
        mItemData.ShowInfoDialog();
    }

    public void ShowDiscount()
    {
        discount.SetActive(false);
    }
}

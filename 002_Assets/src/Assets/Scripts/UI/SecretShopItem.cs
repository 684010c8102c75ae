/*
 * One slot of the secret shop. It shows the goods' icon, name with count, price and an info
 * marker, and colours the price by whether the player's diamonds cover it. Reset binds the slot to
 * a SecretShopData and follows diamond count changes so the colour stays current; OnDestroy drops
 * that subscription. A click checks the buy limit, then YuanBao against the price, then whether a
 * hero is already owned. Only after those checks does it ask for confirmation and call the shop
 * UI's BuyShopItem with the entry's ID.
 */
using UnityEngine;
using System;
using SLGSanGuo.DataClass;
public class SecretShopItem : MonoBehaviour
{
    public UILabel titleLabel;
    public UILabel costLabel;
    public UISprite infoSprite;

    public Transform iconRoot;

    public BaseIconItem heroSoulIconItem;

    private BaseAdaptedItemData mItemData;
    private int mCost;
    private int mItemCount;
    private SecretShopData mSecretShopData;

    public GameObject discount;

    public SecretShopData SecretShopData
    {
        get { return mSecretShopData; }
    }

    /// <summary>
    /// Removes the diamond handler for the old data before adding one for the new data, so a slot
    /// holds at most one subscription. The lines below read from secretData, so it must be
    /// non-null.
    /// </summary>
    public void Reset(SecretShopData secretData)
    {
        if (mSecretShopData != null)
        {
            GameSystem.Resources[ResourceId.Diamond].Event_CountChanged -= UpdateCostLabelColor;
        }
        mSecretShopData = secretData;
        if (mSecretShopData != null)
        {
            GameSystem.Resources[ResourceId.Diamond].Event_CountChanged += UpdateCostLabelColor;
        }
        
        // The entry's numeric Type is cast to ItemType and, with Goods, decides the icon, name and
        // item kind.
        mItemData = ItemHelper.CreateAdaptedItemData(secretData.Goods,(ItemType) secretData.Type);
        mCost = secretData.price;
        mItemCount = secretData.num;
        
        ItemHelper.GetIconItem(mItemData, iconRoot,false);
        
		costLabel.text = mCost.ToString();
            // Title is the name, "x" and the count, e.g. a count of 5 gives "Namex5".
            titleLabel.text = mItemData.Name + "x" + mItemCount;
        // The info marker shows only for heroes, props, soldiers and hero souls; InfoOnClick opens
        // their info dialog.
        if (mItemData.ItemType == ItemType.Hero ||
            mItemData.ItemType == ItemType.Prop ||
           mItemData.ItemType == ItemType.Soldier||
            mItemData.ItemType == ItemType.HeroSoul
            )
        {
            infoSprite.gameObject.SetActive(true);
        }
        else
        {
            infoSprite.gameObject.SetActive(false);
        }
        UpdateCostLabelColor();
    }

    public void ItemOnClick()
    {
        
        // Buying is allowed while purchases so far are below Constant.SECRET_SHOP_BUY_MAX.
        if (Constant.SECRET_SHOP_BUY_MAX > Player.SecretShopBuyCount)
        {
            if (Player.YuanBao >= mSecretShopData.price)
            {
                // An already gained hero is refused with a notice before any confirmation appears.
                if (mItemData.ItemType == ItemType.Hero && GameSystem.Heros[(HeroId)mItemData.ItemId].Gained == true)
                {
                    UISystem.ShowDialog(LocalizationTool.GetText("has_gain_this_hero"), string.Empty, ConfirmStyle.Yes, XiaoChanStyle.normal);
                    return;
                }
                // If the item reports an owned amount, that text goes on a new line under the
                // confirmation text; otherwise only the base text shows. Either way the purchase
                // happens only on a true result.
                string currentOwnText = mItemData.GetCurrentOwnText();

                if(string.IsNullOrEmpty(currentOwnText))
                {
                    UISystem.ShowDialog(LocalizationTool.GetText("buy_confirm_content"),
                    LocalizationTool.GetText("buy_confirm_title"),
                    ConfirmStyle.Yes,
                    XiaoChanStyle.normal,
                    new Action<bool>((bool result) =>
                    {
                        if (result == true)
                        {
                            UISystem.Instance.secretShopUI.BuyShopItem(mSecretShopData.ID);
                        }
                    }
                    )
                    );
                    
                }
                else
                {
                    UISystem.ShowDialog(LocalizationTool.GetText("buy_confirm_content") + "\n" + currentOwnText,
                        LocalizationTool.GetText("buy_confirm_title"),
                        ConfirmStyle.Yes,
                        XiaoChanStyle.normal,
                        new Action<bool>((bool result) =>
                        {
                            if (result == true)
                            {
                                UISystem.Instance.secretShopUI.BuyShopItem(mSecretShopData.ID);
                            }
                        }
                        )
                        );
                   
                }
              
            }
            else
            {
                // Not enough YuanBao: the dialog's yes button, labelled with the "jump_to" text,
                // opens the recharge UI.
                UISystem.ShowDialog(LocalizationTool.GetText("diamond_not_enough"), null,
                    ConfirmStyle.Yes, XiaoChanStyle.naughty, RechargeUI.JumpToRechargeUI, null, LocalizationTool.GetText("jump_to"));
            }
        }
        else
        {
            // Buy limit reached: the message includes the reset cost, and yes calls the shop UI's
            // ResetBuyCountOnCLick.
            UISystem.ShowDialog(string.Format(LocalizationTool.GetText("not_enough_buy_count"), Player.SecretShopResetCost), null,
                ConfirmStyle.YesNo, XiaoChanStyle.naughty, new Action<bool>(
                    (bool flag) =>
                    {
                        if (flag == true)
                        {
                            UISystem.Instance.secretShopUI.ResetBuyCountOnCLick();
                        }
                    })
                 );
        }
    }

    public void InfoOnClick()
    {
        mItemData.ShowInfoDialog();
    }

    void OnDestroy()
    {
        if (mSecretShopData != null)
        {
            GameSystem.Resources[ResourceId.Diamond].Event_CountChanged -= UpdateCostLabelColor;
        }
    }

    /// <summary>
    /// Matches the event's signature; the resource argument is ignored.
    /// </summary>
    void UpdateCostLabelColor(Resource whichResource)
    {
        UpdateCostLabelColor();
    }

    /// <summary>
    /// Gold-yellow (255, 237, 0) when the diamond count is at least the price, red otherwise; does
    /// nothing before Reset.
    /// </summary>
    void UpdateCostLabelColor()
    {
        if (mSecretShopData != null)
        {
            if (GameSystem.GetResourceCount(ResourceId.Diamond) >= mSecretShopData.price)
            {
                costLabel.color = Constant.ColorByteToFloat(255, 237, 0, 255);
            }
            else
            {
                costLabel.color = Color.red;
            }

        }
    }
	
	public void ShowDiscount()
	{ 
		discount.SetActive(false) ;
	}
}

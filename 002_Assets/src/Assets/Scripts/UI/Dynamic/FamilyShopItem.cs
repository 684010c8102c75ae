/*
 * Shows one family shop slot: the item icon and name, the price with its currency sprite, and
 * covers for sold and cut slots. The price is coloured by whether the player's family coins cover
 * it, and Reset keeps one coin-count subscription per item for this. The buy button checks
 * currency and duplicate heroes, asks for confirmation and then hands the purchase to the shop
 * content.
 */
using System;
using UnityEngine;

public class FamilyShopItem : MonoBehaviour
{
	public Transform iconRoot;

	public UILabel itemNameLabel;

	public UISprite coinSprite;

	public UILabel itemCostCountLabel;

	public UISprite infoSprite;

	public GameObject soldCoverObject;

	public GameObject cutCoverObject;

	private BaseAdaptedItemData mItemData;

	private FamilyShopdata mFamilyShopData;

	public FamilyShopdata FamilyShopData => mFamilyShopData;

	/// <summary>
	/// Sold is stored as the inverse of canBuy on the bound record. Because that record is the same
	/// object held in the shop's data list, setting this property also updates the list.
	/// </summary>
	public bool IsSold
	{
		get
		{
			return !mFamilyShopData.canBuy;
		}
		set
		{
			mFamilyShopData.canBuy = !value;
			soldCoverObject.SetActive(value);
		}
	}

	public bool IsCut
	{
		get
		{
			return mFamilyShopData.isCut;
		}
		set
		{
			mFamilyShopData.isCut = value;
			cutCoverObject.SetActive(value);
		}
	}

	/// <summary>
	/// Removes the previous coin-count handler before adding the new one, so an item reused from
	/// the pool does not collect duplicate handlers. A null record leaves the item unsubscribed and
	/// its visuals unchanged.
	/// </summary>
	public void Reset(FamilyShopdata pFamilyShopData)
	{
		if (mFamilyShopData != null)
		{
			Resource resource = GameSystem.Resources[ResourceId.FamilyCoin];
			resource.Event_CountChanged = (Action<Resource>)Delegate.Remove(resource.Event_CountChanged, new Action<Resource>(UpdateCostLabelColor));
		}
		mFamilyShopData = pFamilyShopData;
		if (mFamilyShopData != null)
		{
			Resource resource2 = GameSystem.Resources[ResourceId.FamilyCoin];
			resource2.Event_CountChanged = (Action<Resource>)Delegate.Combine(resource2.Event_CountChanged, new Action<Resource>(UpdateCostLabelColor));
		}
		if (mFamilyShopData == null)
		{
			return;
		}
		soldCoverObject.SetActive(!mFamilyShopData.canBuy);
		cutCoverObject.SetActive(mFamilyShopData.isCut);
		mItemData = null;
		mItemData = ItemHelper.CreateAdaptedItemData(mFamilyShopData.rid, (ItemType)mFamilyShopData.type);
		ItemHelper.GetIconItem(mItemData, iconRoot);
		coinSprite.spriteName = GameSystem.Resources[(ResourceId)mFamilyShopData.currency].SpriteNameText;
		itemCostCountLabel.text = $"{mFamilyShopData.price}";
		itemNameLabel.text = $"{mItemData.Name}x{mFamilyShopData.num}";
		// The info icon is shown only for heroes, props, soldiers, hero souls and resources.
		if (mItemData.ItemType == ItemType.Hero || mItemData.ItemType == ItemType.Prop || mItemData.ItemType == ItemType.Soldier || mItemData.ItemType == ItemType.HeroSoul || mItemData.ItemType == ItemType.Resource)
		{
			infoSprite.gameObject.SetActive(value: true);
		}
		else
		{
			infoSprite.gameObject.SetActive(value: false);
		}
		// Colours the price once at bind time; after that the coin-count event keeps it current.
		UpdateCostLabelColor(null);
	}

	public void ButtonBuyOnClick()
	{
		if (!IsSold)
		{
			// The check uses the slot's own currency. The confirmation text is built without a
			// selected item, so the dialog depends only on this item's data.
			if (GameSystem.Resources[(ResourceId)mFamilyShopData.currency].ResourceCount >= mFamilyShopData.price)
			{
				// A hero the player has already gained cannot be bought again; a dialog explains
				// this and nothing else happens.
				if (mItemData.ItemType == ItemType.Hero && GameSystem.Heros[(HeroId)mItemData.ItemId].Gained)
				{
					UISystem.ShowDialog(LocalizationTool.GetText("has_gain_this_hero"), string.Empty, ConfirmStyle.Yes, XiaoChanStyle.normal);
				}
				else
				{
					string currentOwnText = mItemData.GetCurrentOwnText();
					// When the item reports how many the player already owns, that text is added
					// below the confirmation line.
					if (string.IsNullOrEmpty(currentOwnText))
					{
						UISystem.ShowDialog(LocalizationTool.GetText("buy_confirm_content"), LocalizationTool.GetText("buy_confirm_title"), ConfirmStyle.Yes, XiaoChanStyle.normal, delegate(bool result)
						{
							if (result)
							{
								UISystem.Instance.familyUI.familyShopContent.BuyShopItem(this);
							}
						});
					}
					else
					{
						UISystem.ShowDialog(LocalizationTool.GetText("buy_confirm_content") + "\n" + currentOwnText, LocalizationTool.GetText("buy_confirm_title"), ConfirmStyle.Yes, XiaoChanStyle.normal, delegate(bool result)
						{
							if (result)
							{
								UISystem.Instance.familyUI.familyShopContent.BuyShopItem(this);
							}
						});
					}
				}
			}
			else
			{
				UISystem.ShowDialog(LocalizationTool.GetText("family_coin_not_enough"), null, ConfirmStyle.NoButton, XiaoChanStyle.naughty);
			}
		}
	}

	public void ButtonInfoOnClick()
	{
		mItemData.ShowInfoDialog();
	}

	/// <summary>
	/// Matches the Action&lt;Resource&gt; signature of the coin-count event and ignores its
	/// argument.
	/// </summary>
	private void UpdateCostLabelColor(Resource whichResource)
	{
		UpdateCostLabelColor();
	}

	private void UpdateCostLabelColor()
	{
		if (mFamilyShopData != null)
		{
			// This colour check always compares against family coins, whatever the slot's
			// currency; the price is shown in a fixed colour when affordable and in red otherwise.
			if (GameSystem.GetResourceCount(ResourceId.FamilyCoin) >= mFamilyShopData.price)
			{
				itemCostCountLabel.color = Constant.ColorByteToFloat(255, 237, 0, 255);
			}
			else
			{
				itemCostCountLabel.color = Color.red;
			}
		}
	}
}

/*
 * One purchasable entry in the faction battle shop. Init fills it from a shop id, a price and the
 * item to display. A tap checks the medal balance and hero ownership, asks for confirmation and
 * sends the exchange request. The callback stores the server's medal count, grants the reward and
 * redraws the shop. Init must run before a tap, since the click handler reads mItemData and
 * itemPrice.
 */
using UnityEngine;
using System;
using SimpleJson;

public class FactionBattleShopItem : MonoBehaviour
{
	public UILabel labelTitle;
	public GameObject cutIcon;
	public UISprite spriteMedal;
	public UISprite infoSprite;
	public UILabel labelCost;
	public Transform iconRoot;
	
	public BaseIconItem heroSoulIconItem;
	
	private BaseAdaptedItemData mItemData;
	
	/// <summary>
	/// The shop entry id sent to the server, kept apart from the ID argument that builds the
	/// displayed item.
	/// </summary>
	private int itemID;
	private int itemPrice;
	
	public void Init(int num, int itemId, int price, int ID, ItemType type)
	{
		itemID = itemId;
		itemPrice = price;
		
		mItemData = ItemHelper.CreateAdaptedItemData(ID, type);
		ItemHelper.GetIconItem(mItemData, iconRoot);
		
		spriteMedal.spriteName = GameSystem.Resources[ResourceId.FactionBattleMedal].SpriteNameText;
		
		// The quantity shows only above one: num 3 gives the name followed by " x 3", and num 1 or
		// less gives the name alone.
		if (num > 1)
		{
			labelTitle.text = string.Format("{0} x {1}", mItemData.Name, num);
		}
		else
		{
			labelTitle.text = mItemData.Name;
		}
		labelCost.text = price.ToString();
		cutIcon.gameObject.SetActive(false);
		infoSprite.gameObject.SetActive(false);
	}
	
	public void ShopItemBottonOnClick()
	{
		#region 军团勋章
		if (Player.FactionBattleMedal >= itemPrice)
		{
			// A hero the player has already gained is refused before any request.
			if (mItemData.ItemType == ItemType.Hero && GameSystem.Heros[(HeroId)mItemData.ItemId].Gained)
			{
				UISystem.ShowDialog(LocalizationTool.GetText("has_gain_this_hero"), string.Empty, ConfirmStyle.Yes, XiaoChanStyle.normal);
				return;
			}
			// The two dialog branches differ only in body text: when the item returns an ownership
			// text, it is added after a newline.
			string temp = mItemData.GetCurrentOwnText();
			if (string.IsNullOrEmpty(temp))
			{
				UISystem.ShowDialog(LocalizationTool.GetText("buy_confirm_content"), LocalizationTool.GetText("buy_confirm_title"),
					ConfirmStyle.Yes, XiaoChanStyle.normal, (result) =>
					{
						if (result)
						{
							NetworkManager.FactionBattleShopExchangeGoods(itemID, Player.FactionBattleType,
								FactionShopExchangeGoodsCallBack);
						}
					});
			}
			else
			{
				UISystem.ShowDialog(LocalizationTool.GetText("buy_confirm_content") + "\n" + temp, LocalizationTool.GetText("buy_confirm_title"),
					ConfirmStyle.Yes, XiaoChanStyle.normal, (result) =>
					{
						if (result)
						{
							NetworkManager.FactionBattleShopExchangeGoods(itemID, Player.FactionBattleType,
								FactionShopExchangeGoodsCallBack);
						}
					});
			}
		}
		else
		{
			// With too few medals the dialog's button jumps to the recharge screen instead of
			// buying.
			UISystem.ShowDialog(LocalizationTool.GetText("factionBatlleMedal_not_enough"), null,
				ConfirmStyle.Yes, XiaoChanStyle.naughty, RechargeUI.JumpToRechargeUI, null, LocalizationTool.GetText("jump_to"));
		}
		#endregion
	}
	
	public void FactionShopExchangeGoodsCallBack(JsonObject data)
	{
		int code = Convert.ToInt32(data["code"]);
		string msg = Convert.ToString(data["msg"]);
		
		Debug.Log(string.Format("FactionShopExchangeGoodsCallBack  --------------- with code:{0} data:{1} msg{2}", code, data, msg));
		
		// Only CODE_OK changes state; the server's medalNum replaces the local balance, so the
		// price is never subtracted locally. Other codes are just logged.
		if (NetworkManager.CODE_OK == code)
		{
			Player.FactionBattleMedal = Convert.ToInt32(data["medalNum"]);
			ItemHelper.ReceiveItems(data["reward"] as JsonObject);
			
			UISystem.Instance.factionBattleShopUI.RefreshInfo();
		}
	}
}

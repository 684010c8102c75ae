/*
 * Runs the family shop: it loads slot data from the server, shows it in a pooled grid of item
 * views, buys items and pays for rerolls. Each server reply is parsed into FamilyShopdata records
 * in mFamilyShopDataList, and RefreshItems then fits the number of views to that list and binds
 * record k to view k. Views that are not needed are parked under the recycle transform and reused
 * before any new prefab is made. A purchase starts in FamilyShopItem, comes back here through
 * BuyShopItem, and its reply marks the matching slot sold.
 */
using SimpleJson;
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One shop slot as the server sends it; pos identifies the slot and is what the purchase reply
/// refers to.
/// </summary>
public class FamilyShopdata
{
	public int rid;

	public int num;

	public int type = 1;

	public int pos = 1;

	public int price;

	public int currency = 1001;

	public bool canBuy = true;

	public bool isCut;
}
public class FamilyShopContent : MonoBehaviour
{
	public UILabel familyCoinLabel;

	public UIGrid grid;

	public UIScrollView scrollView;

	public Transform recycle;

	private GameObject mFamilyShopItemPrefab;

	private bool mIsInited;

	private List<FamilyShopItem> mFamilyShopItemList = new List<FamilyShopItem>();

	private List<FamilyShopdata> mFamilyShopDataList = new List<FamilyShopdata>();

	private List<FamilyShopItem> mRecycledFamilyShopItemList = new List<FamilyShopItem>();

	/// <summary>
	/// True until the shop has fetched once after being enabled, and set true again when the family
	/// UI's quit-queue event fires, so enabling the shop again does not refetch each time.
	/// </summary>
	private bool mCanRefresh = true;

	/// <summary>
	/// Lazy one-time setup, guarded by mIsInited and called from every public entry point, so the
	/// prefab and event subscriptions exist before any refresh or purchase. The coin-count
	/// subscription uses an anonymous delegate and is never removed.
	/// </summary>
	private void Init()
	{
		if (!mIsInited)
		{
			mFamilyShopItemPrefab = (Resources.Load("Prefab/FamilyShopItem") as GameObject);
			// Alphabetic sorting works together with the zero-padded names set in RefreshItems to
			// order the grid by slot position.
			grid.sorting = UIGrid.Sorting.Alphabetic;
			Resource resource = GameSystem.Resources[ResourceId.FamilyCoin];
			resource.Event_CountChanged = (Action<Resource>)Delegate.Combine(resource.Event_CountChanged, (Action<Resource>)delegate
			{
				UpdateFamilyCoin();
			});
			UpdateFamilyCoin();
			UISystem.Instance.familyUI.Event_QuitQueue += delegate
			{
				mCanRefresh = true;
			};
			mIsInited = true;
		}
	}

	private void OnEnable()
	{
		if (mCanRefresh && UISystem.Instance.familyUI != null)
		{
			RefreshShopItemsFreely();
			mCanRefresh = false;
		}
	}

	private void UpdateFamilyCoin()
	{
		familyCoinLabel.text = GameSystem.Resources[ResourceId.FamilyCoin].ResourceCount.ToString();
	}

	public void BuyShopItem(FamilyShopItem whichItem)
	{
		Init();
		NetworkManager.BuyFamilyShopItem(whichItem.FamilyShopData.pos, whichItem.FamilyShopData.rid, whichItem.FamilyShopData.num, delegate(JsonObject a)
		{
			BuyShopItemCallback(a);
		});
	}

	/// <summary>
	/// On success the slot named by the reply's pos is marked sold and its price is taken from the
	/// local currency count, then the reward is granted. Any other code leaves the shop unchanged.
	/// </summary>
	private void BuyShopItemCallback(JsonObject data)
	{
		int num = Convert.ToInt32(data["code"]);
		Debug.Log($"BuyShopItemCallback --------------- with code:{num} data:{data}");
		if (NetworkManager.CODE_OK == num)
		{
			int num2 = Convert.ToInt32(data["pos"]);
			for (int i = 0; i < mFamilyShopDataList.Count; i++)
			{
				// The loop bound uses the data list while indexing the view list; after
				// RefreshItems the two lists have the same length.
				if (mFamilyShopItemList[i].FamilyShopData.pos == num2)
				{
					mFamilyShopItemList[i].IsSold = true;
					GameSystem.ChangeResourceCount((ResourceId)mFamilyShopItemList[i].FamilyShopData.currency, -mFamilyShopItemList[i].FamilyShopData.price);
					break;
				}
			}
			ItemHelper.ReceiveItems(data["reward"] as JsonObject, needDisplayResourceChange: true);
		}
	}

	/// <summary>
	/// A player without a family gets an empty shop at once with no request; otherwise the current
	/// slots are fetched.
	/// </summary>
	public void RefreshShopItemsFreely()
	{
		Init();
		if (Player.FamilyId == 0 || Player.Family == null)
		{
			mFamilyShopDataList.Clear();
			RefreshItems();
		}
		else
		{
			NetworkManager.GetFamilyShopData(delegate(JsonObject a)
			{
				RefreshShopItemsFreelyCallback(a);
			});
		}
	}

	private void RefreshShopItemsFreelyCallback(JsonObject data)
	{
		int num = Convert.ToInt32(data["code"]);
		Debug.Log($"RefreshShopItemsFreeCallback --------------- with code:{num} data:{data}");
		if (NetworkManager.CODE_OK == num)
		{
			// The list is cleared only after a success code, so a failed request keeps the old
			// slots on screen.
			mFamilyShopDataList.Clear();
			JsonArray jsonArray = data["data"] as JsonArray;
			for (int i = 0; i < jsonArray.Count; i++)
			{
				JsonObject jsonObject = jsonArray[i] as JsonObject;
				FamilyShopdata familyShopdata = new FamilyShopdata();
				familyShopdata.type = Convert.ToInt32(jsonObject["type"]);
				familyShopdata.pos = Convert.ToInt32(jsonObject["pos"]);
				familyShopdata.rid = Convert.ToInt32(jsonObject["rid"]);
				familyShopdata.num = Convert.ToInt32(jsonObject["num"]);
				familyShopdata.price = Convert.ToInt32(jsonObject["price"]);
				familyShopdata.currency = Convert.ToInt32(jsonObject["currency"]);
				// Any value above zero counts as true, so 0 or a negative number means false.
				familyShopdata.canBuy = ((Convert.ToInt32(jsonObject["canBuy"]) <= 0) ? false : true);
				familyShopdata.isCut = ((Convert.ToInt32(jsonObject["isCut"]) <= 0) ? false : true);
				mFamilyShopDataList.Add(familyShopdata);
			}
			RefreshItems();
		}
	}

	public void RefreshShopItemsByMoney()
	{
		Init();
		// The YuanBao balance is checked on the client before the request; when it is short, the
		// dialog offers a jump to the recharge screen.
		if (Player.YuanBao >= Player.FamilyShopResetCost)
		{
			NetworkManager.RefreshFamilyShopData(delegate(JsonObject a)
			{
				RefreshShopItemsByMoneyCallback(a);
			});
		}
		else
		{
			UISystem.ShowDialog(LocalizationTool.GetText("diamond_not_enough"), null, ConfirmStyle.Yes, XiaoChanStyle.naughty, RechargeUI.JumpToRechargeUI, null, LocalizationTool.GetText("jump_to"));
		}
	}

	private void RefreshShopItemsByMoneyCallback(JsonObject data)
	{
		int num = Convert.ToInt32(data["code"]);
		Debug.Log($"RefreshShopItemsByMoneyCallback --------------- with code:{num} data:{data}");
		if (NetworkManager.CODE_OK == num)
		{
			mFamilyShopDataList.Clear();
			JsonArray jsonArray = data["data"] as JsonArray;
			for (int i = 0; i < jsonArray.Count; i++)
			{
				JsonObject jsonObject = jsonArray[i] as JsonObject;
				FamilyShopdata familyShopdata = new FamilyShopdata();
				familyShopdata.type = Convert.ToInt32(jsonObject["type"]);
				familyShopdata.pos = Convert.ToInt32(jsonObject["pos"]);
				familyShopdata.rid = Convert.ToInt32(jsonObject["rid"]);
				familyShopdata.num = Convert.ToInt32(jsonObject["num"]);
				familyShopdata.price = Convert.ToInt32(jsonObject["price"]);
				familyShopdata.currency = Convert.ToInt32(jsonObject["currency"]);
				familyShopdata.canBuy = ((Convert.ToInt32(jsonObject["canBuy"]) <= 0) ? false : true);
				familyShopdata.isCut = ((Convert.ToInt32(jsonObject["isCut"]) <= 0) ? false : true);
				mFamilyShopDataList.Add(familyShopdata);
			}
			// The reply carries the new diamond balance, which replaces the local value so that it
			// matches the server after the reroll cost is paid.
			Player.YuanBao = Convert.ToInt32(data["diamond"]);
			RefreshItems();
		}
	}

	/// <summary>
	/// Matches the view count to the data count and rebinds every view. For example, with 5 records
	/// and 3 views two views are added, and with 2 records and 3 views one view is recycled. Names
	/// are built from pos padded to three digits, so pos 7 becomes "007" and sorts before pos 12,
	/// which becomes "012".
	/// </summary>
	private void RefreshItems()
	{
		int num = mFamilyShopDataList.Count - mFamilyShopItemList.Count;
		if (num >= 0)
		{
			for (int i = 0; i < num; i++)
			{
				AddNewItem();
			}
		}
		else
		{
			for (int j = 0; j < -num; j++)
			{
				RecycleUnusedItem();
			}
		}
		for (int k = 0; k < mFamilyShopDataList.Count; k++)
		{
			mFamilyShopItemList[k].Reset(mFamilyShopDataList[k]);
			mFamilyShopItemList[k].gameObject.name = $"{mFamilyShopDataList[k].pos:000}";
		}
		grid.repositionNow = true;
		scrollView.ResetPosition();
	}

	private void AddNewItem()
	{
		// A pooled view is reused before a new one is made from the prefab; it is moved back under
		// the grid so that repositioning includes it.
		if (mRecycledFamilyShopItemList.Count > 0)
		{
			FamilyShopItem item = mRecycledFamilyShopItemList[0];
			item.transform.parent = grid.transform;
			mFamilyShopItemList.Add(item);
			mRecycledFamilyShopItemList.Remove(item);
		}
		else
		{
			GameObject item2 = NGUITools.AddChild(grid.gameObject, mFamilyShopItemPrefab);
			FamilyShopItem component = item2.GetComponent<FamilyShopItem>();
			mFamilyShopItemList.Add(component);
		}
	}

	/// <summary>
	/// The front view is removed; this is harmless because every remaining view is rebound in
	/// RefreshItems.
	/// </summary>
	private void RecycleUnusedItem()
	{
		if (mFamilyShopItemList.Count > 0)
		{
			FamilyShopItem item = mFamilyShopItemList[0];
			item.transform.parent = recycle;
			mFamilyShopItemList.Remove(item);
			mRecycledFamilyShopItemList.Add(item);
		}
	}
}

/*
 * Lists the player's own attack-city armies so that one arrived troop can be chosen for a
 * pre-attack bout against a given target troop. ShowMyAttackCityArmy caches the source list and
 * fills a pooled set of item views. SetCurrentSelectedItem keeps at most one item pressed, and
 * ButtonConfirmOnClick sends the pre-fight request. Its callback reshapes the reward, starts the
 * battle display and reports the winner's fighting force. That second request's callback closes
 * the page and asks for a fresh city summary. Init must run before items are shown, since new
 * views are built from the prefab it loads.
 */
using System.Collections.Generic;
using UnityEngine;
using SimpleJson;

public class PreAttackCityDetailContent : MonoBehaviour
{
	// 显示 我方 队伍情况
	public UIGrid grid;
	public UIScrollView scrollView;
	public Transform recycle;
	
	private List<AttackCityArmyItem> mCachedOriginItemList;
	private GameObject attackCityArmyItemPrefab;
	/// <summary>
	/// Views currently bound to rows, in row order; views taken out of use wait in
	/// mRecycledItemList under the recycle transform for reuse.
	/// </summary>
	private List<AttackCityArmyItem> mUsedItemList = new List<AttackCityArmyItem>();
	private List<AttackCityArmyItem> mRecycledItemList = new List<AttackCityArmyItem>();
	
	private AttackCityArmyItem mMySelectedArmyItem;
	private AttackCityArmyItem mAttackedArmyItem;
	
	public void ShowMyAttackCityArmy(List<AttackCityArmyItem> myArmyItemList, AttackCityArmyItem attackedArmyItem)
	{
		gameObject.SetActive(true);
		
		mMySelectedArmyItem = null;
		mAttackedArmyItem = attackedArmyItem;
		mCachedOriginItemList = myArmyItemList;
		
		RefreshItems(mCachedOriginItemList);
	}
	
	
	public void Init()
	{
		attackCityArmyItemPrefab = Resources.Load("Prefab/AttackCityArmyItem") as GameObject;
	}
	
	/// <summary>
	/// Toggles selection. An unpressed item is pressed only if CanSelect passes, and pressing it
	/// releases every other row; pressing the selected item again clears the selection.
	/// </summary>
	public void SetCurrentSelectedItem(AttackCityArmyItem whichItem)
	{
		if(whichItem != null)
		{
			if(!whichItem.selectButton.Press)
			{
				if(CanSelect(whichItem))
				{
					whichItem.selectButton.Press = true;
					
					mMySelectedArmyItem = whichItem;
					
					for(int i = 0; i < mUsedItemList.Count; i++)
					{
						if(mUsedItemList[i] != whichItem)
						{
							mUsedItemList[i].selectButton.Press = false;
						}
					}
				}
			}
			else
			{
				whichItem.selectButton.Press = false;
				mMySelectedArmyItem = null;
			}
		}
	}
	
	private bool CanSelect(AttackCityArmyItem whichItem)
	{
		// An item qualifies only when its troop has arrived and belongs to the local player.
		if(whichItem != null && whichItem.CheckArrived() && whichItem.PeerUid == Player.UID)
		{
			return true;
		}
		else
		{
			return false;
		}
	}
	
	public void ButtonConfirmOnClick()
	{
		SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
		
		// With no pre-fight count left, a dialog is shown and no request is sent; with a count but
		// no selection, the click does nothing.
		if(Player.HasPreAttackCityFightCount)
		{
			if(mMySelectedArmyItem != null)
			{
				NetworkManager.AttackCityPreFight
				(
					mMySelectedArmyItem.TroopId,
					mAttackedArmyItem.TroopId,
					mAttackedArmyItem.PeerUid, 
					mAttackedArmyItem.PlayerName,
					AttackCityPreFightCallback
				);
			}
		}
		else
		{
			UISystem.ShowDialog(LocalizationTool.GetText("no_pre_fight_count"), null, ConfirmStyle.NoButton, XiaoChanStyle.naughty, null, null, string.Empty, string.Empty, true);
		}
	}
	
	private void AttackCityPreFightCallback(JsonObject data, JsonObject msg)
	{
		int code = System.Convert.ToInt32(data["code"]);
		
		Debug.Log(string.Format("AttackCityPreFightCallback --------------- with code:{0} data:{1}", code, data));
		
		if(NetworkManager.CODE_OK == code)
		{
			JsonObject battleInfo = data["battleInfo"] as JsonObject;
			JsonObject reward = data["reward"] as JsonObject;
			
			// The response code is copied into battleInfo because FightCallback receives only that
			// object.
			battleInfo["code"] = code;
			
			// 更新 剩余 PK 次数
			Player.PreAttackCityFightCount = System.Convert.ToInt32(data["nSiegePK"]);
			
			// 转换改装奖励结构
			JsonArray attachments = new JsonArray();
			// The server sends rewards as three parallel arrays, and index i becomes one object;
			// e.g. type[0], id[0] and num[0] form the first attachment. The loop runs on the types
			// count, so ids and num are read at the same indexes.
			JsonArray types = reward["type"] as JsonArray;
			JsonArray ids = reward["id"] as JsonArray;
			JsonArray num = reward["num"] as JsonArray;
			
			for(int i= 0; i < types.Count; i++)
			{
				JsonObject attachment = new JsonObject();
				attachment["type"] = types[i];
				attachment["rid"] = ids[i];
				attachment["num"] = num[i];
				attachments.Add(attachment);
			}
			battleInfo["ress"] = attachments;
			
			BattleManager.iAmAttacker = false;
			
			UISystem.Instance.attackCityUI.ShowPKLog = true;

			BattleManager.iAmAttacker = true;

			UISystem.Instance.preBattleUI.BattleType = BattleType.PreAttackCity;
			
			UISystem.Instance.preBattleUI.PreAttackCityTarget = System.Convert.ToString(msg["defName"]);
			UISystem.Instance.preBattleUI.FightCallback(battleInfo);

			UISystem.Instance.battleUI.SetPageVisible(true, 0, 0);
			
			// update win info
			int troopId = System.Convert.ToInt32(data["wintroopid"]);
			List<Soldier> soldierList = GameSystem.ConstructSolderList(data["wintroop"] as JsonArray, 2);
			int fightingForce = GameSystem.CalculateArmyFightingForce(soldierList, 2);
			NetworkManager.UpdatePreFightWinnerForce(troopId, fightingForce, UpdatePreFightWinnerForceCallback);
		}
		else
		{
			// Any code other than OK closes this page and returns to the armies list.
			gameObject.SetActive(false);
			UISystem.Instance.attackCityUI.ShowArmysPage();
		}
	}
	
	private void UpdatePreFightWinnerForceCallback(JsonObject data)
	{
		int code = System.Convert.ToInt32(data["code"]);
		
		Debug.Log(string.Format("UpdatePreFightWinnerForceCallback --------------- with code:{0} data:{1}", code, data));
		
		if(NetworkManager.CODE_OK == code)
		{
			gameObject.SetActive(false);
			
			UISystem.Instance.attackCityUI.ShowArmysPage();
			
			// update city
			if(Player.Family != null )
			{
				NetworkManager.GetCitySummery(UISystem.Instance.attackCityUI.ChosenCityNo, (Player.Family.OwnCityList.Contains((int)UISystem.Instance.attackCityUI.ChosenCityNo)), CitySummary.GetCitySummeryFinish, 0, 1);
			}
		
		}
	}
	
	
	public void ButtonCancelOnClick()
	{
		SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
		
		ButtonCloseOnClick();
	}
	
	public void ButtonCloseOnClick()
	{
		gameObject.SetActive(false);
	}

	
	
	
	#region Functional Methods
	
	/// <summary>
	/// Reuses the last recycled view when one exists; otherwise it instantiates the prefab under
	/// the grid and hooks its head-icon click once. Either way the view is appended to
	/// mUsedItemList.
	/// </summary>
	private void AddNewItem()
	{
		if(mRecycledItemList.Count > 0)
		{
			AttackCityArmyItem aci = mRecycledItemList[mRecycledItemList.Count - 1];
			aci.transform.parent = grid.transform;
			mRecycledItemList.RemoveAt(mRecycledItemList.Count - 1);
			mUsedItemList.Add(aci);
		}
		else
		{
			GameObject obj = NGUITools.AddChild(grid.gameObject, attackCityArmyItemPrefab);
			AttackCityArmyItem ci = obj.GetComponent<AttackCityArmyItem>();
			mUsedItemList.Add(ci);
			ci.Event_HeadIconOnClick = UISystem.Instance.attackCityUI.ACArmyItemHeadIconOnClick;
		}
	}
	
	/// <summary>
	/// Moves the last used view under recycle; it does nothing when no views are in use.
	/// </summary>
	private void RecycleUnusedItem()
	{
		if(mUsedItemList.Count > 0)
		{
			AttackCityArmyItem aci = mUsedItemList[mUsedItemList.Count - 1];
			aci.transform.parent = recycle;
			mRecycledItemList.Add(aci);
			mUsedItemList.RemoveAt(mUsedItemList.Count - 1);
		}
	}
	
	private void RefreshItems(List<AttackCityArmyItem> originItemList)
	{
		if(originItemList == null)
		{
			return;
		}
		
		// Grows or shrinks the pool to match the source. With 5 sources, 3 views gain 2 new ones
		// and 7 views lose 2, leaving mUsedItemList exactly as long as the source so the indexes
		// below line up.
		int count = originItemList.Count - mUsedItemList.Count;
		if(count > 0)
		{
			for(int i = 0; i < count; i++)
			{
				AddNewItem();
			}
		}
		else
		{
			for(int i = 0; i < -count; i++)
			{
				RecycleUnusedItem();
			}
		}
		
		for(int i = 0; i < originItemList.Count; i++)
		{
			mUsedItemList[i].transform.localScale = new Vector3(0.8f, 0.8f, 0.8f);
			mUsedItemList[i].SetMyArmyInfoContent(
			                                      originItemList[i].Order,
			                                      originItemList[i].ServerId,
												  originItemList[i].PeerUid,
												  originItemList[i].TroopId, 
			                                      originItemList[i].PlayerName, 
			                                      originItemList[i].IconId,
			                                      originItemList[i].FightForce, 
			                                      originItemList[i].ArriveTimeStamp,
												  originItemList[i].FamilyName,
												  originItemList[i].IsAttackArmy);
			// Every row shows unpressed after a refresh, matching the cleared mMySelectedArmyItem.
			mUsedItemList[i].selectButton.Press = false;
		}
		
		// Lays the grid out again after views were reparented, then scrolls the view back to its
		// start.
		grid.Reposition();
		scrollView.ResetPosition();
	}
	
	
	#endregion
}

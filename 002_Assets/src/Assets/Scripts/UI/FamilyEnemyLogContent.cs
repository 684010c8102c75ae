/*
 * Lists the family's enemy-attack logs in a scrolling table and pools the item views. The first
 * enable, and the first enable after the family UI raises Event_QuitQueue, fetch the logs from the
 * server; a player without a family gets an empty list. RefreshItems matches the item count to the
 * log count, moving extra items under the recycle transform and reusing them before it
 * instantiates the prefab.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using SimpleJson;

/// <summary>
/// logText is a format string whose {0} and {1} receive the family and player links built by
/// FamilyEnemyLogItem; time is in milliseconds since the Unix epoch.
/// </summary>
public class FamilyEnemyLog
{
	public string logText = string.Empty;
	public long time;
	public int playerId;
	public int familyId;
	public string playerName;
	public string familyName;
}

public class FamilyEnemyLogContent : MonoBehaviour
{
	public UITable table;
	public UIScrollView scrollView;
	public Transform recycle;
	
	private GameObject mFamilyEnemyLogItemPrefab;
	private bool mIsInited = false;
	private List<FamilyEnemyLogItem> mUsedItemList = new List<FamilyEnemyLogItem>();
	private List<FamilyEnemyLogItem> mRecycledItemList = new List<FamilyEnemyLogItem>();
	
	private List<FamilyEnemyLog> mFamilyEnemyLogList = new List<FamilyEnemyLog>();
	private bool mCanRefresh = true;
	
	private void Init()
	{
		if(mIsInited)
		{
			return;
		}
		
		mFamilyEnemyLogItemPrefab = Resources.Load("Prefab/FamilyEnemyLogItem") as GameObject;
		// Subscribed once because of the init guard; each Event_QuitQueue re-arms the fetch on the
		// next OnEnable.
		UISystem.Instance.familyUI.Event_QuitQueue+=((ui)=>{mCanRefresh = true;});
		
		mIsInited = true;
	}
	
	private void OnEnable()
	{
		if(mCanRefresh && UISystem.Instance.familyUI != null)
		{
			RefreshFamilyEnemyLogs();
			// Cleared so re-enabling the panel does not fetch again until the next
			// Event_QuitQueue.
			mCanRefresh = false;
		}
	}
	
	public void RefreshFamilyEnemyLogs()
	{
		Init();
		
		if(Player.FamilyId==0 || Player.Family == null)
		{
			mFamilyEnemyLogList.Clear();
			RefreshItems();
		}else{
			NetworkManager.GetFamilyEnemyLog(RefreshFamilyEnemyLogsCallback);
		}
	}
	
	private void RefreshFamilyEnemyLogsCallback(JsonObject data)
	{
		int code = Convert.ToInt32(data["code"]);
		Debug.Log(String.Format("RefreshFamilyEnemyLogsCallback --------------- with code:{0} data:{1}", code, data));
		if(NetworkManager.CODE_OK==code)
		{
			JsonArray logArray = data["data"] as JsonArray;
			
			mFamilyEnemyLogList.Clear();
			for(int i=0; i<logArray.Count; i++)
			{
				JsonObject logObject = logArray[i] as JsonObject;
				
				FamilyEnemyLog fEnemyLog = new FamilyEnemyLog();
				fEnemyLog.logText = Convert.ToString(logObject["log"]);
				fEnemyLog.time = Convert.ToInt64(logObject["intime"]);
				fEnemyLog.playerId = Convert.ToInt32(logObject["atkUid"]);
				fEnemyLog.familyId = Convert.ToInt32(logObject["atkTeamID"]);
				fEnemyLog.familyName = Convert.ToString(logObject["atkTeamName"]);
				fEnemyLog.playerName = Convert.ToString(logObject["atkNick"]);
				mFamilyEnemyLogList.Add(fEnemyLog);
			}
			
			RefreshItems();
		}
		
	}
	
	private void RefreshItems()
	{
		// Example: 5 logs and 3 used items adds 2 items; 1 log and 3 used items recycles 2.
		// Afterwards the used count equals the log count, so the indexing below stays in range.
		int diffCount = mFamilyEnemyLogList.Count - mUsedItemList.Count;
		if(diffCount >= 0)
		{
			for(int i=0; i<diffCount; i++)
			{
				AddNewItem();
			}
			
		}else{
			for(int i=0; i<-diffCount; i++)
			{
				RecycleUnusedItem();
			}
			
		}
		
		for(int i=0; i<mFamilyEnemyLogList.Count; i++)
		{
			mUsedItemList[i].FamilyEnemyLog = mFamilyEnemyLogList[i];
		}
		
		// The table lays out again and the scroll position resets after the contents change.
		table.repositionNow = true;
		scrollView.ResetPosition();
	}
	
	private void AddNewItem()
	{
		if(mRecycledItemList.Count > 0)
		{
			FamilyEnemyLogItem recycledItem = mRecycledItemList[0];
			// A reused item is reparented under the table so the table positions it again.
			recycledItem.transform.parent = table.transform;
			mUsedItemList.Add(recycledItem);
			mRecycledItemList.Remove(recycledItem);
		}else{
			GameObject go = NGUITools.AddChild(table.gameObject, mFamilyEnemyLogItemPrefab);
			FamilyEnemyLogItem item = go.GetComponent<FamilyEnemyLogItem>();
			mUsedItemList.Add(item);
		}
	}
	
	private void RecycleUnusedItem()
	{
		if(mUsedItemList.Count > 0)
		{
			FamilyEnemyLogItem item = mUsedItemList[0];
			item.transform.parent = recycle;
			mUsedItemList.Remove(item);
			mRecycledItemList.Add(item);
		}
	}
}

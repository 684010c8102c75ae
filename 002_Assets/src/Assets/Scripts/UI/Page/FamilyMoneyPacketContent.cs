/*
 * Lists the family's money packets as a table of giver items, and lets a player at or above the
 * VIP threshold send a new one. Init must run first: it sets the static Instance, loads the giver
 * and receiver prefabs and hooks the VIP change event. RefreshContent asks the server for the
 * list. Its callback parses each entry into MoneyPacketGiver data and updates the family's
 * new-packet flag. It then resizes, sorts and rebinds the giver items. Giver and receiver items
 * are pooled: spare ones are parented under recycle and reused before new prefab instances are
 * made.
 */
using UnityEngine;

using System;
using System.Collections.Generic;

using SimpleJson;

public class FamilyMoneyPacketContent : MonoBehaviour {

	/// <summary>
	/// Static handle to the last instance whose Init ran; it stays null until then.
	/// </summary>
	public static FamilyMoneyPacketContent Instance;

	public SendMoneyPacketDialog sendMoneyPacketDialog;

	public UITable table;
	public UIScrollView scrollView;
	public Transform recycle;
	public UIButtonStateEx sendMoneyPacketButton;
	public GameObject noMoneyPacketContent;

	private GameObject moneyPacketGiverPrefab;
	private GameObject moneyPacketReceiverPrefab;

	/// <summary>
	/// Giver items parented under the table; after a refresh they match giverDataList index for
	/// index.
	/// </summary>
	private List<MoneyPacketGiverItem> giverItemList = new List<MoneyPacketGiverItem> ();
	/// <summary>
	/// Pooled giver items parked under recycle, taken from the front before any new instance is
	/// created.
	/// </summary>
	private List<MoneyPacketGiverItem> recycledGiverItemList = new List<MoneyPacketGiverItem> ();
	private List<MoneyPacketReceiverItem> recycledReceiverItemList = new List<MoneyPacketReceiverItem> ();

	private List<MoneyPacketGiver> giverDataList = new List<MoneyPacketGiver>();

	void Start(){
		table.repositionNow = true;
	}

	void OnEnable(){
		// Asks for a table layout pass every time the page becomes active.
		table.repositionNow = true;
	}

	public void Init(){
		Instance = this;

		moneyPacketGiverPrefab = Resources.Load ("Prefab/MoneyPacketGiverItem") as GameObject;
		moneyPacketReceiverPrefab = Resources.Load ("Prefab/MoneyPacketReceiverItem") as GameObject;

		Player.Instance.Event_VipLevelChanged += UpdateSengMoneyPacketButton;
		UpdateSengMoneyPacketButton ();
		// The empty-state panel stays up until a successful response reports at least one packet.
		noMoneyPacketContent.SetActive (true);
	}

	public void RefreshContent(){
		RequestMoneyPacketGiverDatas ();
	}

	#region network

	public void RequestMoneyPacketGiverDatas(){
		NetworkManager.GetFamilyMoneyPacketList (RequestMoneyPacketGiverDatasCallback);
	}

	private void RequestMoneyPacketGiverDatasCallback(JsonObject data){
		int code = Convert.ToInt32 (data ["code"]);

		Debug.Log (string.Format("RequestMoneyPacketGiverDatasCallback --------------- with code:{0} data:{1}", code, data));

		if (code == NetworkManager.CODE_OK) {//success
			// The data list is rebuilt from scratch on each successful response, so entries the
			// server no longer returns disappear.
			giverDataList.Clear();

			JsonArray dataArray = data ["list"] as JsonArray;

			//Show no money packet content
			noMoneyPacketContent.SetActive(dataArray.Count == 0);
			
			foreach(JsonObject packetInfo in dataArray){
				MoneyPacketGiver newGiver = new MoneyPacketGiver();
				
				newGiver.packetId = Convert.ToInt32(packetInfo ["packetid"]);
				newGiver.playerId = Convert.ToInt32(packetInfo ["uid"]);
				newGiver.playerName = Convert.ToString(packetInfo ["nick"]);
				newGiver.headIconId = Convert.ToInt32 (packetInfo ["headIcon"]);
				newGiver.vipLevel = Convert.ToInt32(packetInfo ["vip"]);
				newGiver.isSlefReceived = Convert.ToBoolean(packetInfo ["isrecv"]);
				newGiver.time = Convert.ToInt64 (packetInfo ["tsend"]);
				
				newGiver.receivedMoneyPacketCount = Convert.ToInt32(packetInfo ["nrecv"]);
				newGiver.totalMoneyPacketCount = Convert.ToInt32(packetInfo ["npacket"]);

				newGiver.msg = Convert.ToString (packetInfo ["msg"]);

				// An entry can be opened only if this player has not taken from it and it is not
				// used up. For example, nrecv 20 with npacket 20 gives false even when isrecv is
				// false.
				newGiver.canReceived = !newGiver.isSlefReceived && newGiver.receivedMoneyPacketCount < newGiver.totalMoneyPacketCount;
				
				giverDataList.Add(newGiver);
			}

			//Judge whether has not received money packet
			if (Player.Family != null) {
				// While this object is active the flag is always cleared. Otherwise it becomes 1
				// only if at least one entry has canReceived, and stays 0 for an empty list.
				if (this.gameObject.activeSelf) {
					Player.Family.HasNewMoneyPacket = 0;
				} else {
					if (giverDataList.Count > 0) {
						Player.Family.HasNewMoneyPacket = 0;
						for (int i = 0; i < giverDataList.Count; i++) {
							if (giverDataList [i].canReceived) {
								Player.Family.HasNewMoneyPacket = 1;
								break;
							}
						}
					} else {
						Player.Family.HasNewMoneyPacket = 0;
					}
				}
			}

			//Refresh giver item
			RefreshGiverItemList();
		}
	}

	#endregion

	private void RefreshGiverItemList(){
		// A positive difference takes items from the pool or creates them; a negative one parks
		// the surplus. Afterwards giverItemList.Count equals giverDataList.Count. For example, 5
		// entries with 3 items adds two, and 2 entries with 3 items recycles one.
		int changeItemCount = giverDataList.Count - giverItemList.Count;
		if (changeItemCount > 0) {
			for(int i= 0; i< changeItemCount; i++){
				GetAvailableMoneyPacketGiverItem();
			}
		} else {
			for(int i= 0; i< -changeItemCount; i++){
				// Surplus items are taken from the front of giverItemList, which is safe because
				// every remaining item is rebound below.
				RecycleUnusedMoneyPacketGiverItem();
			}
		}

		//sort list
		giverDataList.Sort (SortByPacketId);

		for (int i=0; i < giverDataList.Count; i++) {
			giverItemList[i].Reset(giverDataList[i]);
			// The name is 999999 minus the packet id, padded to six digits. Id 42 gives 999957 and
			// id 100 gives 999899, so the alphabetical order of names matches the descending id
			// order.
			giverItemList[i].gameObject.name = string.Format("{0:000000}", 999999 - giverItemList[i].MoneyPacketGiver.packetId);
		}

		//The last item is unsuitable in height when it expands
		if (giverItemList.Count > 0) {
			giverItemList[giverItemList.Count - 1].MakeTheLastItemSuitable();
		}

		// Repositions now and again on the next update, then scrolls the view back to its start.
		table.Reposition ();
		table.repositionNow = true;
		scrollView.ResetPosition ();
	}

	/// <summary>
	/// Called before a giver item expands or collapses. Every item after it in giverItemList is
	/// shifted vertically by the height change. Only the magnitude of heightWillChange is used, and
	/// isExpand picks the sign. Expanding by 120 moves a later item from y -300 to y -420.
	/// </summary>
	public void OnOneGiverItemStateReadyToChange(MoneyPacketGiverItem whichItem, bool isExpand, float heightWillChange){
		int currentIndex = giverItemList.IndexOf (whichItem);
		float changedHeight = 0;
		
		if (isExpand) {
			changedHeight = -Mathf.Abs(heightWillChange);
		} else {
			changedHeight = Mathf.Abs(heightWillChange);
		}
		
		//Notify the following
		for (int i= currentIndex + 1; i< giverItemList.Count; i++) {
			NotifyGiverItem(giverItemList[i], changedHeight);
		}
	}
	
	private void NotifyGiverItem(MoneyPacketGiverItem whichItem, float changedHeight){
		// The target is computed from the item's LastPosition, not its current transform position.
		whichItem.OnNotifyMove (whichItem.LastPosition + new Vector3 (0, changedHeight, 0));
	}

	/// <summary>
	/// Prefers the first pooled item and reparents it under the table; otherwise it instantiates
	/// the prefab as a table child. Either way the item is appended to giverItemList.
	/// </summary>
	private MoneyPacketGiverItem GetAvailableMoneyPacketGiverItem(){
		MoneyPacketGiverItem re = null;
		if (recycledGiverItemList.Count > 0) {
			re = recycledGiverItemList[0];
			re.transform.parent = table.transform;
			recycledGiverItemList.RemoveAt(0);
		} else {
			GameObject newItem = NGUITools.AddChild(table.gameObject, moneyPacketGiverPrefab);
			re = newItem.GetComponent<MoneyPacketGiverItem>();
		}
		
		giverItemList.Add (re);
		
		return re;
	}
	
	private void RecycleUnusedMoneyPacketGiverItem(){
		if (giverItemList.Count > 0) {
			MoneyPacketGiverItem re = giverItemList[0];
			
			recycledGiverItemList.Add(re);
			giverItemList.RemoveAt(0);
			
			re.transform.parent = this.recycle;
		}
	}
	
	/// <summary>
	/// Receiver items come from their own pool and are parented to the caller's root. They are not
	/// tracked here once handed out; only RecycleUnusedMoneyPacketReceiverItem puts them back.
	/// </summary>
	public MoneyPacketReceiverItem GetAvailableMoneyPacketReceiverItem(Transform root){
		MoneyPacketReceiverItem re = null;
		if (recycledReceiverItemList.Count > 0) {
			re = recycledReceiverItemList[0];
			re.transform.parent = root;
			// Pooled items may keep an old offset, so they are snapped to the root's origin.
			re.transform.localPosition = Vector3.zero;
			recycledReceiverItemList.RemoveAt(0);
		} else {
			GameObject newItem = NGUITools.AddChild(root.gameObject, moneyPacketReceiverPrefab);
			re = newItem.GetComponent<MoneyPacketReceiverItem>();
		}
		
		return re;
	}
	
	public void RecycleUnusedMoneyPacketReceiverItem(MoneyPacketReceiverItem whichItem){
		whichItem.transform.parent = recycle;
		recycledReceiverItemList.Add (whichItem);
	}

	public void SendMoneyPacketOnClick(){
		// Below the VIP threshold a click does nothing; the button's Press state reflects the same
		// comparison.
		if (Player.Vip >= Constant.MONEY_PACKET_VIP_LEVEL) {
			sendMoneyPacketDialog.SetPageVisible(true, 0 , 0);
			sendMoneyPacketDialog.SetConfirmCallback(ConfirmSendMoneyPacketCallback);
		}
	}

	private void UpdateSengMoneyPacketButton(){
		// Re-evaluated whenever the VIP level changes, through the handler hooked in Init.
		sendMoneyPacketButton.Press = Player.Vip >= Constant.MONEY_PACKET_VIP_LEVEL;
	}

	private void ConfirmSendMoneyPacketCallback(bool flag){
		if (flag) {
			int yuanbaoAmount = sendMoneyPacketDialog.SendYuanBaoAmount;
			// The amount comes from the dialog and is checked against the local Diamond count. If
			// it is short, a no-button dialog is shown and no request is sent.
			if(GameSystem.GetResourceCount(ResourceId.Diamond) >= yuanbaoAmount){
				NetworkManager.SendFamilyMoneyPacket(yuanbaoAmount, 20, SendFamilyMoneyPacketCallback);
			}else{
				UISystem.ShowDialog(LocalizationTool.GetText("send_money_packet_no_yuanbao"), null, ConfirmStyle.NoButton, XiaoChanStyle.naughty);
			}
		}
	}

	private void SendFamilyMoneyPacketCallback(JsonObject data){
		int code = Convert.ToInt32 (data ["code"]);
		
		Debug.Log (string.Format("SendFamilyMoneyPacketCallback --------------- with code:{0} data:{1}", code, data));
		
		if (code == NetworkManager.CODE_OK) {//success
			//update yuanbao here
			Player.YuanBao = Convert.ToInt32(data["leftDiamond"]);

			// RequestMoneyPacketGiverDatas is handed to the success dialog as its final callback,
			// which ties a list refresh to that dialog.
			UISystem.ShowDialog(LocalizationTool.GetText("send_money_packet_success"), null, ConfirmStyle.NoButton, XiaoChanStyle.auto, null, RequestMoneyPacketGiverDatas);
		}
	}

	#region comparison

	private int SortByPacketId(MoneyPacketGiver a, MoneyPacketGiver b){
		// Returning b minus a sorts in descending order. Comparing a = 7 with b = 3 gives -4, so 7
		// comes first.
		return b.packetId - a.packetId;
	}

	#endregion
}

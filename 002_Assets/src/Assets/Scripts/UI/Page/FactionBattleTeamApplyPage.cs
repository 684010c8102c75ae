/*
 * Drives the faction battle troop panel, whose four sections are switched by ShowContent; the team
 * list and the trick bag appear together. Init must run first, because it loads the row prefabs
 * and builds one trick row for each prop whose Id falls in the trick range. Each Show method asks
 * the server for data, and the matching callback fills pooled rows through GetItem and hides
 * leftover rows with HideFrom, so rows are reused between refreshes rather than destroyed. In the
 * trick section, mTrickChangedCount tracks pending loads and decides whether the confirm button is
 * shown.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using SimpleJson;

/// <summary>
/// 据点战"我的部队"面板：我军队员、计策锦囊、入队申请、我的战报四部分
/// </summary>
public class FactionBattleTeamApplyPage : MonoBehaviour
{
    public GameObject myTeamContent;
    public UIGrid teamGrid;

    public GameObject trickContent;
    public UIGrid trickGrid;
    public GameObject trickConfirmButton;

    public GameObject applyContent;
    public UIGrid applyGrid;
    public GameObject noApplyObject;

    public GameObject pkLogContent;
    public UIGrid pkLogGrid;
    public GameObject noPKLogObject;

    /// <summary>
    /// 计策道具的 Id 段（复活令 3001 …）
    /// </summary>
    private const int TRICK_PROP_ID_MIN = 3001;
    /// <summary>
    /// Both bounds are inclusive, so 3001 and 3999 themselves count as trick props.
    /// </summary>
    private const int TRICK_PROP_ID_MAX = 3999;

    private GameObject mTeamItemPrefab;
    private GameObject mTrickItemPrefab;
    /// <summary>
    /// These are pools of reused rows; entries beyond the current data are hidden rather than
    /// removed.
    /// </summary>
    private List<FactionBattleTeamApplyItem> mTeamItemList = new List<FactionBattleTeamApplyItem>();
    private List<FactionBattleTeamApplyItem> mApplyItemList = new List<FactionBattleTeamApplyItem>();
    private List<FactionBattleTrickItem> mTrickPropItemList = new List<FactionBattleTrickItem>();
    /// <summary>
    /// This holds the sum of the pending TrickTempNumber counts over all trick rows. The confirm
    /// button is shown only while it is above zero.
    /// </summary>
    private int mTrickChangedCount = 0;

    /// <summary>
    /// 我军队员条目
    /// </summary>
    public List<FactionBattleTeamApplyItem> TeamItemList
    {
        get { return mTeamItemList; }
    }

    public List<FactionBattleTrickItem> TrickPropItemList
    {
        get { return mTrickPropItemList; }
    }

    public void Init()
    {
        mTeamItemPrefab = Resources.Load("Prefab/FactionBattleTeamApplyItem") as GameObject;
        mTrickItemPrefab = Resources.Load("Prefab/FactionBattleTrickItem") as GameObject;
        // Goes through every prop in the game table. Only props in the trick Id range get a row,
        // in the table's enumeration order, and each row starts with zero owned until the bag data
        // arrives.
        foreach (Prop prop in GameSystem.Props.Values)
        {
            int propId = (int)prop.Id;
            if (propId >= TRICK_PROP_ID_MIN && propId <= TRICK_PROP_ID_MAX)
            {
                FactionBattleTrickItem item = NGUITools.AddChild(trickGrid.gameObject, mTrickItemPrefab).GetComponent<FactionBattleTrickItem>();
                item.TrickPropId = propId;
                item.TrickPropName = prop.NameText;
                item.trickPropResource = prop.Resource;
                item.trickSprite.spriteName = prop.SpriteNameText;
                item.trickNameLabel.text = prop.NameText;
                item.TrickNumber = 0;
                item.InitAdjustNumberControl();
                mTrickPropItemList.Add(item);
            }
        }
        trickGrid.Reposition();
        // Lays out the rows just added, then hides every section, since null matches none of them
        // in ShowContent.
        ShowContent(null);
    }

    private void ShowContent(GameObject content)
    {
        // The team list and the trick bag share one view, so asking for either one turns both on.
        myTeamContent.SetActive(content == myTeamContent || content == trickContent);
        trickContent.SetActive(content == myTeamContent || content == trickContent);
        applyContent.SetActive(content == applyContent);
        pkLogContent.SetActive(content == pkLogContent);
    }

    private FactionBattleTeamApplyItem GetItem(List<FactionBattleTeamApplyItem> list, int index, UIGrid grid)
    {
        // Grows the pool until the index exists. For example, with 2 rows and index 4, three new
        // rows are added under the grid and are reused by later calls.
        while (list.Count <= index)
        {
            list.Add(NGUITools.AddChild(grid.gameObject, mTeamItemPrefab).GetComponent<FactionBattleTeamApplyItem>());
        }
        list[index].gameObject.SetActive(true);
        return list[index];
    }

    private static void HideFrom(List<FactionBattleTeamApplyItem> list, int index)
    {
        // Hides pooled rows from index onward, so rows left over from a longer earlier list don't
        // stay visible.
        for (int i = index; i < list.Count; i++)
        {
            list[i].gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Copies the member fields onto the row and updates its labels and head icon. Team rows and
    /// applicant rows both use it.
    /// </summary>
    private static void SetMember(FactionBattleTeamApplyItem item, string uid, int serverId, string nick, int icon, int power)
    {
        item.uid = uid;
        item.serverId = serverId;
        item.playerName = nick;
        item.power = power;
        item.playerNameLabel.text = nick;
        item.powerLabel.text = power.ToString();
        item.headIconItem.HeadIconId = icon;
    }

    #region My team

    public void ShowMyTeam()
    {
        ShowContent(myTeamContent);
        List<FactionBattleTeamMember> members = FactionBattleUI.FBMyInfo.members;
        for (int i = 0; i < members.Count; i++)
        {
            FactionBattleTeamApplyItem item = GetItem(mTeamItemList, i, teamGrid);
            SetMember(item, members[i].uid, members[i].serverid, members[i].nick, members[i].icon, members[i].power);
            // Team members get no agree button, and the head mask marks a member who is not alive.
            item.ShowAgree(false);
            item.headMask.SetActive(!members[i].alive);
            item.Revived = members[i].revive;
        }
        HideFrom(mTeamItemList, members.Count);
        teamGrid.Reposition();
    }

    #endregion

    #region Trick

    public void ShowMyTrick()
    {
        // Clears the pending state in the UI before the bag request is sent; the callback later
        // sets the owned numbers.
        mTrickChangedCount = 0;
        trickConfirmButton.SetActive(false);
        NetworkManager.GetFactionBattleTrickBagData(Player.FactionBattleType, GetFactionBattleTrickBagDataFinish);
    }

    /// <summary>
    /// {bagdata:[{propid, num}], inspireTotal}
    /// </summary>
    public void GetFactionBattleTrickBagDataFinish(JsonObject data)
    {
        int code = Convert.ToInt32(data["code"]);
        Debug.Log(string.Format("GetFactionBattleTrickBagDataFinish --------------- with code:{0} data:{1}", code, data));
        if (NetworkManager.CODE_OK != code)
        {
            return;
        }
        // Each row starts at zero and takes the num of every bag entry that has its prop Id. A
        // prop missing from the bag therefore shows zero, and for repeated entries the last one
        // wins; Reset is then called on the row.
        JsonArray bagData = data["bagdata"] as JsonArray;
        foreach (FactionBattleTrickItem item in mTrickPropItemList)
        {
            item.TrickNumber = 0;
            foreach (JsonObject bag in bagData)
            {
                if (item.TrickPropId == Convert.ToInt32(bag["propid"]))
                {
                    item.TrickNumber = Convert.ToInt32(bag["num"]);
                }
            }
            item.Reset();
        }
        // The optional inspireTotal is written to every pooled team row, hidden ones included.
        if (data.ContainsKey("inspireTotal"))
        {
            foreach (FactionBattleTeamApplyItem item in mTeamItemList)
            {
                item.InspireTotal = Convert.ToInt32(data["inspireTotal"]);
            }
        }
        // Freshly loaded counts mean nothing is pending, so the button is hidden.
        mTrickChangedCount = 0;
        trickConfirmButton.SetActive(false);
    }

    /// <summary>
    /// 计策道具的待装载数量变化，有待装载的才显示确认按钮
    /// </summary>
    public void FactionBattleTrickPropCountChange(int count)
    {
        // Recomputes the total from every row's TrickTempNumber. For example, pending counts of 2
        // and 1 give 3, which shows the button, while all zeros hide it.
        mTrickChangedCount = 0;
        foreach (FactionBattleTrickItem item in mTrickPropItemList)
        {
            mTrickChangedCount += item.TrickTempNumber;
        }
        trickConfirmButton.SetActive(mTrickChangedCount > 0);
    }

    /// <summary>
    /// 把待装载的计策道具装进部队锦囊
    /// </summary>
    public void TrickConfirmOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        // Sends one add request for each row with a pending count, and each reply goes to that
        // row's own callback. The button is hidden at once, without waiting for the replies.
        foreach (FactionBattleTrickItem item in mTrickPropItemList)
        {
            if (item.TrickTempNumber > 0)
            {
                NetworkManager.FactionBattleTrickBagAdd(item.TrickPropId, item.TrickTempNumber, Player.FactionBattleType, item.AddFactionBattleTrickBagFinish);
            }
        }
        mTrickChangedCount = 0;
        trickConfirmButton.SetActive(false);
    }

    #endregion

    #region Apply

    public void ShowTeamApply()
    {
        ShowContent(applyContent);
        NetworkManager.FactionTeamApplyList(0, Player.FactionBattleType, FactionTeamApplyListFinish);
    }

    /// <summary>
    /// {applyList:[{uid, serverid, nick, icon, power}]}
    /// </summary>
    private void FactionTeamApplyListFinish(JsonObject data)
    {
        int code = Convert.ToInt32(data["code"]);
        Debug.Log(string.Format("FactionTeamApplyListFinish --------------- with code:{0} data:{1}", code, data));
        if (NetworkManager.CODE_OK != code)
        {
            return;
        }
        JsonArray applyList = data["applyList"] as JsonArray;
        for (int i = 0; i < applyList.Count; i++)
        {
            JsonObject apply = applyList[i] as JsonObject;
            FactionBattleTeamApplyItem item = GetItem(mApplyItemList, i, applyGrid);
            SetMember(item, apply["uid"].ToString(), Convert.ToInt32(apply["serverid"]), apply["nick"].ToString(), Convert.ToInt32(apply["icon"]), Convert.ToInt32(apply["power"]));
            item.ShowAgree(true);
            item.headMask.SetActive(false);
            // The agree handler is assigned rather than added, so reusing a row never stacks
            // handlers.
            item.Event_AgreeApply = RemoveApplyItem;
        }
        HideFrom(mApplyItemList, applyList.Count);
        // The empty-state object is shown only when the reply's list is empty.
        noApplyObject.SetActive(applyList.Count == 0);
        applyGrid.Reposition();
    }

    private void RemoveApplyItem(string applyUid)
    {
        // Hides every row whose uid matches the accepted applicant, then counts the rows still
        // active. For example, three visible rows with one accepted gives 2, and a count of 0
        // shows the empty-state object.
        int shown = 0;
        foreach (FactionBattleTeamApplyItem item in mApplyItemList)
        {
            if (item.uid == applyUid)
            {
                item.gameObject.SetActive(false);
            }
            shown += item.gameObject.activeSelf ? 1 : 0;
        }
        noApplyObject.SetActive(shown == 0);
        applyGrid.Reposition();
    }

    #endregion

    #region PK logs

    public void ShowMyPKLogs()
    {
        ShowContent(pkLogContent);
        NetworkManager.FactionMyTroopPkLogList(0, Player.FactionBattleType, FactionMyTroopPkLogListFinish);
    }

    /// <summary>
    /// {logList:[{logID, serverid1, serverid2, nick1, nick2, winner, atkSide}]}
    /// </summary>
    private void FactionMyTroopPkLogListFinish(JsonObject data)
    {
        int code = Convert.ToInt32(data["code"]);
        Debug.Log(string.Format("FactionMyTroopPkLogListFinish --------------- with code:{0} data:{1}", code, data));
        if (NetworkManager.CODE_OK != code)
        {
            return;
        }
        // Log rows come from FactionBattleUI rather than a local pool, so the old ones are removed
        // there before rebuilding.
        FactionBattleUI.RemoveAllPKLogItems();
        JsonArray logList = data["logList"] as JsonArray;
        foreach (JsonObject log in logList)
        {
            FactionPKLogData logData = new FactionPKLogData();
            logData.logID = Convert.ToInt32(log["logID"]);
            logData.serverid1 = Convert.ToInt32(log["serverid1"]);
            logData.serverid2 = Convert.ToInt32(log["serverid2"]);
            logData.nick1 = log["nick1"].ToString();
            logData.nick2 = log["nick2"].ToString();
            logData.winner = Convert.ToInt32(log["winner"]);
            // atkSide is optional; when it is absent, the FactionPKLogData default is kept.
            if (log.ContainsKey("atkSide"))
            {
                logData.atkSide = Convert.ToInt32(log["atkSide"]);
            }
            AttackCityProgressItem item = FactionBattleUI.AddPKLogItem(pkLogGrid);
            item.transform.localScale = Vector3.one;
            item.SetFactionBattleData(logData);
        }
        noPKLogObject.SetActive(logList.Count == 0);
        pkLogGrid.Reposition();
    }

    #endregion
}

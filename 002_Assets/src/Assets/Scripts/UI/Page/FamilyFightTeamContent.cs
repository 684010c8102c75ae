/*
 * Runs the family fight team tab through three views switched by ShowContent: the team list, one
 * team's members, and that team's battle log. A server callback fills each view. mCurrentTeamId
 * remembers the team opened in detail for the log, join and back actions. mMyTeamId, set from the
 * list reply, records the player's own team, with 0 meaning none. Joining and creating both go
 * through familyFightTeamJoinDialog, with team Id 0 for creating. Init must run before any view is
 * used, since it loads the row prefabs.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using SimpleJson;

/// <summary>
/// 家族界面的"战队"页：战队列表 → 战队详情（成员）→ 战报；加入/新建战队用 FamilyFightTeamJoinDialog
/// </summary>
public class FamilyFightTeamContent : MonoBehaviour
{
    public FamilyFightTeamJoinDialog familyFightTeamJoinDialog;

    public GameObject teamListContent;
    public UIGrid teamListGrid;
    public GameObject noTeamObject;

    public GameObject teamInfoContent;
    public UIGrid memberGrid;
    public UILabel teamTitleLabel;
    public GameObject joinButton;
    public GameObject quitButton;

    public GameObject logContent;
    public UIGrid logGrid;

    /// <summary>
    /// 一个战队最多的成员数
    /// </summary>
    public int maxMemberCount = 5;

    private GameObject mMemberItemPrefab;
    private GameObject mProgressItemPrefab;
    private List<FamilyFightTeamMemberItem> mMemberItemList = new List<FamilyFightTeamMemberItem>();
    private List<TeamFightProgressItem> mProgressItemList = new List<TeamFightProgressItem>();
    /// <summary>
    /// List rows are built by hand and destroyed on each refresh, unlike the pooled member and log
    /// rows.
    /// </summary>
    private List<GameObject> mTeamRowList = new List<GameObject>();
    private int mCurrentTeamId = 0;
    /// <summary>
    /// Stays 0 when the list reply has no mygroupid; joinButton is shown only while it is 0.
    /// </summary>
    private int mMyTeamId = 0;

    public void Init()
    {
        mMemberItemPrefab = Resources.Load("Prefab/FamilyFightTeamMemberItem") as GameObject;
        mProgressItemPrefab = Resources.Load("Prefab/TeamFightProgressItem") as GameObject;
        familyFightTeamJoinDialog.Init();
        familyFightTeamJoinDialog.gameObject.SetActive(false);
        ShowContent(teamListContent);
    }

    private void ShowContent(GameObject content)
    {
        teamListContent.SetActive(content == teamListContent);
        teamInfoContent.SetActive(content == teamInfoContent);
        logContent.SetActive(content == logContent);
    }

    #region Team list

    public void ShowTeamListPage()
    {
        ShowContent(teamListContent);
        NetworkManager.GetFamilyFightTeamList(GetFamilyFightTeamListCallback);
    }

    /// <summary>
    /// {groupList:[{groupid, nick, icon, num}], mygroupid}
    /// </summary>
    private void GetFamilyFightTeamListCallback(JsonObject data)
    {
        int code = Convert.ToInt32(data["code"]);
        Debug.Log(string.Format("GetFamilyFightTeamListCallback --------------- with code:{0} data:{1}", code, data));
        if (code != NetworkManager.CODE_OK)
        {
            return;
        }
        mMyTeamId = data.ContainsKey("mygroupid") ? Convert.ToInt32(data["mygroupid"]) : 0;
        // Old rows are destroyed before rebuilding, so each reply fully replaces the previous
        // list.
        foreach (GameObject row in mTeamRowList)
        {
            Destroy(row);
        }
        mTeamRowList.Clear();
        JsonArray groups = data["groupList"] as JsonArray;
        foreach (JsonObject group in groups)
        {
            // teamId is declared inside the loop, so each row's click closure opens its own team.
            // The label reads, for example, "Nick  3/5" for 3 members with maxMemberCount 5.
            int teamId = Convert.ToInt32(group["groupid"]);
            GameObject row = new GameObject(string.Format("Team_{0}", teamId));
            row.transform.parent = teamListGrid.transform;
            row.transform.localScale = Vector3.one;
            UILabel label = row.AddComponent<UILabel>();
            label.text = string.Format("{0}  {1}/{2}", group["nick"], Convert.ToInt32(group["num"]), maxMemberCount);
            UIButton button = row.AddComponent<UIButton>();
            EventDelegate.Add(button.onClick, () => ShowTeamDetail(teamId));
            mTeamRowList.Add(row);
        }
        noTeamObject.SetActive(mTeamRowList.Count == 0);
        teamListGrid.Reposition();
    }

    /// <summary>
    /// 新建一个战队（队伍 Id 为 0）
    /// </summary>
    public void CreateTeamOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        familyFightTeamJoinDialog.ShowDialog(0);
    }

    #endregion

    #region Team detail

    public void ShowTeamDetail(int teamId)
    {
        mCurrentTeamId = teamId;
        ShowContent(teamInfoContent);
        NetworkManager.GetFamilyFightTeamDetail(teamId, GetFamilyFightTeamDetailCallback);
    }

    private void GetFamilyFightTeamDetailCallback(JsonObject data)
    {
        int code = Convert.ToInt32(data["code"]);
        Debug.Log(string.Format("GetFamilyFightTeamDetailCallback --------------- with code:{0} data:{1}", code, data));
        if (code != NetworkManager.CODE_OK)
        {
            return;
        }
        List<FamilyFightTeamMember> members = new List<FamilyFightTeamMember>();
        JsonArray info = data["groupInfo"] as JsonArray;
        // groupInfo may be missing, and entries for which Parse returns null are skipped.
        if (info != null)
        {
            foreach (JsonObject item in info)
            {
                FamilyFightTeamMember member = FamilyFightTeamMember.Parse(item);
                if (member != null)
                {
                    members.Add(member);
                }
            }
        }
        // Builds maxMemberCount slots once; slots past the member count are reset with null.
        while (mMemberItemList.Count < maxMemberCount)
        {
            mMemberItemList.Add(NGUITools.AddChild(memberGrid.gameObject, mMemberItemPrefab).GetComponent<FamilyFightTeamMemberItem>());
        }
        bool iAmIn = false;
        // Also checks whether the local player is among the members. Members beyond the slot pool
        // are neither shown nor checked.
        for (int i = 0; i < mMemberItemList.Count; i++)
        {
            mMemberItemList[i].Reset(i < members.Count ? members[i] : null);
            iAmIn |= i < members.Count && members[i].uid == Player.UID;
        }
        memberGrid.Reposition();
        // The title uses the first member's nick, or stays empty when the team has no members.
        teamTitleLabel.text = members.Count > 0 ? members[0].nick : string.Empty;
        // Join requires all three conditions: not in this team, in no team, and a free slot. For
        // example, 4 of 5 members with mMyTeamId 0 shows it, while belonging to any team hides it.
        // Quit appears only in the player's own team.
        joinButton.SetActive(!iAmIn && mMyTeamId == 0 && members.Count < maxMemberCount);
        quitButton.SetActive(iAmIn);
    }

    public void JoinTeamOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        familyFightTeamJoinDialog.ShowDialog(mCurrentTeamId);
    }

    public void QuitTeamOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        NetworkManager.QuitFamilyFightTeam(delegate(JsonObject data)
        {
            // On success the player has no team, so the list is reloaded with the join state
            // cleared.
            if (Convert.ToInt32(data["code"]) == NetworkManager.CODE_OK)
            {
                mMyTeamId = 0;
                ShowTeamListPage();
            }
        });
    }

    public void BackToListOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        ShowTeamListPage();
    }

    #endregion

    #region Log

    public void ShowTeamLogOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        ShowContent(logContent);
        // Logs are fetched for the team last opened in detail.
        NetworkManager.GetFamilyFightTeamLog(mCurrentTeamId, GetFamilyFightTeamLogCallback);
    }

    /// <summary>
    /// {logList:[{groupid, timestamp, round, atkNick, defNick, isWin}]}，不足的场次显示为未知
    /// </summary>
    private void GetFamilyFightTeamLogCallback(JsonObject data)
    {
        int code = Convert.ToInt32(data["code"]);
        Debug.Log(string.Format("GetFamilyFightTeamLogCallback --------------- with code:{0} data:{1}", code, data));
        if (code != NetworkManager.CODE_OK)
        {
            return;
        }
        List<TeamFightProgressData> logs = new List<TeamFightProgressData>();
        foreach (JsonObject item in data["logList"] as JsonArray)
        {
            logs.Add(TeamFightProgressData.Parse(item));
        }
        // Pads the list with unknown entries up to Constant.FAMILY_FIGHT_TEAM_MAX_LOG; with a
        // maximum of 4 and one log, three unknown rows follow it. A longer reply is shown in full.
        while (logs.Count < Constant.FAMILY_FIGHT_TEAM_MAX_LOG)
        {
            logs.Add(TeamFightProgressData.MakeUnknownData());
        }
        // The row pool only grows, and rows past the log count are hidden.
        while (mProgressItemList.Count < logs.Count)
        {
            mProgressItemList.Add(NGUITools.AddChild(logGrid.gameObject, mProgressItemPrefab).GetComponent<TeamFightProgressItem>());
        }
        for (int i = 0; i < mProgressItemList.Count; i++)
        {
            mProgressItemList[i].gameObject.SetActive(i < logs.Count);
            if (i < logs.Count)
            {
                mProgressItemList[i].Reset(logs[i]);
            }
        }
        logGrid.Reposition();
    }

    public void GainRewardOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        NetworkManager.GainFamilyFightTeamReward(delegate(JsonObject data)
        {
            // Rewards are granted only when the reply is OK and carries a reward object.
            if (Convert.ToInt32(data["code"]) == NetworkManager.CODE_OK && data.ContainsKey("reward"))
            {
                ItemHelper.ReceiveItems(data["reward"] as JsonObject, true, true);
            }
        });
    }

    public void BackToDetailOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        // Asks the server again for the remembered team instead of reusing old data.
        ShowTeamDetail(mCurrentTeamId);
    }

    #endregion
}

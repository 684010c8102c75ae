/*
 * Draws one member slot of a team row and handles clicks on it. The owning FactionBattleTeamItem
 * calls Refresh with itself and the slot index. The slot keeps both and looks its member up in
 * TeamData later, instead of copying member fields. An empty slot offers to join the team: phase,
 * troop-state and faction checks, then a confirm dialog, then a join request. Its reply either
 * places the player in the team and refreshes the summary, map and site team list, or reports that
 * an application was filed. An occupied slot requests troop details instead.
 */
using System;
using UnityEngine;
using SimpleJson;
using DataCenter;  

public class FactionBattleTeamMemberItem : MonoBehaviour
{
    public UILabel playerNameLabel;
    public HeadIconForScaleItem playerHeadIconItem;
	public UISprite noPlayerSprite;

    public GameObject freePlus;
    public GameObject applyPlus;

    public GameObject mask;


	/// <summary>
	/// Set by Refresh and cleared by Reset. ItemOnClick and the callbacks dereference it, so a slot
	/// must be refreshed before it is clicked.
	/// </summary>
	private FactionBattleTeamItem factionBattleTeamItem = null;
	private int memberIndex = 0;
    /// <summary>
    /// True when the slot has no member at memberIndex. It decides both how Refresh draws the slot
    /// and which branch ItemOnClick takes.
    /// </summary>
    private bool emptyPos = true;

    #region Public Function

	void Start()
	{
	}

	/// <summary>
	/// Returns the slot to its blank look without touching the plus icons, the mask or emptyPos.
	/// </summary>
	public void Reset()
    {
		playerHeadIconItem.gameObject.SetActive(false);
		noPlayerSprite.gameObject.SetActive(true);
		playerNameLabel.text = string.Empty;
		
		factionBattleTeamItem = null;
		memberIndex = 0;
	}

	public void Refresh(FactionBattleTeamItem teamItem, int index, bool _emptyPos)
    {
		factionBattleTeamItem = teamItem;
		memberIndex = index;
        emptyPos = _emptyPos;

        if (!emptyPos)
        {
			playerNameLabel.text = factionBattleTeamItem.TeamData.members[memberIndex].nick;
			playerHeadIconItem.HeadIconId = factionBattleTeamItem.TeamData.members[memberIndex].icon;
            // The mask covers members whose alive flag is false.
            mask.gameObject.SetActive(!factionBattleTeamItem.TeamData.members[memberIndex].alive);
		}
        else
        {
			playerNameLabel.text = string.Empty;
            mask.gameObject.SetActive(false);
		}
        
		noPlayerSprite.gameObject.SetActive(emptyPos); 
        // An empty slot shows exactly one plus icon: freePlus when the team allows free joining,
        // applyPlus when joining needs approval.
        freePlus.SetActive(emptyPos && teamItem.TeamData.freeJoin);
        applyPlus.SetActive(emptyPos && !teamItem.TeamData.freeJoin);
		playerHeadIconItem.gameObject.SetActive(!emptyPos);
	}

	#endregion


    /// <summary>
    /// 点击部队Item时
    /// </summary>
    public void ItemOnClick()
    {
        // 按钮音效
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        
        if (emptyPos)
        {
            if(FactionBattleUI.CurrentPhase == FactionBattlePhase.Join){
				// A player who has not entered the battle at all is told to join it first.
				if (FactionBattleUI.FBMyInfo.troopState == FactionTroopState.NoJoin)
				{
					UISystem.ShowDialog(TextManager.GetText("fb_need_join_battle"), string.Empty, ConfirmStyle.Yes, XiaoChanStyle.normal);
				}
				else
				{
					if (FactionBattleUI.FBMyInfo.troopState == FactionTroopState.NoJoinTroop)
					{
						// Joining is offered only when the player's faction equals the faction of
						// the team list open on the site detail page. The confirm dialog names the
						// team and calls JoinTeamConfirm.
						if (FactionBattleUI.FBMyInfo.factionId == FactionBattleSiteDetailPage.currentTeamFaction)
						{
							UISystem.ShowDialog(string.Format(TextManager.GetText("fb_join_team_prompt"), factionBattleTeamItem.TeamData.teamName), string.Empty, ConfirmStyle.YesNo, XiaoChanStyle.normal, JoinTeamConfirm);
						}
						else
						{
							UISystem.ShowDialog(TextManager.GetText("fb_just_join_your_faction"), string.Empty, ConfirmStyle.Yes, XiaoChanStyle.normal);
						}
					}
					else
					{
						// Any other troop state means the player already belongs to a troop.
						UISystem.ShowDialog(TextManager.GetText("fb_has_join_troop"), string.Empty, ConfirmStyle.Yes, XiaoChanStyle.normal);
					}
				}
			}
			else
			{
                UISystem.ShowDialog(TextManager.GetText("fb_no_join_phase_no_troop"), string.Empty, ConfirmStyle.Yes, XiaoChanStyle.normal);

			}
		}
		else
		{
			// 请求队员详情
			NetworkManager.FactionTroopDetail(factionBattleTeamItem.TeamData.members[memberIndex].uid, Player.FactionBattleType, FactionTroopDetailFinish);
		}
    }

    public void JoinTeamConfirm(bool result)
    {
        // Declining the dialog sends nothing.
        if (result)
        {
            // 申请加入对应队伍的队伍
            NetworkManager.FactionTeamApply(factionBattleTeamItem.TeamData.id, Player.FactionBattleType, FactionTeamApplyFinish);
        }
    }


    #region Call Back

    /// <summary>
    /// 队员详情Finish
    /// </summary>
    /// <param name="data"></param>
    private void FactionTroopDetailFinish(JsonObject data)
    {
        var code = Convert.ToInt32(data["code"]);
        UnityEngine.Debug.Log(string.Format("FactionTroopDetailFinish --------------- with code:{0} data:{1}", code, data));

        if (NetworkManager.CODE_OK == code)
        {
            UnityEngine.Debug.LogWarning("member.team ...........................: " + factionBattleTeamItem.TeamData.members[memberIndex].uid);
            bool isJoinTeamPage = false;
            // isJoinTeamPage ends up true only for another member of the player's own team; the
            // player's own slot and slots of other teams get false.
            if (factionBattleTeamItem.TeamData.id == FactionBattleUI.FBMyInfo.teamId)
            {
                if (factionBattleTeamItem.TeamData.members[memberIndex].uid != Player.UID.ToString())
                {
                    isJoinTeamPage = true;
                }
            }

            var troops = data["troop"] as JsonArray;
            // The name comes from the label; uid, server id and power come from the stored member
            // entry.
            UISystem.Instance.factionBattleUI.troopDetailPage.Show(factionBattleTeamItem.TeamData.members[memberIndex].uid,factionBattleTeamItem.TeamData.members[memberIndex].serverid, troops,
                                                                    playerNameLabel.text, playerHeadIconItem.HeadIconId, factionBattleTeamItem.TeamData.members[memberIndex].power, isJoinTeamPage);
        }
    }

    /// <summary>
    /// 加入队伍Finish
    /// </summary>
    /// <param name="data"></param>
    private void FactionTeamApplyFinish(JsonObject data)
    {
        var code = Convert.ToInt32(data["code"]);
        UnityEngine.Debug.Log(string.Format("FactionTeamApplyFinish --------------- with code:{0} data:{1}", code, data));

        if (NetworkManager.CODE_OK == code)
        {
            // joinResult 1 means the player joined directly; any other value means an application
            // was filed and waits for approval.
            if (Convert.ToInt32(data["joinResult"]) == 1)   //直接加入
            {
                var teamInfo = data["teamInfo"] as JsonObject;
                FactionBattleUI.RefreshMyInfo(teamInfo);

                // The troop state is set to AtSite locally at once, so later checks in this UI
                // treat the player as placed before the summary returns.
                FactionBattleUI.FBMyInfo.troopState = FactionTroopState.AtSite;

                UISystem.ShowDialog(TextManager.GetText("fb_join_team_joined"), string.Empty, ConfirmStyle.Yes, XiaoChanStyle.normal);
                
                NetworkManager.FactionBattleSummary(Player.FactionBattleType, (JsonObject summaryData) =>
                {
                    FactionBattleUI.instance.FactionBattleSummaryFinish(summaryData);

                    // This tests the join response captured from the outer call, not summaryData.
                    if (NetworkManager.CODE_OK == Convert.ToInt32(data["code"]))
                    {
                        FactionBattleUI.instance.RefreshMapInfo();
                    }
                });

                //刷新小队列表
                UISystem.Instance.factionBattleUI.siteDetailPage.DownloadAndRefreshSiteTeams();
                UISystem.Instance.factionBattleUI.siteDetailPage.SetLastSiteRowColumn();
                // The create-team button is hidden once the player belongs to a team.
                FactionBattleUI.instance.siteDetailPage.buttonCreate.SetActive(false);
            }
            else //申请加入
            {
                UISystem.ShowDialog(TextManager.GetText("fb_join_team_applyed"), string.Empty, ConfirmStyle.Yes, XiaoChanStyle.normal);
            }
        }
    }

    #endregion
}

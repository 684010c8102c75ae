/*
 * Shows one player's troop details in a popup and, for an applicant, lets the leader accept them.
 * Show fills the head icon, labels and a text summary built from the troops JSON, then activates
 * the page. AgreeOnClick sends the accept request only during the Join phase. Its reply refreshes
 * the team data, closes the popup and reloads the applicant list.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Text;
using SimpleJson;

/// <summary>
/// 据点战部队详情：玩家头像、名字、战力和各兵种（数量、武将）；
/// 从申请列表打开时可同意该玩家入队
/// </summary>
public class FactionBattleTroopDetailPage : MonoBehaviour
{
    public HeadIconForScaleItem headIconItem;
    public UILabel playerNameLabel;
    public UILabel powerLabel;
    public UILabel troopLabel;
    public GameObject agreeButton;

    /// <summary>
    /// Uid of the player last passed to Show; AgreeOnClick sends it to the server.
    /// </summary>
    private string mUid = string.Empty;

    public void Init()
    {
        gameObject.SetActive(false);
    }

    public void Show(string uid, int serverId, JsonArray troops, string playerName, int headIconId, int power, bool isJoinTeamPage)
    {
        mUid = uid;
        headIconItem.HeadIconId = headIconId;
        playerNameLabel.text = playerName;
        powerLabel.text = power.ToString();

        StringBuilder troopText = new StringBuilder();
        // A null troops array leaves the troop label empty.
        if (troops != null)
        {
            foreach (Soldier soldier in GameSystem.ConstructSolderList(troops, 1))
            {
                List<string> heroNames = new List<string>();
                foreach (Hero hero in soldier.InvadeSoldierStorage.Heros)
                {
                    heroNames.Add(hero.NameText);
                }
                // Builds one line per soldier, with a newline only between lines: the name, " x",
                // the population, two spaces, then the hero names joined by spaces. For example, a
                // soldier with 100 troops and two heroes gives "Name x100  HeroA HeroB".
                if (troopText.Length > 0)
                {
                    troopText.Append('\n');
                }
                troopText.AppendFormat("{0} x{1}  {2}", soldier.SimpleNameText, soldier.PopulationCount, string.Join(" ", heroNames.ToArray()));
            }
        }
        troopLabel.text = troopText.ToString();
        // 自己队伍里的成员只看详情；申请者可以同意入队
        agreeButton.SetActive(!isJoinTeamPage);
        gameObject.SetActive(true);
    }

    public void AgreeOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        if (FactionBattleUI.CurrentPhase != FactionBattlePhase.Join)
        {
            UISystem.ShowDialog(TextManager.GetText("fb_no_join_phase_no_troop"), string.Empty, ConfirmStyle.Yes, XiaoChanStyle.normal);
            return;
        }
        NetworkManager.FactionTeamApplyAgree(mUid, Player.FactionBattleType, FactionTeamApplyAgreeFinish);
    }

    private void FactionTeamApplyAgreeFinish(JsonObject data, JsonObject sendMsg)
    {
        int code = Convert.ToInt32(data["code"]);
        Debug.Log(string.Format("FactionTeamApplyAgreeFinish --------------- with code:{0} data:{1}", code, data));
        if (NetworkManager.CODE_OK == code)
        {
            // On success, the team is refreshed from the reply's team object before the applicant
            // list is reloaded, so the accepted player no longer appears in it.
            FactionBattleUI.RefreshMyInfo(data["team"] as JsonObject, true);
            gameObject.SetActive(false);
            FactionBattleUI.instance.teamApplyPage.ShowTeamApply();
        }
    }

    public void CloseOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        gameObject.SetActive(false);
    }
}

/*
 * Shows one battle log row with the attacker and defender names and win, loss or tie marks for
 * each side, and replays the battle on click. SetFactionBattleData stores the log and works out
 * the marks. ItemOnClick requests the replay, and on success the callback feeds the response into
 * the pre-battle flow as a PK battle and opens the battle page.
 */
using UnityEngine;
using SimpleJson;

/// <summary>
/// 据点战斗记录（或运粮船）的一行：进攻方、防守方及各自胜/负/平标记；
/// 点击战斗记录播放这场战斗
/// </summary>
public class AttackCityProgressItem : MonoBehaviour
{
    public UILabel attackerNameLabel;
    public UILabel defencerNameLabel;
    public GameObject attackIcon;
    public GameObject attackWin;
    public GameObject attackFail;
    public GameObject attackTie;
    public GameObject defenceWin;
    public GameObject defenceFail;
    public GameObject defenceTie;

    private FactionPKLogData mPKLogData;

    void Awake()
    {
        // 点击用的碰撞体（运粮船行会关掉它）
        if (GetComponent<Collider2D>() == null)
        {
            gameObject.AddComponent<BoxCollider2D>();
        }
    }

    /// <summary>
    /// 显示一场据点战斗：winner 1 为 nick1 一方胜，2 为 nick2 一方胜，其它为平局；atkSide 2 表示 nick2 一方进攻
    /// </summary>
    public void SetFactionBattleData(FactionPKLogData pkLogData)
    {
        mPKLogData = pkLogData;
        bool secondAttacks = pkLogData.atkSide == 2;
        attackerNameLabel.text = secondAttacks ? pkLogData.nick2 : pkLogData.nick1;
        defencerNameLabel.text = secondAttacks ? pkLogData.nick1 : pkLogData.nick2;

        int attackerSide = secondAttacks ? 2 : 1;
        bool tie = pkLogData.winner != 1 && pkLogData.winner != 2;
        // Example: atkSide 2 with winner 1 puts nick2 on the attack, so attackerSide is 2 and the
        // attacker shows fail while the defender shows win. A winner of 0 shows ties on both
        // sides.
        bool attackerWins = !tie && pkLogData.winner == attackerSide;

        attackIcon.SetActive(true);
        attackWin.SetActive(attackerWins);
        attackFail.SetActive(!tie && !attackerWins);
        attackTie.SetActive(tie);
        defenceWin.SetActive(!tie && !attackerWins);
        defenceFail.SetActive(attackerWins);
        defenceTie.SetActive(tie);

        Collider2D itemCollider = GetComponent<Collider2D>();
        if (itemCollider != null)
        {
            // Turned back on here, so a row whose collider was switched off becomes clickable
            // again once it shows a battle record.
            itemCollider.enabled = true;
        }
    }

    public void ItemOnClick()
    {
        // Rows that never received battle data ignore clicks, and no sound plays.
        if (mPKLogData == null)
        {
            return;
        }
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        NetworkManager.FactionPKLogReview(mPKLogData.logID, Player.FactionBattleType, PKLogReviewCallback);
    }

    private void PKLogReviewCallback(JsonObject data)
    {
        int code = System.Convert.ToInt32(data["code"]);
        Debug.Log(string.Format("PKLogReviewCallback --------------- with code:{0} data:{1}", code, data));
        if (NetworkManager.CODE_OK == code)
        {
            // The local player is marked as attacker before the replay data enters the pre-battle
            // flow.
            BattleManager.iAmAttacker = true;
            UISystem.Instance.preBattleUI.BattleType = BattleType.PK;
            UISystem.Instance.preBattleUI.FightCallback(data);
            UISystem.Instance.battleUI.SetPageVisible(true, 0, 0);
        }
    }
}

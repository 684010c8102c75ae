/*
 * Builds the text log and HP-bar updates for a battle that is played back from round data. The
 * static methods share all of their state: localized format strings loaded by Init, the
 * battleRounds array with its roundIndex cursor, the soldier lists and starting fighting force
 * captured by Reset, and the strBuilder log that every message method appends to. The expected
 * order is Init, then assign battleRounds, then Reset, then NextRound before any method that reads
 * the current round. FightMsg, SkillMsg and ArmyEmpty write text and report losses to
 * RefreshFightForce, which changes soldier population or hero HP and rescales the HP bar. When
 * iAmAttacker is false, every attack/defence pair from the round data is swapped, so the log is
 * always told from the player's side.
 */
using System;
using System.Collections.Generic;
using System.Text;
using SLGSanGuo.DataClass;
using GOBaseLib.EventHandles;



/// <summary>
/// Battle manager.
/// </summary>
public class BattleManager
{
	/// <summary>
	/// The FIGH t_ TIME.
	/// </summary>
	public const float FIGHT_TIME = 1.0f;

	#region fight messages
	
	public static string str_my_army;
	public static string str_enemy_army;
    public static string str_my_color;
    public static string str_enemy_color;
	public static string str_lead_army;
	public static string str_hard_fight;	// 苦战
	public static string str_brave_fight;	// 顽抗

	public static string str_cross_fight_desc;
	
	public static string str_soldier_to_soldier;
	public static string str_soldier_to_hero;
	public static string str_hero_to_soldier;
	public static string str_hero_to_hero;
	public static string str_defeated_back;		// 被击退
	public static string str_defeated_run_away;	// 被击溃
	public static string str_skill_before_battle;
    public static string str_skill_use;
    public static string str_skill_fail;
    /// <summary>
    /// Skills that fire before the first round. PreSkillMsgShow writes them under a header; when
    /// this is null, no pre-battle block is written.
    /// </summary>
    public static FightSkillData[] preFightSkillDatas;

	#endregion

	/// <summary>
	/// The battle rounds.
	/// </summary>
	public static BattleRound[] battleRounds;

	/// <summary>
	/// Gets the battle rounds.
	/// </summary>
	/// <value>
	/// The battle rounds.
	/// </value>
	public static BattleRound[] BattleRounds{
		// Returns the array itself, so changes a caller makes to its elements are seen by every
		// method here.
		get{
			return battleRounds;
		}
	}

	/// <summary>
	/// The battle result.
	/// </summary>
	public static int battleResult;

	/// <summary>
	/// Reset wraps this value in square brackets and writes it as the first text of a cleared log.
	/// </summary>
	public static string common_color = "183A46";

	/// <summary>
	/// The str builder.
	/// </summary>
	public static StringBuilder strBuilder = new StringBuilder(1000);

	/// <summary>
	/// Events keyed by time point. PreSkillMsgShow shows only the entry at time point 0, on the
	/// side that matches iAmAttacker; the defence set goes to the opposite side.
	/// </summary>
	public static BattleEvents preAttackBattleEvents = new BattleEvents();
	public static BattleEvents preDefenceBattleEvents = new BattleEvents();

	/// <summary>
	/// Set to false to mirror the perspective. Every a/d field pair in fight, skill and round data
	/// is then read the other way round, so "my" values come from the defender fields.
	/// </summary>
	public static bool iAmAttacker = true;

    public static int zeroFightForce = 0;

	/// <summary>
	/// Inits this instance.
	/// </summary>
	public static void Init()
	{
        // Each field is a format template that later calls fill with string.Format. For example,
        // str_my_army and str_enemy_army take a name, and str_cross_fight_desc takes four
        // arguments.
        str_skill_before_battle = LocalizationTool.GetText("skill_before_battle");

		str_my_army = LocalizationTool.GetText("my_army");
		str_enemy_army = LocalizationTool.GetText("enemy_army");
        str_my_color = LocalizationTool.GetText("my_color");
        str_enemy_color = LocalizationTool.GetText("enemy_color");
		str_lead_army = LocalizationTool.GetText("lead_army");
		str_hard_fight = LocalizationTool.GetText("hard_fight");	// 苦战
		str_brave_fight = LocalizationTool.GetText("brave_fight");	// 顽抗
		
		str_cross_fight_desc = LocalizationTool.GetText("cross_fight_desc");
		
		str_soldier_to_soldier = LocalizationTool.GetText("soldier_to_soldier");
		str_soldier_to_hero = LocalizationTool.GetText("soldier_to_hero");
		str_hero_to_soldier = LocalizationTool.GetText("hero_to_soldier");
		str_hero_to_hero = LocalizationTool.GetText("hero_to_hero");
		str_defeated_back = LocalizationTool.GetText("defeated_back");
		str_defeated_run_away = LocalizationTool.GetText("defeated_run_away");
        str_skill_use = LocalizationTool.GetText("skill_use");
        str_skill_fail = LocalizationTool.GetText("skill_fail");
	}

	/// <summary>
	/// The round_total_count.
	/// </summary>
	public static int roundTotalCount = 0;
	
	/// <summary>
	/// The index of the round.
	/// </summary>
	public static int roundIndex = 0;

    /// <summary>
    /// The soldier list and the fighting force captured by Reset for each side. RefreshFightForce
    /// edits the list in place and divides the recomputed force by the captured value to size the
    /// HP bar.
    /// </summary>
    private static List<Soldier> mySoldierList;
    private static int myOriginFightForce;

    private static List<Soldier> enemySoldierList;
	private static int enemyOriginFightForce;

    /// <summary>
    /// Must run after battleRounds is assigned and after the pre-battle UI holds both armies. Until
    /// it runs, RefreshFightForce and the hero-level lookups have no lists to read.
    /// </summary>
    public static void Reset(bool clearStrBuilder)
    {
        mySoldierList = UISystem.Instance.preBattleUI.CurrentOriginMyArmys;
        // ShowPKLog chooses the calculation mode: 2 when it is set, 1 otherwise. RefreshFightForce
        // uses the same choice, so the starting and later values come from the same mode and can
        // be compared.
        if (UISystem.Instance.attackCityUI.ShowPKLog)
        {
            myOriginFightForce = GameSystem.CalculateArmyFightingForce(mySoldierList, 2);
        }
        else
        {
            myOriginFightForce = GameSystem.CalculateArmyFightingForce(mySoldierList, 1);
        }

        enemySoldierList = UISystem.Instance.preBattleUI.CurrentOriginEnemyArmys;
        if (UISystem.Instance.attackCityUI.ShowPKLog)
        {
            enemyOriginFightForce = GameSystem.CalculateArmyFightingForce(enemySoldierList, 2);
        }
        else
        {
            enemyOriginFightForce = GameSystem.CalculateArmyFightingForce(enemySoldierList, 1);
        }

        // Starts at -1 so that the first NextRound call moves to round 0.
        roundIndex = -1;
        // If battleRounds is null, roundTotalCount keeps its value from the previous battle.
        if (battleRounds != null)
        {
            roundTotalCount = battleRounds.Length;
        }

        // Pass false to keep appending to the existing log, for example across several calls in
        // one battle view.
        if (clearStrBuilder)
        {
            strBuilder.Remove(0, strBuilder.Length);
            strBuilder.Append(string.Format("[{0}]", common_color));
        }
    }

    /// <summary>
    /// Skills the message show.
    /// </summary>
    /// <param name='data'>
    /// Data.
    /// </param>
    public static void SkillMsgShow(FightSkillData[] data)
    {
        // A null array writes nothing. Null entries are skipped, and every skill is written with
        // its visual effect enabled.
        if (data == null)
        {
            return;
        }

        for (int i = 0; i < data.Length; ++i)
        {
            if (data[i] != null)
            {
                SkillMsg(data[i], true);
            }
        }
    }
	
	/// <summary>
	/// Looks for the soldier in three places, first match wins: the original army list, then the
	/// current army list, then the global GameSystem.Soldiers table.
	/// </summary>
	private static Soldier GetBattleMySoldier(SoldierId sId)
	{
		foreach (Soldier soldier in UISystem.Instance.preBattleUI.CurrentOriginMyArmys)
		{
			if (soldier.Id == sId)
			{
				return soldier;
			}
		}

        foreach (Soldier soldier in UISystem.Instance.preBattleUI.CurrentMyArmys)
		{
			if (soldier.Id == sId)
			{
				return soldier;
			}
		}

		return GameSystem.Soldiers[sId];
	}

	/// <summary>
	/// Same three-step search as GetBattleMySoldier, using the enemy lists.
	/// </summary>
	private static Soldier GetBattleEnemySoldier(SoldierId sId)
	{
		foreach (Soldier soldier in UISystem.Instance.preBattleUI.CurrentOriginEnemyArmys)
		{
			if (soldier.Id == sId)
			{
				return soldier;
			}
		}

        foreach (Soldier soldier in UISystem.Instance.preBattleUI.CurrentEnemyArmys)
		{
			if (soldier.Id == sId)
			{
				return soldier;
			}
		}

		return GameSystem.Soldiers[sId];
	}
	
	/// <summary>
	/// Fights the message.
	/// </summary>
	/// <param name='roundData'>
	/// Round data.
	/// </param>
	/// <param name='fightId'>
	/// Fight identifier.
	/// </param>
	/// <param name='fightData'>
	/// Fight data.
	/// </param>
	/// <param name='lastFight'>
	/// Last fight.
	/// </param>
	public static void FightMsg(BattleRound roundData, int fightId, FightData fightData, bool lastFight)
	{
		// 攻防对换
		int attackId = iAmAttacker ? fightData.attackId : fightData.defenceId;
		// Attacker and defender values are swapped when the player defends. The "a" variables then
		// always mean the player's side and the "d" variables the enemy's side.
		int defenceId = iAmAttacker ? fightData.defenceId : fightData.attackId;
		int aLossNum = iAmAttacker ? fightData.aLossNum : fightData.dLossNum;
		int dLossNum = iAmAttacker ? fightData.dLossNum : fightData.aLossNum;
        int aNewNum = iAmAttacker ? fightData.aNewNum : fightData.dNewNum;
        int dNewNum = iAmAttacker ? fightData.dNewNum : fightData.aNewNum;
		
		Dictionary<HeroId, Hero> enemyBattleHero = UISystem.Instance.preBattleUI.EnemyBattleHero;
		Dictionary<HeroId, Hero> myBattleHero = UISystem.Instance.preBattleUI.MyBattleHero;

		// Mixed fight types are mirrored as well: if the player defends, a hero-versus-soldier
		// fight from the data becomes soldier-versus-hero from the player's view. Same-kind fights
		// need no change.
		FightType fightType = fightData.fightType;
		// 攻防对换
		if (!iAmAttacker)
		{
			if (fightType == FightType.HeroToSoldier)
			{
				fightType = FightType.SoldierToHero;
			}
			else if (fightType == FightType.SoldierToHero)
			{
				fightType = FightType.HeroToSoldier;
			}
		}

		string str_fight_type = string.Empty;
		// For a hero leading against soldiers, the label depends only on whether the player's unit
		// ended with zero or fewer troops. For every other type it compares losses: aLossNum 30
		// against dLossNum 20 gives str_hard_fight, and a tie gives it too.
		if (fightType == FightType.HeroToSoldier)
		{
			str_fight_type = aNewNum <= 0 ? str_hard_fight : str_brave_fight;
		}
		else
		{
			str_fight_type = aLossNum >= dLossNum ? str_hard_fight : str_brave_fight;
		}

		switch (fightType)
		{
			case FightType.SoldierToSoldier:
				// str_cross_fight_desc takes attacker name, an optional "leading army" text,
				// defender name and the fight label. The outcome templates always receive the
				// enemy's loss first and the player's loss second.
				strBuilder.Append(string.Format("{0}{1}\n",
					string.Format(str_cross_fight_desc, GetBattleMySoldier((SoldierId)attackId).NameText, string.Empty, GetBattleEnemySoldier((SoldierId)defenceId).NameText, str_fight_type),
					string.Format(str_soldier_to_soldier, dLossNum, aLossNum)));
				// Losses go to RefreshFightForce as population decreases: soldiers are passed by
				// id with hero id 0, heroes by hero id with soldier id 0.
				RefreshFightForce(true, (SoldierId)attackId, 0, aLossNum);
				RefreshFightForce(false, (SoldierId)defenceId, 0, dLossNum);
				break;
			case FightType.SoldierToHero:
				// The defending hero id must be a key in EnemyBattleHero, or the dictionary
				// indexer throws KeyNotFoundException. Its level is looked up under the enemy's
				// soldier id for this round: DSID when the player attacks, ASID when the player
				// defends.
				string strEnemyHeroDesc = string.Format("{0}({1})", enemyBattleHero[(HeroId)defenceId].NameText,
					string.Format(LocalizationTool.GetText("level_"), iAmAttacker ? GetEnemyHeroLevel(roundData.DSID, (HeroId)defenceId) : GetEnemyHeroLevel(roundData.ASID, (HeroId)defenceId)));
				strBuilder.Append(string.Format("{0}{1}\n",
					string.Format(str_cross_fight_desc, GetBattleMySoldier((SoldierId)attackId).NameText, string.Empty, strEnemyHeroDesc, str_fight_type),
					string.Format(str_soldier_to_hero,
						string.Format(str_enemy_color, enemyBattleHero[(HeroId)defenceId].NameText),
						dLossNum, aLossNum)));
                // When the enemy hero's unit ends with no troops left, an extra "pushed back" line
                // is added for it.
                if (dNewNum <= 0)
                {
					strBuilder.Append(string.Format("{0}{1}\n", string.Format(str_enemy_army, enemyBattleHero[(HeroId)defenceId].NameText), str_defeated_back));
                }
				RefreshFightForce(true, (SoldierId)attackId, 0, aLossNum);
				RefreshFightForce(false, (SoldierId)0, (HeroId)defenceId, dLossNum);
				break;
			case FightType.HeroToSoldier:
				// The player's hero level is read under the player's soldier id for this round;
				// GetOurHeroLevel decides where to look.
				string strOurHeroDesc = string.Format("{0}({1})", myBattleHero[(HeroId)attackId].NameText,
					string.Format(LocalizationTool.GetText("level_"), iAmAttacker ? GetOurHeroLevel(roundData.ASID, (HeroId)attackId) : GetOurHeroLevel(roundData.DSID, (HeroId)attackId)));
				strBuilder.Append(string.Format("{0}{1}\n",
					string.Format(str_cross_fight_desc, strOurHeroDesc, str_lead_army, GetBattleEnemySoldier((SoldierId)defenceId).NameText, str_fight_type),
					string.Format(str_hero_to_soldier, dLossNum, aLossNum)));
                if (aNewNum <= 0)
                {
					strBuilder.Append(string.Format("{0}{1}\n", string.Format(str_my_army, myBattleHero[(HeroId)attackId].NameText), str_defeated_back));
                }
				RefreshFightForce(true, (SoldierId)0, (HeroId)attackId, aLossNum);
				RefreshFightForce(false, (SoldierId)defenceId, 0, dLossNum);
				break;
			case FightType.HeroToHero:
				// Both heroes are described with their levels. Each side's zero-troop check then
				// adds its own pushed-back line, so both lines can appear after one fight.
				string strOurHeroDesc2 = string.Format("{0}({1})", myBattleHero[(HeroId)attackId].NameText,
					string.Format(LocalizationTool.GetText("level_"), iAmAttacker ? GetOurHeroLevel(roundData.ASID, (HeroId)attackId) : GetOurHeroLevel(roundData.DSID, (HeroId)attackId)));
				string strEnemyHeroDesc2 = string.Format("{0}({1})", enemyBattleHero[(HeroId)defenceId].NameText,
					string.Format(LocalizationTool.GetText("level_"), iAmAttacker ? GetEnemyHeroLevel(roundData.DSID, (HeroId)defenceId) : GetEnemyHeroLevel(roundData.ASID, (HeroId)defenceId)));
				strBuilder.Append(string.Format("{0}{1}\n",
					string.Format(str_cross_fight_desc, strOurHeroDesc2, string.Empty, strEnemyHeroDesc2, str_fight_type),
					string.Format(str_hero_to_hero,
						string.Format(str_enemy_color, enemyBattleHero[(HeroId)defenceId].NameText),
						dLossNum, aLossNum)));
                if (aNewNum <= 0)
                {
					strBuilder.Append(string.Format("{0}{1}\n", string.Format(str_my_army, myBattleHero[(HeroId)attackId].NameText), str_defeated_back));
                }
                if (dNewNum <= 0)
                {
					strBuilder.Append(string.Format("{0}{1}\n", string.Format(str_enemy_army, enemyBattleHero[(HeroId)defenceId].NameText), str_defeated_back));
                }
				RefreshFightForce(true, 0, (HeroId)attackId, aLossNum);
				RefreshFightForce(false, 0, (HeroId)defenceId, dLossNum);
				break;
		}
	}
	
	/// <summary>
	/// Armies the empty.
	/// </summary>
	/// <param name='roundData'>
	/// Round data.
	/// </param>
	public static void ArmyEmpty(BattleRound roundData)
	{
        // 攻防对换
		SoldierId aESI = iAmAttacker ? roundData.AEMT : roundData.DEMT;
		// A nonzero id in the round's AEMT/DEMT fields names the army that was routed. A run-away
		// line is written for each side that has one, so zero, one or two lines can appear.
		SoldierId dESI = iAmAttacker ? roundData.DEMT : roundData.AEMT;
		if (aESI != 0)
		{
			strBuilder.Append(string.Format("{0}{1}\n", string.Format(str_my_army, GetBattleMySoldier(aESI).NameText), str_defeated_run_away));
		}
		if (dESI != 0)
		{
			strBuilder.Append(string.Format("{0}{1}\n", string.Format(str_enemy_army, GetBattleEnemySoldier(dESI).NameText), str_defeated_run_away));
		}
	}

    /// <summary>
    /// Skills the message.
    /// </summary>
    /// <param name='fightSkill'>
    /// Fight skill.
    /// </param>
    public static void SkillMsg(FightSkillData fightSkill, bool showVFX = true)
    {
        // Both hero maps must contain the launching hero id on the side chosen below, or the
        // indexer throws.
        Dictionary<HeroId, Hero> myBattleHero = UISystem.Instance.preBattleUI.MyBattleHero;
        Dictionary<HeroId, Hero> enemyBattleHero = UISystem.Instance.preBattleUI.EnemyBattleHero;

        string skillName = string.Empty;
        // The skill name key depends on who launched the skill. If both launcher ids are 0, the
        // name stays empty.
        if (fightSkill.launchHeroId != 0)
        {
            skillName = string.Format(LocalizationTool.GetText("skill_name_" + fightSkill.id));
        }
        else if (fightSkill.launchSoldierId != 0)
        {
            skillName = string.Format(LocalizationTool.GetText("soldier_skill_name_" + fightSkill.id));
        }
        // isMySkill is read relative to the attacker. The player's color is used when isMySkill
        // equals iAmAttacker: for example, a defending player sees a skill with isMySkill true in
        // the enemy color.
        string strSkillName = string.Format(
            iAmAttacker ? (fightSkill.isMySkill ? str_my_color : str_enemy_color) : (fightSkill.isMySkill ? str_enemy_color : str_my_color),
            skillName);
        string str_use_skill = string.Format(str_skill_use, strSkillName);

        string str_log = string.Empty;
        if (fightSkill.launchHeroId != 0)
        {
            UnityEngine.Debug.LogWarning("iAmAttacker : " + iAmAttacker);
            UnityEngine.Debug.LogWarning("fightSkill.isMySkill : " + fightSkill.isMySkill);
            if (!myBattleHero.ContainsKey((HeroId)fightSkill.launchHeroId))
            {
                UnityEngine.Debug.LogWarning(string.Empty + fightSkill.launchHeroId);
            }
            if (!enemyBattleHero.ContainsKey((HeroId)fightSkill.launchHeroId))
            {
                UnityEngine.Debug.LogWarning(string.Empty + fightSkill.launchHeroId);
            }
            if (!enemyBattleHero.ContainsKey((HeroId)fightSkill.launchHeroId))
            {
                UnityEngine.Debug.LogWarning(string.Empty + fightSkill.launchHeroId);
            }
            if (!myBattleHero.ContainsKey((HeroId)fightSkill.launchHeroId))
            {
                UnityEngine.Debug.LogWarning(string.Empty + fightSkill.launchHeroId);
            }
            // Fills the side's army template with the launching hero's name from the matching hero
            // map, then appends the "uses skill" text.
            str_log = string.Format(
                "{0}{1}",
                string.Format(
                    iAmAttacker ? (fightSkill.isMySkill ? str_my_army : str_enemy_army) : (fightSkill.isMySkill ? str_enemy_army : str_my_army),
                    (iAmAttacker ? (fightSkill.isMySkill ? myBattleHero[(HeroId)fightSkill.launchHeroId].NameText :
                    	enemyBattleHero[(HeroId)fightSkill.launchHeroId].NameText)
                    : (fightSkill.isMySkill ? enemyBattleHero[(HeroId)fightSkill.launchHeroId].NameText
                    	: myBattleHero[(HeroId)fightSkill.launchHeroId].NameText))),
                str_use_skill);
        }
        else if (fightSkill.launchSoldierId != 0)
        {
            // For a soldier launcher the name comes from the three-step soldier search, so an id
            // missing from the army lists falls back to GameSystem.Soldiers.
            str_log = string.Format(
                "{0}{1}",
                string.Format(
                    iAmAttacker ? (fightSkill.isMySkill ? str_my_army : str_enemy_army) : (fightSkill.isMySkill ? str_enemy_army : str_my_army),
                    (iAmAttacker ? (fightSkill.isMySkill ? GetBattleMySoldier((SoldierId)fightSkill.launchSoldierId).NameText :
                     GetBattleEnemySoldier((SoldierId)fightSkill.launchSoldierId).NameText)
                                 : (fightSkill.isMySkill ? GetBattleEnemySoldier((SoldierId)fightSkill.launchSoldierId).NameText :
                     GetBattleMySoldier((SoldierId)fightSkill.launchSoldierId).NameText))),
                str_use_skill);
        }

        // A successful skill with no effects returns here without writing any line, not even the
        // launcher's line.
        if (fightSkill.launchSuccess)
        {
            if (fightSkill.effects == null || fightSkill.effects.Length <= 0)
            {
                return;
            }
            
            // Read only for its VFXId after the loop. A null result means no visual effect is
            // shown.
            SkillData skillData = DataManager.GetSkillData(fightSkill.id);
            
            string strAllResult = string.Empty;
            int index = 0;
            string eff_desc = string.Empty;
            foreach (SkillEffectData eff in fightSkill.effects)
            {
                // The names are swapped on purpose: dsId is always the player's soldier id and
                // asId the enemy's, whichever side attacked.
                int dsId = iAmAttacker ? eff.aSId : eff.dSId;
                int asId = iAmAttacker ? eff.dSId : eff.aSId;
                string str_target = string.Empty;
                // A dodged or missed effect writes only the avoid text. It skips the target, the
                // description and the comma separator, and the next entry follows it directly.
                if (eff.state == (int)SkillState.Dodge || eff.state == (int)SkillState.Miss)
                {
                    str_target = string.Format("{0}！", LocalizationTool.GetText("avoid"));
                    strAllResult += str_target;
                    index++;
                    continue;
                }
                else if (eff.state == (int)SkillState.Rebound)
                {
                    // A rebound keeps going after its prefix, so the target and effect text are
                    // still written.
                    str_target = string.Format("{0}，", LocalizationTool.GetText("rebound"));
                }
                // When a soldier is the target, the side's army template is kept unfilled here and
                // filled with the soldier's name at the next soldier-id check.
                if (dsId != 0)
                {
                    str_target = string.Format("{0}{1}", str_target, str_my_army);
                }
                else if(asId != 0)
                {
                    str_target = string.Format("{0}{1}", str_target, str_enemy_army);
                }
                else if (eff.range <= 0 || eff.range == 3 || eff.range == 4)
                {
                    // True when the effect lands on the player's side. Range 4 flips the result.
                    // For example, iAmAttacker false, isMySkill true and range 3 gives false, so
                    // skill_target_4 is used; range 4 gives skill_target_3.
                    bool isOur = !(iAmAttacker ^ fightSkill.isMySkill);
                    if (eff.range == 4)
                        isOur = !isOur;

                    if (isOur)
                    {
                        str_target = string.Format("{0}{1}", str_target, LocalizationTool.GetText("skill_target_3"));
                    }
                    else
                    {
                        str_target = string.Format("{0}{1}", str_target, LocalizationTool.GetText("skill_target_4"));
                    }
                }
                else
                {
                    // Any other range picks its target text straight by number, as skill_target_
                    // plus the range.
                    str_target = string.Format("{0}{1}", str_target, LocalizationTool.GetText("skill_target_" + eff.range.ToString()));
                }
                
                if (dsId != 0)
                {
                    str_target = string.Format(str_target, GetBattleMySoldier((SoldierId)dsId).NameText);
                }
                else if (asId != 0)
                {
                    str_target = string.Format(str_target, GetBattleEnemySoldier((SoldierId)asId).NameText);
                }
                
                strAllResult += str_target;
				
				// Same swap as the soldier ids: dhId is the player's hero and ahId the enemy's.
				// The SkillTargetType.Self value stands for all heroes of that side instead of one
				// hero.
				int dhId = iAmAttacker ? eff.aHId : eff.dHId;
                int ahId = iAmAttacker ? eff.dHId : eff.aHId;
				eff_desc = LocalizationTool.GetText("skill_effect_description_" + eff.eId);
				if (dhId != 0)
				{
                    if (dhId == (int)SkillTargetType.Self)
                    {
                        eff_desc = string.Format("{0}{1}", string.Format(str_my_color, LocalizationTool.GetText("all_hero")), eff_desc);
                    }
                    else
                    {
                        eff_desc = string.Format("{0}{1}", string.Format(str_my_color, myBattleHero[(HeroId)dhId].NameText), eff_desc);
                    }
				}
				else if (ahId != 0)
				{
                    if (ahId == (int)SkillTargetType.Self)
                    {
                        eff_desc = string.Format("{0}{1}", string.Format(str_enemy_color, LocalizationTool.GetText("all_hero")), eff_desc);
                    }
                    else
                    {
                        eff_desc = string.Format("{0}{1}", string.Format(str_enemy_color, enemyBattleHero[(HeroId)ahId].NameText), eff_desc);
                    }
				}

                // Only the listed effect ids show their value in the player's color; every other
                // effect uses the enemy color.
                string str_use_color = str_enemy_color;
                if (eff.eId == (int)SkillEffectDetailType.HeroForceUp ||
                    eff.eId == (int)SkillEffectDetailType.HeroIntelligenceUp ||
                    eff.eId == (int)SkillEffectDetailType.SoldierAttackFragmentUp ||
                    eff.eId == (int)SkillEffectDetailType.SoldierDefenceFragmentUp ||
                    eff.eId == (int)SkillEffectDetailType.TrainingUp ||
                    eff.eId == (int)SkillEffectDetailType.SoldierNumUp ||
                    //兵的防御碎片值 
                    eff.eId == (int)SkillEffectDetailType.SoldierDefenceFragmentValue)
                {
                    str_use_color = str_my_color;
                }
                
                // The description template receives the value wrapped in the color template. A
                // percentage buff is multiplied by 100 and gets a trailing "%" after the colored
                // part, so an effectValue of 0.15 shows as 15 followed by %.
                if (eff.ValueType == (int)SkillValueType.ValueBuff)
                {
                    eff_desc = string.Format(eff_desc, string.Format(string.Format("{0}", str_use_color), eff.effectValue));
                }
                else if (eff.ValueType == (int)SkillValueType.PercetageBuff)
                {
                    eff_desc = string.Format(eff_desc, string.Format(string.Format("{0}%", str_use_color), eff.effectValue * 100));
                }
                // Effect ids 6 and 7 change soldier population. For id 7, effectValue is
                // subtracted as a loss; for id 6 it is negated first, so it is added. The float is
                // cast to int, so 12.7 becomes 12.
                if (eff.eId == 6 || eff.eId == 7)
                {
                    int tmpLoseCount = (int)eff.effectValue;
                    if (eff.eId == 6)
                        tmpLoseCount = -tmpLoseCount;
                    if (dsId != 0)
                    {
                        RefreshFightForce(true, (SoldierId)dsId, 0, tmpLoseCount);
                    }
                    if (asId != 0)
                    {
                        RefreshFightForce(false, (SoldierId)asId, 0, tmpLoseCount);
                    }
                }
                else if (eff.eId == (int)SkillEffectDetailType.Shield)
                {
                    // For a shield, int.MaxValue is passed as the loss count to the targeted
                    // hero's entry through RefreshFightForce, and the HP bar is recomputed.
                    if (dhId != 0)
                    {
                        RefreshFightForce(true, 0, (HeroId)dhId, int.MaxValue);
                    }
                    if (ahId != 0)
                    {
                        RefreshFightForce(false, 0, (HeroId)ahId, int.MaxValue);
                    }
                }

                strAllResult += eff_desc;
                // A comma follows every effect except the last entry in the array. Three plain
                // effects give two commas.
                if (index < fightSkill.effects.Length - 1)
                {
                    strAllResult = string.Format("{0}，", strAllResult);
                }
                index++;
            }
            strBuilder.Append(string.Format("{0}{1}！\n", str_log, strAllResult));
            // The visual effect plays only when the caller allows it and the skill data gives a
            // nonzero VFX id. The last argument is true when the skill belongs to the player's
            // side.
            if (showVFX && skillData != null && skillData.VFXId != 0)
            {
                UISystem.Instance.battleUI.ShowSkillVFX((SkillVFX)skillData.VFXId, true, (iAmAttacker ^ fightSkill.isMySkill) ? false : true);
            }
        }
        else
        {
            // A failed launch writes the launcher's line followed by the failure text, with no
            // effect details.
            strBuilder.Append(string.Format("{0}{1}！\n", str_log, str_skill_fail));
        }
    }
	
	/// <summary>
	/// Shows the event.
	/// </summary>
	/// <param name='mySide'>
	/// My side.
	/// </param>
	/// <param name='timePoint'>
	/// Time point.
	/// </param>
	public static void ShowEvent(bool mySide, BattleEvents battleEvents, int timePoint)
	{
		// A time point with no entry shows nothing.
		if (battleEvents.events.ContainsKey(timePoint))
		{
			UISystem.Instance.battleUI.ShowBattleEvent(mySide, battleEvents.events[timePoint]);
		}
	}

	/// <summary>
	/// Refreshs the fight force.
	/// </summary>
	/// <param name='mySide'>
	/// My side.
	/// </param>
	/// <param name='sId'>
	/// S identifier.
	/// </param>
	/// <param name='hId'>
	/// H identifier.
	/// </param>
	/// <param name='loseCount'>
	/// Lose count.
	/// </param>
	private static void RefreshFightForce(bool mySide, SoldierId sId, HeroId hId, int loseCount)
	{
		// Always replaced by the chosen side's starting force; it only needs a value before the
		// branch.
		int iOriginFightForce = 1;
        List<Soldier> soldier;
        if (mySide)
        {
            iOriginFightForce = myOriginFightForce;
            soldier = mySoldierList;
        }
        else
        {
            iOriginFightForce = enemyOriginFightForce;
            soldier = enemySoldierList;
        }

        // With a soldier id, only the first matching soldier loses population. With hero id 0
        // passed as sId, the search goes through every soldier's hero storage. The inner break
        // stops at the first matching hero in each storage, but the outer loop keeps checking
        // later soldiers.
        foreach (Soldier soldier1 in soldier)
        {
            if (sId != 0)
            {
                if (soldier1.Id == sId)
                {
                    soldier1.PopulationCount -= loseCount;
                    break;
                }
            }
            else
            {
                // The storage follows the same ShowPKLog choice used for the fighting-force mode
                // and for the hero-level lookups.
                BaseSoldierStorage soldierStorage;
                if (UISystem.Instance.attackCityUI.ShowPKLog)
                {
                    soldierStorage = soldier1.AttackCityPreparedSoldierStorage;
                }
                else
                {
                	soldierStorage = soldier1.InvadeSoldierStorage;
                }
                
                foreach (Hero hero in soldierStorage.Heros)
                {
                    if (hero.Id == hId)
                    {
                        hero.HP -= loseCount;
                        break;
                    }
                }
            }
        }

        // The force is recomputed from the edited list in the same mode Reset used for the
        // starting value.
        int iAfterFightForce;
        if (UISystem.Instance.attackCityUI.ShowPKLog)
        {
            iAfterFightForce = GameSystem.CalculateArmyFightingForce(soldier, 2);
        }
        else
        {
            iAfterFightForce = GameSystem.CalculateArmyFightingForce(soldier, 1);
        }

        float fPercentage = 0f;
        // A starting force of 0 leaves the bar at 0 and avoids a division by zero. Otherwise, a
        // starting force of 1000 and a current force of 750 give 0.75; a negative result or one
        // above 1 is passed on unchanged.
        if(iOriginFightForce > 0)
        {
            fPercentage = (float)iAfterFightForce/(float)iOriginFightForce;
        }
        UISystem.Instance.battleUI.RefreshHpBar(mySide, fPercentage);
	}

	/// <summary>
	/// Finds the hero only inside the enemy soldier whose id matches. Returns 0 when the soldier or
	/// the hero is not found.
	/// </summary>
	private static int GetEnemyHeroLevel(SoldierId sId, HeroId hId)
	{
		int iHeroLevel = 0;
		foreach (Soldier soldier in enemySoldierList)
		{
			if (soldier.Id == sId)
			{
                BaseSoldierStorage soldierStorage;
                if (UISystem.Instance.attackCityUI.ShowPKLog)
                {
                    soldierStorage = soldier.AttackCityPreparedSoldierStorage;
                }
                else
                {
                	soldierStorage = soldier.InvadeSoldierStorage;
                }

				foreach (Hero hero in soldierStorage.Heros)
                {
                    if (hero.Id == hId)
                    {
                        iHeroLevel = hero.Level;
                        break;
                    }
                }
                break;
			}
		}

		return iHeroLevel;
    }

    private static int GetOurHeroLevel(SoldierId sId, HeroId hId)
    {
        // In log mode the level comes from the captured army list. Otherwise it comes from the
        // global hero table, whose indexer must contain hId.
        if (UISystem.Instance.attackCityUI.ShowPKLog)
        {
            return GetLogOurHeroLevel(sId, hId);
        }
        else
        {
	        return GameSystem.Heros[hId].Level;
        }
    }

    private static int GetLogOurHeroLevel(SoldierId sId, HeroId hId)
    {
        // Searches the player's captured list the same way GetEnemyHeroLevel searches the enemy
        // list, returning 0 when nothing matches.
        int iHeroLevel = 0;
        foreach (Soldier soldier in mySoldierList)
        {
            if (soldier.Id == sId)
            {
                BaseSoldierStorage soldierStorage;
                if (UISystem.Instance.attackCityUI.ShowPKLog)
                {
                    soldierStorage = soldier.AttackCityPreparedSoldierStorage;
                }
                else
                {
                	soldierStorage = soldier.InvadeSoldierStorage;
                }

				foreach (Hero hero in soldierStorage.Heros)
                {
                    if (hero.Id == hId)
                    {
						iHeroLevel = hero.Level;
                        break;
                    }
                }

                break;
            }
        }

        return iHeroLevel;
    }
	
	/// <summary>
	/// Fighting this instance.
	/// </summary>
	public static bool Fighting()
	{
		// roundIndex must be between 0 and the last index. It is -1 right after Reset and equals
		// roundTotalCount after SkipBattle, and both values fail here; the same holds for every
		// method that indexes the current round.
		return battleRounds[roundIndex].Fighting();
	}

	public static void ArmysStatusAfterBattle(out SoldierId AEMT, out SoldierId DEMT)
	{
		// Returns the raw attacker/defender routed ids without the iAmAttacker swap.
		AEMT = battleRounds[roundIndex].AEMT;
		DEMT = battleRounds[roundIndex].DEMT;
	}
	
	/// <summary>
	/// Battles the over.
	/// </summary>
	public static bool BattleOver()
	{
		// True once the cursor reaches the last round. With 3 rounds that is roundIndex 2; with 0
		// rounds it is already true at -1.
		return roundIndex >= roundTotalCount - 1;
	}
	
	/// <summary>
	/// Current round start fight.
	/// </summary>
	public static void CurrentRoundStartFight()
	{
		battleRounds[roundIndex].RoundStart();
	}
	
	/// <summary>
	/// Currents the round.
	/// </summary>
	/// <returns>
	/// The round.
	/// </returns>
	public static BattleRound CurrentRound()
	{
		return battleRounds[roundIndex];
	}
	
	/// <summary>
	/// Ke the specified armyType1 and armyType2.
	/// </summary>
	/// <param name='armyType1'>
	/// Army type1.
	/// </param>
	/// <param name='armyType2'>
	/// Army type2.
	/// </param>
	public static int Ke(ArmyType armyType1, ArmyType armyType2)
	{
		// Returns 1 when the first type counters the second, -1 when the second counters the
		// first, and 0 otherwise, including same or unlisted types. The four cases form one cycle:
		// QiangBing beats QiBing, QiBing beats DunBing, DunBing beats GongBing, and GongBing beats
		// QiangBing.
		switch(armyType1)
		{
		case ArmyType.QiangBing:
			if(armyType2 == ArmyType.QiBing)
			{
				return 1;
			}
			else if(armyType2 == ArmyType.GongBing)
			{
				return -1;
			}
			break;
		case ArmyType.GongBing:
			if(armyType2 == ArmyType.QiangBing)
			{
				return 1;
			}
			else if(armyType2 == ArmyType.DunBing)
			{
				return -1;
			}
			break;
		case ArmyType.DunBing:
			if(armyType2 == ArmyType.GongBing)
			{
				return 1;
			}
			else if(armyType2 == ArmyType.QiBing)
			{
				return -1;
			}
			break;
		case ArmyType.QiBing:
			if(armyType2 == ArmyType.DunBing)
			{
				return 1;
			}
			else if(armyType2 == ArmyType.QiangBing)
			{
				return -1;
			}
			break;
		}
		return 0;
	}

	/// <summary>
	/// Builds a number from localized digit keys. Values from 0 to 10 map straight to their own
	/// key, 11 to 19 and 20 combine two keys, and anything above 20 returns an empty string.
	/// </summary>
	public static string NumToChineseNum(int num)
	{
		string strRetValue = string.Empty;
		if (num < 11)
		{
			strRetValue = LocalizationTool.GetText(string.Format("{0}", num));
		}
		else if (num < 20)
		{
			// For 14, the text for key "10" is followed by the text for key "4".
			strRetValue = string.Format("{0}{1}", LocalizationTool.GetText(string.Format("{0}", 10)), LocalizationTool.GetText(string.Format("{0}", num % 10)));
		}
		else if (num == 20)
		{
			// For 20, the text for key "2" is followed by the text for key "10".
			strRetValue = string.Format("{0}{1}", LocalizationTool.GetText(string.Format("{0}", num / 10)), LocalizationTool.GetText(string.Format("{0}", 10)));
		}
		return strRetValue;
	}
	
	/// <summary>
	/// Shows the round title.
	/// </summary>
	public static void ShowRoundTitle()
	{
		// Round numbers shown to the player start at 1, while roundIndex starts at 0.
		int roundIndexPlusOne = roundIndex + 1;

		string roundIndexPlusOneStr = NumToChineseNum(roundIndexPlusOne);
		// Every round title after the first starts on a new line, which separates it from the
		// previous round's log.
		strBuilder.Append(string.Format("{0}{1}{2}:", roundIndex <= 0 ? string.Empty : "\n", LocalizationTool.GetText("round"), roundIndexPlusOneStr));

		SoldierId aId = CurrentRound().ASID;
		SoldierId dId = CurrentRound().DSID;
		SoldierId ourId = iAmAttacker ? aId : dId;
		SoldierId enemyId = iAmAttacker ? dId : aId;
		string str_dual = string.Format(LocalizationTool.GetText("vs"), GetBattleMySoldier(ourId).NameText, GetBattleEnemySoldier(enemyId).NameText);
		strBuilder.Append(str_dual);

		// The counter check compares the player's army type with the enemy's, so "ke" means the
		// player has the advantage and "bei_ke" means the enemy has it.
		int aType = DataManager.GetSoldierData((int)ourId).ArmyType;
		int dType = DataManager.GetSoldierData((int)enemyId).ArmyType;
		int keType = Ke((ArmyType)aType, (ArmyType)dType);
		if (keType != 0)
		{
			string str_ke = string.Empty;
			if (keType == 1)
			{
                str_ke = string.Format("({0})", string.Format(str_my_color, LocalizationTool.GetText("ke")));
			}
			else
			{
                str_ke = string.Format("({0})", string.Format(str_enemy_color, LocalizationTool.GetText("bei_ke")));
			}
			strBuilder.Append(str_ke);
		}

		strBuilder.AppendLine();

		UISystem.Instance.battleUI.RefreshBattleMessage();
	}

	/// <summary>
	/// Nexts the round.
	/// </summary>
	/// <returns>
	/// The round.
	/// </returns>
	public static int NextRound()
	{
		// The skip button appears at once for players at or above the VIP threshold, or in log
		// mode. Otherwise it appears on the call that moves from round index 2 to 3, which is the
		// fourth round.
		if (Player.Vip >= Constant.VIP_JUMP_WAR || UISystem.Instance.attackCityUI.ShowPKLog)
		{
			UISystem.Instance.battleUI.ShowSkipButton();
		}
		else if (roundIndex == 2)
		{
			UISystem.Instance.battleUI.ShowSkipButton();
		}


		// The cursor must move before the title is written, because ShowRoundTitle reads
		// CurrentRound.
		roundIndex++;

        ShowRoundTitle();
		
		return roundIndex;
	}

	/// <summary>
	/// Gets the current battle army identifier.
	/// </summary>
	/// <param name='ourSId'>
	/// Our S identifier.
	/// </param>
	/// <param name='enemySId'>
	/// Enemy S identifier.
	/// </param>
	public static void GetCurrentBattleArmyId(out SoldierId ourSId, out SoldierId enemySId)
	{
		// A round id of 0 is replaced by SoldierId.MinBing before the perspective swap, so both
		// outputs are always nonzero.
		SoldierId aSId = SoldierId.MinBing;
		if (CurrentRound().ASID != 0)
		{
			aSId = CurrentRound().ASID;
		}

		SoldierId dSId = SoldierId.MinBing;
		if (CurrentRound().DSID != 0)
		{
			dSId = CurrentRound().DSID;
		}

		ourSId = iAmAttacker ? aSId : dSId;
		enemySId = iAmAttacker ? dSId : aSId;
	}
	
	/// <summary>
	/// Skips the battle.
	/// </summary>
	/// <returns>
	/// The battle.
	/// </returns>
	public static int SkipBattle()
	{
		// Needs a valid current round, so at least one NextRound call must come first.
		CurrentRound().FinishCurrentRoundQuickly();
		
		// Each remaining round gets its title and its full message text at once. The loop ends
		// with roundIndex equal to roundTotalCount, which is the return value.
		roundIndex++;
		while (true)
		{
			if (roundIndex >= roundTotalCount)
			{
				break;
			}
			
			ShowRoundTitle();

			CurrentRound().RoundMsgShowQuickly();

			roundIndex++;
		}
		
		return roundIndex;
	}

    public static bool PreSkillMsgShow()
    {
        // A null array writes nothing and returns false. An empty array writes no header but still
        // adds a blank line, refreshes the log and shows the time-point-0 events.
        if (preFightSkillDatas != null)
        {
            if (preFightSkillDatas.Length > 0)
            {
                strBuilder.Append(str_skill_before_battle + "\n");
            }
            // The VFX for each pre-battle skill is triggered from here through SkillMsg.
            SkillMsgShow(preFightSkillDatas);

            strBuilder.AppendLine();
            UISystem.Instance.battleUI.RefreshBattleMessage();

            BattleManager.ShowEvent(
                BattleManager.iAmAttacker,
                BattleManager.preAttackBattleEvents,
                0);
            BattleManager.ShowEvent(
                !BattleManager.iAmAttacker,
                BattleManager.preDefenceBattleEvents,
                0);

            // Tells the caller whether any pre-battle skill entry was present.
            return preFightSkillDatas.Length > 0;
        }

        return false;
    }
}

/*
 * Runs the pre-battle page for two modes: invading a city found by a server search, and attacking
 * robbers listed by the server. Server replies arrive through callbacks that rebuild enemy soldier
 * and hero data, fill the labels and place pooled list items. The attack buttons then hand control
 * to the battle UI, and CallFight later sends the chosen soldiers to the server. BattleType
 * decides which page half is shown and which lists the Current... properties return. The static
 * currentRobberItem holds the robber page in view, and Init must run before any list items are
 * built because it loads their prefabs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using SimpleJson;
using UnityEngine;

using GOLib;
using GOLib.ExtendType;
using SLGSanGuo.DataClass;

/// <summary>
/// Relies on BaseUI for pageGameObject, IsVisible and SetPageVisible, which every button path uses
/// to show or hide this page.
/// </summary>
public class PreBattleUI : BaseUI {
	#region event
	/// <summary>
	/// Raised after a robber list reload and after a successful sweep; it is null-checked before
	/// each call, so having no subscriber is allowed.
	/// </summary>
	public Action Event_RobberCountChanged;
	#endregion
	#region NGUI UI
    public GameObject invadePage;
    public GameObject robberPage;
    public GameObject rewardRegion;
    public GameObject armyRegion;
    public UIScrollView enemyInfoScrollView;
	public SpringPanel enemyInfoSpring;
	public GameObject invadeBG;
	public GameObject buttonSearch;
    public GameObject buttonAttack;
	public GameObject buttonSweep;
	public UILabel consumeApLabel;
	public UILabel consumeSweepCardLabel;
    public HeadIconForScaleItem headIconItem;
    public UILabel enemyNameLabel;
    public UILabel familyLabel;
    public UILabel fightingForceLabel;
    public UILabel towerValueLabel;
    public UILabel wallValueLabel;
	public UISprite rewardVassalClassSprite;
    public UILabel rewardVassalNameLabel;
	/// <summary>
	/// Reward slots filled in order from the invade reply's resource array; slots past the last
	/// reply entry are hidden.
	/// </summary>
	public List<RequiredResourceItem> rewardResources;
    public UISprite taxResourceSprite;
    public UISlider taxSlider;
    public UILabel taxSliderValueLabel;
	public UITable enemyArmyTable;
	public GameObject showArmyInfoButton;
	public GameObject showRewardInfoButton;
	/// <summary>
	/// Parking parent for pooled items that are not in use, so they can be reused without being
	/// destroyed.
	/// </summary>
	public Transform recycle;
	public UIGrid robberDetailList;
	public UIScrollView robberDetailScrollView;
	/// <summary>
	/// Its left and right arrows are updated after a list reset and after each swipe between robber
	/// pages.
	/// </summary>
	public ArrowIndicatorItem arrowIndicatorItem;
	public ParticleSystem particle;
	/// <summary>
	/// These tweens and the magnifier tween are played forward when a search starts and reversed
	/// when its results are shown.
	/// </summary>
	public TweenScale searchedTween;
	public TweenScale searchingTween;
	public Animation searchButtonAnimation;
	public TweenAlpha invadePanelTween;
	public TweenAlpha invadeListPanelTween;
	public TweenAlpha magnifierTween;
	public Transform invadeHelpTransform;
	public Transform robberHelpTransform;
	#endregion

    /// <summary>
    /// Holds the server peer uid for invade. A robber battle sets it to -1 on attack and to 0 in
    /// CallFight. SearchEnd compares it with NPCUidThreshold to choose how the head icon is found.
    /// </summary>
    private int peerUid;
    public int PeerUid {
        get { return peerUid; }
        set { peerUid = value; }
    }

    private string peerName;
    public string PeerName {
        get { return peerName; }
        set { peerName = value; }
    }

    private int peerHeadIconId;
    public int PeerHeadIconId {
        get { return peerHeadIconId; }
        set { peerHeadIconId = value; }
    }

    #region my army data
    private Dictionary<HeroId, Hero> myBattleHero = new Dictionary<HeroId, Hero>(20);
    public Dictionary<HeroId, Hero> MyBattleHero {
        get { return myBattleHero; }
    }
    private Dictionary<HeroId, Hero> enemyBattleHero = new Dictionary<HeroId, Hero>(20);
    public Dictionary<HeroId, Hero> EnemyBattleHero {
        get { return enemyBattleHero; }
    }

    /// <summary>
    /// The list instance is never replaced here, so callers holding it through CurrentMyArmys keep
    /// seeing later contents.
    /// </summary>
    private List<Soldier> mySoldiers = new List<Soldier>(5);
    public List<Soldier> CurrentMyArmys{
		get{ return mySoldiers;}
	}
     

    private List<Soldier> originMySoldiers = new List<Soldier>(5);
    public List<Soldier> CurrentOriginMyArmys {
        get { return originMySoldiers; }
    }

    /// <summary>
    /// Exposed through MySoldierPos and never replaced, like mySoldiers.
    /// </summary>
    private List<int> mySoldierPos = new List<int>(5);

    /// <summary>
    /// Five battle types share the invade lists, AttackRobber reads the selected robber's soldiers,
    /// and any other type gives null. In AttackRobber mode currentRobberItem must be set, because
    /// this getter dereferences it without a check.
    /// </summary>
    public List<Soldier> CurrentEnemyArmys{
		get {
			if (BattleType == BattleType.Invade || BattleType == BattleType.PK || BattleType == BattleType.Tutorial
				|| BattleType == BattleType.PreAttackCity || BattleType == BattleType.FamilyFightTeam) {
				return EnemySoldiers;
			} else if (BattleType == BattleType.AttackRobber) {
				return currentRobberItem.Robber.soldiers;
			}
			return null;
		}
	}

	/// <summary>
	/// Same mode split as CurrentEnemyArmys, but in robber mode it returns null when no robber is
	/// selected.
	/// </summary>
	public List<Soldier> CurrentOriginEnemyArmys {
		get {
			if (BattleType == BattleType.Invade || BattleType == BattleType.PK || BattleType == BattleType.Tutorial
				|| BattleType == BattleType.PreAttackCity || BattleType == BattleType.FamilyFightTeam) {
                return OriginEnemySoldiers;
            } else if (BattleType == BattleType.AttackRobber) {
                if (currentRobberItem == null) {
                    return null;
                }
				return currentRobberItem.Robber.originSoldiers;
			}
			return null;
		}
	}

	/// <summary>
	/// Positions line up by index with the soldier lists, because each position is added in the
	/// same step as its soldier.
	/// </summary>
	public List<int> EnemySoldierPos {
		get {
			if (BattleType == BattleType.Invade || BattleType == BattleType.PK || BattleType == BattleType.Tutorial
				|| BattleType == BattleType.PreAttackCity || BattleType == BattleType.FamilyFightTeam) {
                return enemySoldierPos;
            } else if (BattleType == BattleType.AttackRobber) {
                return currentRobberItem.Robber.armyPos;
            }
			return null;
		}
	}

    public List<int> MySoldierPos {
        get { return mySoldierPos; }
    }

    public GameObject RobberArmyItemPrefab {
        get { return robberArmyItemPrefab; }
    }
    #endregion

    #region enemy army data
    private List<Soldier> enemySoldiers = new List<Soldier>(5);
    public List<Soldier> EnemySoldiers {
        get { return enemySoldiers; }
    }

    private List<Soldier> originEnemySoldiers = new List<Soldier>(5);
    public List<Soldier> OriginEnemySoldiers {
        get { return originEnemySoldiers; }
    }

    private List<int> enemySoldierPos = new List<int>(5);
    #endregion

    /// <summary>
    /// Set this before showing the page, since SetPageVisible(true) calls SwitchBattleUI, which
    /// reads it to pick the layout.
    /// </summary>
    public BattleType BattleType {
        get { return battleType; }
        set { battleType = value; }
    }

    public PKType PkType {
        get { return pkType; }
        set { pkType = value; }
    }
    private string preAttackCityTarget;
    public string PreAttackCityTarget {
        get { return preAttackCityTarget; }
        set { preAttackCityTarget = value; }
    }

    #region prefab
    private GameObject enemyArmyItemPrefab;
    private GameObject enemyArmySubItemPrefab;
    private GameObject robberSummaryPrefab;
    private GameObject robberArmyItemPrefab;
    private GameObject robberDetailItemPrefab;
    #endregion

    #region army item
    /// <summary>
    /// Active item lists and recycle queues form a pool. Items move from a list to a queue and are
    /// reparented under recycle instead of being destroyed.
    /// </summary>
    private List<ArmySimpleInfoItem> soldierDetailItemList = new List<ArmySimpleInfoItem>(5);
    private List<ArmySimpleInfoItem> heroDetailItemList = new List<ArmySimpleInfoItem>(5);
    private Queue<ArmySimpleInfoItem> recycledSoldierItemQueue = new Queue<ArmySimpleInfoItem>(5);
    private Queue<ArmySimpleInfoItem> recycledHeroItemQueue = new Queue<ArmySimpleInfoItem>(10);
    /// <summary>
    /// Prior1 collects hero items and Prior2 collects soldier items. The coroutine chain lays out
    /// the heroes first, then the soldiers, then the whole table.
    /// </summary>
    private List<ArmySimpleInfoItem> needRepositionItemPrior1 = new List<ArmySimpleInfoItem>(5);
    private List<ArmySimpleInfoItem> needRepositionItemPrior2 = new List<ArmySimpleInfoItem>(5);
    #endregion

    #region search enemy
    private BattleType battleType;
    private PKType pkType;
    /// <summary>
    /// Set false while a search runs, and set true again when SearchEnd finishes waiting or
    /// CheckDelayTime passes MaxWaitingDuration. While false, search and invade-attack clicks do
    /// nothing.
    /// </summary>
    private bool isInvadeButtonValid = true;
	#endregion

	#region Robber
	/// <summary>
	/// Static selection of the robber page in view. ResetRobberPosition sets it to the first item,
	/// and a swipe sets it to the page it lands on.
	/// </summary>
	public static RobberDetailItem currentRobberItem;
	/// <summary>
	/// Frame counter. It is reset to 0 after robber data changes, and Update then counts visible
	/// frames. At RefreshRobberArmyListDelay (2) it refreshes the selected robber's army list once,
	/// then stays at 2.
	/// </summary>
	private int refreshRobberArmyListCount;
	private Queue<RobberDetailItem> recycledRobberItemQueue = new Queue<RobberDetailItem>(6);
	private List<RobberDetailItem> robberItemList = new List<RobberDetailItem>(6);
    /// <summary>
    /// True at start and after a city level change. The search button refetches while it is true,
    /// and it is cleared only when a fetch finds a robber alive.
    /// </summary>
    private bool robberDataDirty = true;
    public bool RobberDataDirty {
        get { return robberDataDirty; }
        set { robberDataDirty = value; }
    }

    /// <summary>
    /// Keeps the reply to Init's fetch silent: that reply neither opens the page nor shows the
    /// no-robber dialog.
    /// </summary>
    private bool isFirstTimePullRobberData = true;
	#endregion 

    /// <summary>
    /// Per-frame hook run by Update; it holds CheckDelayTime while a search is pending.
    /// </summary>
    private Action UpdateFunc;


    /// <summary>
    /// Seconds since the current search started, added up by CheckDelayTime.
    /// </summary>
    private float delayTime;
    #region UI Inspector Property
    public UIPanel buttonPanel;
    public UIPanel particleEffectPanel;
    #endregion

    void Awake() {
		// Registers itself so other UI code reaches it through UISystem, and starts hidden.
		UISystem.Instance.preBattleUI = this;
		pageGameObject.SetActive(false);
    }

    void Start() {
        // Page snapping for the robber list works through these drag start and finish handlers.
        robberDetailScrollView.onDragStarted += HandleOnDragStarted;
        robberDetailScrollView.onDragFinished += HandleOnDragFinished;
    }

    void Update() {
        if (UpdateFunc != null) {
            UpdateFunc();
        }

        // Counts only visible frames, so a reset made while hidden delays the army list refresh
        // until the page is shown.
        if (IsVisible && refreshRobberArmyListCount < RefreshRobberArmyListDelay) {
            refreshRobberArmyListCount++;
            if (refreshRobberArmyListCount >= RefreshRobberArmyListDelay && currentRobberItem != null) {
                currentRobberItem.RefreshArmyList();
			}
        }
    }

    /// <summary>
    /// Each prefab is loaded only if still null. Event handlers are added on every call. The first
    /// robber fetch starts with isFirstTimePullRobberData set, so its reply stays silent.
    /// </summary>
    public void Init() {
        if (enemyArmyItemPrefab == null) {
            enemyArmyItemPrefab = Resources.Load("Prefab/EnemyArmyItem") as GameObject;
        }
        if (enemyArmySubItemPrefab == null) {
            enemyArmySubItemPrefab = Resources.Load("Prefab/EnemyArmySubItem") as GameObject;
        }
        if (robberSummaryPrefab == null) {
            robberSummaryPrefab = Resources.Load("Prefab/RobberSummaryItem") as GameObject;
        }
        if (robberArmyItemPrefab == null) {
            robberArmyItemPrefab = Resources.Load("Prefab/RobberArmyItem") as GameObject;
        }
        if (robberDetailItemPrefab == null) {
            robberDetailItemPrefab = Resources.Load("Prefab/RobberDetailItem") as GameObject;
        }
        
        City.Instance.Event_LevelChanged += CityLevelChanged;
		Player.Instance.Event_APChanged += PlayerAPChanged;

        isFirstTimePullRobberData = true;
        NetworkManager.GetRobberInfo(GetRobberInfoFinish);
		GameSystem.Resources[ResourceId.SweepCard].Event_CountChanged += RefreshSweepCardCostLabel;
	}

    /// <summary>
    /// On show, the layout is switched for the current BattleType and the pre-battle music starts.
    /// Hiding only runs the base logic.
    /// </summary>
    public override void SetPageVisible(bool visible, int popStackCount = 0, int changeVisibleCount = 0) {
		base.SetPageVisible(visible, popStackCount, changeVisibleCount);
		if (visible) {
			SwitchBattleUI();
			SoundSystem.Instance.PlayBgmPrebattle();
		}
	}

	#region button
	/// <summary>
	/// Buttons the retreat on click.
	/// </summary>
	public void ButtonRetreatOnClick(){
		SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
		ButtonCloseOnClick();
	}
	
	/// <summary>
	/// Buttons the sweep on click.
	/// </summary>
	public void ButtonSweepOnClick(){
		SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
		if (currentRobberItem != null) {
			if (!currentRobberItem.Robber.isBoss) {
				if (GameSystem.Resources[ResourceId.SweepCard].ResourceCount >= 1) {
					if (Player.AP >= Constant.AP_COST_OF_ROBBER) {
						NetworkManager.RobberSweep(currentRobberItem.Robber.id, RobberSweepFinish);
					} else {
						UISystem.ShowDiamondCostDialog(LocalizationTool.GetText("confirm_buy_ap") + "\n" + string.Format(LocalizationTool.GetText("remaining_ap_times_"), DataManager.GetVipData(Player.Vip).ApBuyPlus - Player.APBuyTimes),
                                                       null, Player.BuyAPYuanBaoCost(), ConfirmStyle.Yes, ConfirmBuyAPResult, null, string.Empty, string.Empty);
					}
				} else {
					UISystem.ShowDialog(TextManager.GetText("no_enough_sweep_card"), string.Empty, ConfirmStyle.Yes, XiaoChanStyle.normal, null);
				}
			} else {
				UISystem.ShowDialog(TextManager.GetText("can_not_sweep_robber_boss"), string.Empty, ConfirmStyle.Yes, XiaoChanStyle.normal, null);
			}
		}
	}

	/// <summary>
	/// On an OK code it applies rewards and sets AP, win count and sweep cards from the reply. It
	/// then marks the robber defeated, drops its page and resets the refresh counter, so the army
	/// list is redrawn two visible frames later.
	/// </summary>
	public void RobberSweepFinish(JsonObject data) {
		int code = Convert.ToInt32(data["code"]);
		Debug.Log(string.Format("RobberSweepFinish --------------- with code:{0} data:{1}", code, data));
		if (code == NetworkManager.CODE_OK) {

			object oValue;
			var rewards = new List<Pair<int, Pair<int, int>>>();
			// Entries under "ress" are added to resources and listed, but the reward dialog opens
			// only when a "reward" key exists; it then lists both kinds together.
			if (data.TryGetValue("ress", out oValue)) {
				var resourceArray = data["ress"] as JsonArray;
				foreach (JsonObject resourceData in resourceArray) {
					GameSystem.ChangeResourceCount((ResourceId)Convert.ToInt32(resourceData["rid"]), Convert.ToInt32(resourceData["num"]));
					rewards.Add(new Pair<int, Pair<int, int>>(1, new Pair<int, int>(Convert.ToInt32(resourceData["rid"]), Convert.ToInt32(resourceData["num"]))));
				}
			}
			if (data.TryGetValue("reward", out oValue)) {
				var castleArray = data["reward"] as JsonArray;
				foreach (JsonObject castleData in castleArray) {
					var id = (ResourceId)Convert.ToInt32(castleData["id"]);
					var count = Convert.ToInt32(castleData["num"]);
					GameSystem.ChangeResourceCount(id, count);
					rewards.Add(new Pair<int, Pair<int, int>>(1, new Pair<int, int>((int)id, count)));
				}
				UISystem.ShowRewardDialog(LocalizationTool.GetText("receive"), LocalizationTool.GetText("confirm"),
				                         ItemHelper.ConvertPairDataToRewardData(rewards), false, string.Empty, SweepConfirmFinish, null);
			}
            // AP from the reply is applied only when no PK log is being shown in the mail,
            // attack-city or family UI.
            if (!UISystem.Instance.mailUI.showPkLog && !UISystem.Instance.attackCityUI.ShowPKLog && !UISystem.Instance.familyUI.ShowPkLog) { 
                if (data.TryGetValue("newAPValue", out oValue)) {
				    Player.APFloat = Convert.ToSingle(data["newAPValue"]);
			    }
            }
			if (data.TryGetValue("nRobberWin", out oValue)) {
				Player.RobberWinTimes = Convert.ToInt32(data["nRobberWin"]);
			}
			// Sets the sweep card count outright from the server instead of subtracting one;
			// "leftSweepNum" must be present or the indexer call fails.
			GameSystem.SetResourceCount(ResourceId.SweepCard, Convert.ToInt32(data["leftSweepNum"]));

			// The defeated flag makes RefreshRobberListInfo skip this robber on later rebuilds.
			currentRobberItem.Robber.defeated = true;

            if (Event_RobberCountChanged != null) {
                Event_RobberCountChanged();
            }
			if (GameSystem.HasRobberAlive()) {
				UISystem.Instance.mainUI.CheckHomeButtonShake();
			}
			UISystem.Instance.armyGroupUI.CheckButtonShakeNotify();

			RemoveDefeatedRobber();
			refreshRobberArmyListCount = 0;
		}
	}

	/// <summary>
	/// Runs when the sweep reward dialog is confirmed. If the city UI wants to show a robber boss,
	/// pages are popped back to the main UI and the city page is opened.
	/// </summary>
	public void SweepConfirmFinish() {
		if (UISystem.Instance.cityUI.NeedShowRobberBoss) {
			if (UISystem.PopPageStopAt(UISystem.Instance.mainUI)) {
				UISystem.Instance.cityUI.SetPageVisible(true);
			}
		}
	}
	/// <summary>
	/// Buttons the search on click.
	/// </summary>
    public void ButtonSearchOnClick() {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);

		switch (BattleType) {
		case BattleType.AttackCity:
			break;
		case BattleType.Invade:
			if (!OnceHelpTipRecorder.LoadShowState(OnceHelpTipKey.invade)) {
				OnceHelpTipRecorder.SaveShowState(OnceHelpTipKey.invade, true);
				UISystem.ShowHelpTipOnceDialog(LocalizationTool.GetText("once_help_tip_invade"), LocalizationTool.GetText("once_help_title_invade"), invadeHelpTransform);
			}
            if (isInvadeButtonValid) {
                SearchAnimationStart();
                NetworkManager.InvadeFind(InvadeFindFinish);
            }
			break;
		case BattleType.AttackRobber:
			if (robberDataDirty) {
				NetworkManager.GetRobberInfo(GetRobberInfoFinish);
			} else {
				if (GameSystem.HasRobberAlive()) {
					if (!IsVisible) {
						SetPageVisible(true);
					}
				} else {
					UISystem.ShowDialog(LocalizationTool.GetText("has_no_robber"), null, ConfirmStyle.Yes, XiaoChanStyle.naughty, delegate(bool result) {
						if (UISystem.PopPageStopAt(UISystem.Instance.mainUI)) {
							UISystem.Instance.cityUI.SetPageVisible(true);
						}
					}, null, LocalizationTool.GetText("jump_to"));
				}
			}
			break;
		default:
			break;
		}
    }

	/// <summary>
	/// Buttons the attack on click.
	/// </summary>
	public void ButtonAttackOnClick(){
		SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
		SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_battle1_1);

		switch (BattleType) {
		case BattleType.AttackCity:
			break;
		case BattleType.Invade:
			if (isInvadeButtonValid) {
				if (Player.AP >= Constant.AP_COST_OF_INVADE) {
					if (IsVisible)
						SetPageVisible(false);
					UISystem.Instance.battleUI.BattleFieldPrepare(PeerUid, Player.HeadIconId, PeerHeadIconId, Player.PlayerName, PeerName);
				} else {
					UISystem.ShowDiamondCostDialog(LocalizationTool.GetText("confirm_buy_ap") + "\n" + string.Format(LocalizationTool.GetText("remaining_ap_times_"), DataManager.GetVipData(Player.Vip).ApBuyPlus - Player.APBuyTimes),
					                                 null,
					                                 Player.BuyAPYuanBaoCost(),
					                                 ConfirmStyle.Yes, ConfirmBuyAPResult, null, string.Empty, string.Empty);
				}
			}
			break;
		case BattleType.AttackRobber:
			if (currentRobberItem != null) {
				if (Player.AP >= Constant.AP_COST_OF_ROBBER) {
					if (IsVisible) {
						SetPageVisible(false);
					}

					PeerUid = -1;
					PeerHeadIconId = Convert.ToInt32(string.Format("2{0}", currentRobberItem.Robber.leaderHeroId));
					UISystem.Instance.battleUI.BattleFieldPrepare(PeerUid, Player.HeadIconId, PeerHeadIconId, Player.PlayerName, currentRobberItem.Robber.name);
					if (TutorialManager.CurrentIndex == TutorialManager.Index_AttackRobber) {
						TutorialManager.NextStep();
					}
				} else {
					UISystem.ShowDiamondCostDialog(LocalizationTool.GetText("confirm_buy_ap"), null,
					                                 Player.BuyAPYuanBaoCost(), ConfirmStyle.Yes, ConfirmBuyAPResult, null, string.Empty, string.Empty);
				}
			}
			break;
		default:
			break;
		}
	}

	/// <summary>
	/// Called with the chosen soldiers, or with null to fall back to GameSystem.normalPkSoldiers.
	/// Every fight reply goes to FightCallback. AttackCity and unlisted types send nothing.
	/// </summary>
	public void CallFight(Dictionary<SoldierId, int> battleSoldiers) {
		switch (BattleType) {
		case BattleType.Tutorial:
			NetworkManager.TutorialFight(FightCallback);
			break;
		case BattleType.AttackCity:
			break;
		case BattleType.Invade:
		case BattleType.PreAttackCity:
            BattleManager.iAmAttacker = true;
            if (battleSoldiers != null) {
                NetworkManager.InvadeFight(battleSoldiers, FightCallback);
            } else {
                NetworkManager.InvadeFight(GameSystem.normalPkSoldiers, FightCallback);
            }
			break;
		case BattleType.AttackRobber:
			if (currentRobberItem != null) {
				BattleManager.iAmAttacker = true;
				// Overrides the -1 set by the attack button, so the robber fight carries peer uid
				// 0.
				PeerUid = 0;
				PeerHeadIconId = Convert.ToInt32(string.Format("2{0}", currentRobberItem.Robber.leaderHeroId));
				if (battleSoldiers != null) {
					NetworkManager.RobberFight(currentRobberItem.Robber.id, battleSoldiers, FightCallback);
				} else {
					NetworkManager.RobberFight(currentRobberItem.Robber.id, GameSystem.normalPkSoldiers, FightCallback);
				}
			}
			break;
		default:
			break;
		}
	}

	/// <summary>
	/// Diamonds are checked before the remaining buy count, so a player short on both sees only the
	/// diamond dialog. For example, cost 50 with 40 diamonds shows it even if buys remain.
	/// Player.BuyAP runs only when both checks pass.
	/// </summary>
	public void ConfirmBuyAPResult(bool confirm) {
		if (confirm) {
			if (Player.BuyAPYuanBaoCost() > GameSystem.Resources[ResourceId.Diamond].ResourceCount) {
                UISystem.ShowDialog(LocalizationTool.GetText("diamond_not_enough"), null, ConfirmStyle.Yes, XiaoChanStyle.naughty,
                                         RechargeUI.JumpToRechargeUI, null, LocalizationTool.GetText("jump_to"));
			} else if (Player.APBuyTimes >= DataManager.GetVipData(Player.Vip).ApBuyPlus) {
                UISystem.ShowDialog(LocalizationTool.GetText("no_ap_buy_count"), null, ConfirmStyle.Yes, XiaoChanStyle.naughty, 
                                         RechargeUI.JumpToRechargeUI, null, LocalizationTool.GetText("jump_to"));
			} else {
				Player.BuyAP();
			}
		}
	}

	/// <summary>
	/// Close me
	/// </summary>
	public void ButtonCloseOnClick() {
		switch (BattleType) {
		case BattleType.AttackCity:
			break;
		case BattleType.Invade:
			SetPageVisible(false);
			break;
		case BattleType.AttackRobber:
			SetPageVisible(false);
			break;
		default:
			break;
		}
	}

	public void ButtonEnemyCityInfoOnClick() {
		SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
		MoveToRewardRegion();
	}

	public void ButtonEnemyArmyInfoOnClick() {
		SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
		MoveToArmyRegion();
	}

	public void RobberHelpOnClick() {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        UISystem.ShowHelpTipDialog(LocalizationTool.GetText("help_tip_robber"), LocalizationTool.GetText("help_title_robber"));
    }
    
    public void InvadeHelpOnClick() {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        UISystem.ShowHelpTipDialog(LocalizationTool.GetText("help_tip_invade"), LocalizationTool.GetText("help_title_invade"));
	}
	#endregion

	#region private, ScrollView functions
	/// <summary>
	/// Shows the opposite toggle button and springs the enemy info view to the reward position with
	/// strength 13. MoveToArmyRegion does the same toward the army position.
	/// </summary>
	private void MoveToRewardRegion() {
		showArmyInfoButton.SetActive(true);
		showRewardInfoButton.SetActive(false);
		SpringPanel.Begin(enemyInfoScrollView.gameObject, new Vector3(0f, -5, 0), 13f);
	}

	private void MoveToArmyRegion() {
		showArmyInfoButton.SetActive(false);
		showRewardInfoButton.SetActive(true);
		SpringPanel.Begin(enemyInfoScrollView.gameObject, new Vector3(0f, 315f, 0), 13f);
	}

    #region fight callback
    /// <summary>
    /// Forwards the reply with the current battleType, so the battle UI knows which kind of fight
    /// answered.
    /// </summary>
    public void FightCallback(JsonObject data) {
		UISystem.Instance.battleUI.FightCallback(data, battleType);
	}
    #endregion

    #endregion

    #region InvadeData
    /// <summary>
    /// On a non-OK code nothing unlocks the search button here; it stays locked until
    /// CheckDelayTime passes MaxWaitingDuration.
    /// </summary>
    public void InvadeFindFinish(JsonObject invadeData) {
		int code = Convert.ToInt32(invadeData["code"]);
        Debug.Log(string.Format("InvadeFindFinish --------------- with code:{0} data:{1}", code, invadeData));
		if (NetworkManager.CODE_OK == code) {
			if (!IsVisible) {
				SetPageVisible(true);
				particle.Play();
			}
            StartCoroutine(SearchEnd(invadeData));
		}
    }

    /// <summary>
    /// Picks an entry with RandomTool.Int(0, Count), reads its "heroid" and returns the ID from
    /// that hero's config data; the array must not be empty.
    /// </summary>
    public static int NPCRandomHeadIconId(JsonArray heroDatas) {
        int index = GOLib.Tool.RandomTool.Int(0, ((List<object>)heroDatas).Count);
        var heroId = Convert.ToInt32(((JsonObject)((List<object>)heroDatas)[index])["heroid"]);
        HeroData heroData = DataManager.GetHeroData(heroId);
        return heroData.ID;
    }

    /// <summary>
    /// First returns every current hero and soldier item to the pools and clears all enemy lists.
    /// It then rebuilds soldiers from the army entries and attaches heroes, and queues items for
    /// the staged reposition.
    /// </summary>
    public void AddEnemyHeroAndArmys(JsonArray heroDatas, JsonArray armyDatas) {
        enemySoldiers.Clear();
        originEnemySoldiers.Clear();
        enemySoldierPos.Clear();
		foreach (var item in heroDetailItemList) {
			recycledHeroItemQueue.Enqueue(item);
			item.transform.parent = recycle;
		}
		
		foreach (var item in soldierDetailItemList) {
			recycledSoldierItemQueue.Enqueue(item);
            // The sub table is laid out once more before the item is parked, so a reused item
            // starts from a laid-out state.
            item.subItemTable.Reposition();
			item.transform.parent = recycle;
		}

		soldierDetailItemList.Clear();
		heroDetailItemList.Clear();
		int enemyPopulation = 0;
        bool hasOrigin = false;
        foreach (JsonObject soldierJo in armyDatas) {
            // Entries with pos 0 or below are skipped, so they get no soldier, position or origin
            // copy.
            if (Convert.ToInt32(soldierJo["pos"]) > 0) {
				Soldier soldier = null;
                soldier = GameSystem.ConstructSoldier(soldierJo, false);
				enemySoldiers.Add(soldier);
				enemyPopulation += soldier.PopulationCount;
				enemySoldierPos.Add(Convert.ToInt32(soldierJo["pos"]));

                object oValue;
                // An entry with a "begin" key also yields an origin soldier built from the same
                // JSON with the origin flag set.
                if (soldierJo.TryGetValue("begin", out oValue)) {
                    hasOrigin = true;
                    Soldier tmpSoldier = null;
                    tmpSoldier = GameSystem.ConstructSoldier(soldierJo, true);
                    originEnemySoldiers.Add(tmpSoldier);
                }
            }
		}

        enemyPopulation = 0;
        foreach (JsonObject heroJo in heroDatas) {
            var heroId = (HeroId)Convert.ToInt32(heroJo["heroid"]);
            int level = Convert.ToInt32(heroJo["herolv"]);
            var soldierId = (SoldierId)Convert.ToInt32(heroJo["armyid"]);
            Hero hero = new Hero(heroId, level, true);
            int tmpWisdom = 0;
            int tmpLeader = 0;
            int tmpForce = 0;
            if (heroJo.ContainsKey("sWisdom")) {
                tmpWisdom = Convert.ToInt32(heroJo["sWisdom"]);
                hero.TrainWisdom = tmpWisdom;
            }
            if (heroJo.ContainsKey("sLeader")) {
                tmpLeader = Convert.ToInt32(heroJo["sLeader"]);
                hero.TrainLeadership = tmpLeader;
            }
            if (heroJo.ContainsKey("sForce")) {
                tmpForce = Convert.ToInt32(heroJo["sForce"]);
                hero.TrainForce = tmpForce;
            }

            if (heroJo.ContainsKey("star")) {
                hero.ELevel = Convert.ToInt32(heroJo["star"]);
            }
            enemyPopulation++;
            // Each hero joins only the first soldier whose Id matches its armyid, in both the
            // current and the origin list. The same Hero object is shared by both.
            foreach (Soldier soldier in enemySoldiers) {
                if (soldier.Id == soldierId) {
                    soldier.InvadeSoldierStorage.AddHero(hero);
                    break;
                }
            }

            foreach (Soldier soldier in originEnemySoldiers) {
                if (soldier.Id == soldierId) {
                    soldier.InvadeSoldierStorage.AddHero(hero);
                    break;
                }
            }
        }

        // With no "begin" data at all, the origin list holds the very same soldier objects as the
        // current list.
        if (!hasOrigin) {
            originEnemySoldiers.Clear();
            originEnemySoldiers.AddRange(enemySoldiers);
        }

        // Soldiers with zero population and no heroes get no list item.
        foreach (Soldier soldier in enemySoldiers) {
            if (soldier.PopulationCount > 0 || soldier.InvadeSoldierStorage.Heros.Count > 0) {
                AddSoldierItem(soldier);
            }
        }

        StartCoroutine(RepositionItemPrior1());
    }

    /// <summary>
    /// Each stage waits its Delay constant, runs, clears its list and starts the next. Clearing
    /// keeps items from a previous call out of the next round.
    /// </summary>
    private IEnumerator RepositionItemPrior1() {
        yield return new WaitForSeconds(Delay_RepositionItemPrior1);
        foreach (ArmySimpleInfoItem item in needRepositionItemPrior1) {
            item.RepositionChild();
        }
        needRepositionItemPrior1.Clear();
        StartCoroutine(RepositionItemPrior2());
    }

    private IEnumerator RepositionItemPrior2() {
        yield return new WaitForSeconds(Delay_RepositionItemPrior2);
        foreach (ArmySimpleInfoItem item in needRepositionItemPrior2) {
            // Soldier items reset scale and position because reused ones keep values from their
            // last parent.
            item.transform.localScale = Vector3.one;
            item.transform.localPosition = Vector3.zero;
            item.RepositionChild();
        }
        needRepositionItemPrior2.Clear();
        StartCoroutine(RepositionItemPrior3());
    }

    private IEnumerator RepositionItemPrior3() {
        yield return new WaitForSeconds(Delay_RepositionItemPrior3);
        // The table's parent must carry a UIScrollView, because the result of GetComponent is used
        // directly.
        enemyArmyTable.Reposition();
        enemyArmyTable.transform.parent.GetComponent<UIScrollView>().ResetPosition();
	}

    /// <summary>
    /// Reuses a pooled item under enemyArmyTable or creates one from the prefab loaded by Init. It
    /// adds hero items under its sub table and queues the soldier item for the second stage.
    /// </summary>
    public void AddSoldierItem(Soldier soldier) {
        ArmySimpleInfoItem item = null;
        if (recycledSoldierItemQueue.Count > 0) {
			item = recycledSoldierItemQueue.Dequeue();
			item.transform.parent = enemyArmyTable.transform;
		} else {
			GameObject go = NGUITools.AddChild(enemyArmyTable.gameObject, enemyArmyItemPrefab);
			item = go.GetComponent<ArmySimpleInfoItem>();
		}
		
		soldierDetailItemList.Add(item);
		item.DataObject = soldier;
		foreach (Hero hero in soldier.InvadeSoldierStorage.Heros) {
			AddHeroItem(hero, item.subItemTable);
		}
        needRepositionItemPrior2.Add(item);
    }

    /// <summary>
    /// Matches by reference. The loop breaks right after Remove, so the foreach never moves on over
    /// the changed list.
    /// </summary>
    public void RemoveSoldier(Soldier soldier) {
        foreach (ArmySimpleInfoItem item in soldierDetailItemList) {
            if ((Soldier)item.DataObject == soldier) {
				recycledSoldierItemQueue.Enqueue(item);
				item.subItemTable.Reposition();
				soldierDetailItemList.Remove(item);
				item.transform.parent = recycle;
                break;
            }
        }
    }

    /// <summary>
    /// Recycled items get scale one and position zero under the new parent. The name uses the hero
    /// id, for example "12.HeroDetailItemList".
    /// </summary>
    public void AddHeroItem(Hero hero, UITable parentObj) {
        ArmySimpleInfoItem item = null;
        if (recycledHeroItemQueue.Count > 0) {
			item = recycledHeroItemQueue.Dequeue();
			item.transform.parent = parentObj.transform;
			item.transform.localScale = Vector3.one;
			item.transform.localPosition = Vector3.zero;
		} else {
			GameObject go = NGUITools.AddChild(parentObj.gameObject, enemyArmySubItemPrefab);
			item = go.GetComponent<ArmySimpleInfoItem>();
		}
        item.name = string.Format("{0}.HeroDetailItemList", (int)hero.Id);
		heroDetailItemList.Add(item);
		item.DataObject = hero;
        needRepositionItemPrior1.Add(item);
    }

    /// <summary>
    /// Matches by reference and breaks right after Remove, like RemoveSoldier.
    /// </summary>
    public void RemoveHero(Hero hero) {
        foreach (ArmySimpleInfoItem item in heroDetailItemList) {
            if ((Hero)item.DataObject == hero) {
				recycledHeroItemQueue.Enqueue(item);
				item.subItemTable.Reposition();
				heroDetailItemList.Remove(item);
				item.transform.parent = recycle;
				break;
            }
        }
    }
    #endregion

    #region SwitchBattleUI
    /// <summary>
    /// Invade and PreAttackCity share the invade page with search shown and sweep hidden.
    /// AttackRobber shows the robber page with sweep, and AttackCity hides both pages.
    /// </summary>
    public void SwitchBattleUI() {
		switch (BattleType) {
		case BattleType.AttackCity:
			invadePage.SetActive(false);
			robberPage.SetActive(false);
			break;
		case BattleType.Invade:
		case BattleType.PreAttackCity:
			invadePage.SetActive(true);
			robberPage.SetActive(false);
			buttonSearch.SetActive(true);
            invadeBG.SetActive(true);
			buttonSweep.SetActive(false);

			MoveToRewardRegion();
			RefreshApCostLabel(Constant.AP_COST_OF_INVADE);
			break;
		case BattleType.AttackRobber:
			invadePage.SetActive(false);
			robberPage.SetActive(true);
			buttonSearch.SetActive(false);
			invadeBG.SetActive(false);
			buttonSweep.SetActive(true);
            
            RefreshApCostLabel(Constant.AP_COST_OF_ROBBER);
            RefreshSweepCardCostLabel(null);
			// The robber help tip waits until the tutorial is finished, and its shown state is
			// saved before it opens.
			if (TutorialManager.TutorialFinish) {
				if (!OnceHelpTipRecorder.LoadShowState(OnceHelpTipKey.robber)) {
					OnceHelpTipRecorder.SaveShowState(OnceHelpTipKey.robber, true);
					UISystem.ShowHelpTipOnceDialog(LocalizationTool.GetText("once_help_tip_robber"), LocalizationTool.GetText("once_help_title_robber"), robberHelpTransform);
				}
			}
			break;
		default:
			break;
		}
	}

	/// <summary>
	/// White outlined text when AP covers the cost, red plain text otherwise; for example, AP 4
	/// against cost 5 gives red.
	/// </summary>
	void RefreshApCostLabel(int cost) {
		consumeApLabel.text = cost.ToString();
		if (Player.AP >= cost) {
			consumeApLabel.effectStyle = UILabel.Effect.Outline8;
			consumeApLabel.color = Color.white;
		} else {
			consumeApLabel.effectStyle = UILabel.Effect.None;
			consumeApLabel.color = Color.red;
		}
	}

	/// <summary>
	/// The Resource argument is ignored and exists to match Event_CountChanged; the shown cost is
	/// always one card.
	/// </summary>
	void RefreshSweepCardCostLabel(Resource r) {
		consumeSweepCardLabel.text = "1";
		if (GameSystem.Resources[ResourceId.SweepCard].ResourceCount >= 1) {
			consumeSweepCardLabel.effectStyle = UILabel.Effect.Outline8;
			consumeSweepCardLabel.color = Color.white;
		} else {
			consumeSweepCardLabel.effectStyle = UILabel.Effect.None;
			consumeSweepCardLabel.color = Color.red;
		}
	}
	#endregion

	#region Robber Functions
	#region Add&Remove
	/// <summary>
	/// Rebuilds GameSystem.robberDataList from scratch on an OK code. Each robber gets its rewards,
	/// soldiers, heroes, fighting force and resources. The first hero names the robber and gives
	/// its leader id.
	/// </summary>
	public void GetRobberInfoFinish(JsonObject data) {
		int code = Convert.ToInt32(data["code"]);
		Debug.Log(string.Format("GetRobberInfoFinish --------------- with code:{0} data:{1}", code, data));
		if (NetworkManager.CODE_OK == code) {
			JsonArray robberArray = data["info"] as JsonArray;
			GameSystem.robberDataList.Clear();
			foreach (JsonObject robberData in robberArray) {
				var robber = new Robber(Convert.ToInt32(robberData["isBoss"]) == 1, Convert.ToInt32(robberData["isWin"]) == 1);
				GameSystem.robberDataList.Add(robber);
				robber.id = Convert.ToInt32(robberData["robberID"]);
				robber.quality = Convert.ToInt32(robberData["Quality"]);

				var rewardArray = robberData["reward"] as JsonArray;
				int rewardIndex = 0;
				// The first reward fills slot 1 and every later one overwrites slot 2; with three
				// rewards, slot 2 ends up holding the third.
				foreach (JsonObject rewardObj in rewardArray) {
					if (rewardIndex == 0) {
						robber.rewardId1 = (ResourceId)Convert.ToInt32(rewardObj["id"]);
						robber.rewardCount1 = Convert.ToInt32(rewardObj["num"]);
					} else {
						robber.rewardId2 = (ResourceId)Convert.ToInt32(rewardObj["id"]);
						robber.rewardCount2 = Convert.ToInt32(rewardObj["num"]);
					}
					rewardIndex++;
				}

				var heroDatas = robberData["heros"] as JsonArray;
                var soldierDatas = robberData["armys"] as JsonArray;
				var resDatas = robberData["ress"] as JsonArray;

				robber.soldiers.Clear();

				robber.ress.Clear();

				enemySoldierPos.Clear();
				robber.totalSoldierCount = 0;
                foreach (JsonObject soldier in soldierDatas) {
                    // Only entries with pos above 0 are kept. totalSoldierCount sums their
                    // populations, and each position goes to armyPos in the same step.
                    if (Convert.ToInt32(soldier["pos"]) > 0) {
                        Soldier tmpSoldier = null;
                        tmpSoldier = GameSystem.ConstructSoldier(soldier, false);
                        robber.totalSoldierCount += tmpSoldier.PopulationCount;
                        robber.soldiers.Add(tmpSoldier);
                        robber.armyPos.Add(Convert.ToInt32(soldier["pos"]));
                    }
                }

                robber.originSoldiers.Clear();
                // Origin soldiers are the same objects as the current ones, so changes to one list
                // show in the other.
                robber.originSoldiers.AddRange(robber.soldiers);

				bool isFirstHero = false;
                foreach (JsonObject heroJo in heroDatas) {
					var soldierId = (SoldierId)Convert.ToInt32(heroJo["armyid"]);

					Hero hero = null;
					hero = GameSystem.ConstructHero(heroJo);

                    if (!isFirstHero) {
						isFirstHero = true;
                        if (robber.isBoss) {
                            robber.name = LocalizationTool.GetText("huang_jin") +  hero.NameText;
                        } else {
                            robber.name = LocalizationTool.GetText("robber") + hero.NameText;
                        }

                        robber.leaderHeroId = hero.HeroData.ID;
                    }
                    foreach (Soldier soldier in robber.soldiers) {
						if (soldier.Id == soldierId) {
							// A hero raises HeroMaxCount only on the first soldier with a matching
							// armyid; heroes with no match are dropped.
							soldier.HeroMaxCount += 1;
							soldier.InvadeSoldierStorage.AddHero(hero);
							break;
						}
					}
				}

                // Computed after the heroes are attached, so the force includes them.
                robber.totalForce = GameSystem.CalculateArmyFightingForce(robber.soldiers, 1);
                
                foreach (JsonObject resData in resDatas) {
					var id = (ResourceId)Convert.ToInt32(resData["rid"]);
					var resObj = new Resource(id);
					resObj.SetCount(Convert.ToInt32(resData["num"]));
					robber.ress.Add(resObj);
				}
			}

			if (GameSystem.HasRobberAlive()) {
				// The page opens only after the first fetch, only while it is hidden, and only if
				// the army group page is current.
				if (!isFirstTimePullRobberData && !IsVisible) {
					if (UISystem.CurrentPage == UISystem.Instance.armyGroupUI) {
						SetPageVisible(true);
					}
				}
				RefreshRobberListInfo();
                robberDataDirty = false;
			} else if (!isFirstTimePullRobberData) {
				UISystem.ShowDialog(LocalizationTool.GetText("has_no_robber"), null, ConfirmStyle.Yes, XiaoChanStyle.naughty, delegate(bool result) {
					if (UISystem.PopPageStopAt(UISystem.Instance.mainUI)) {
						UISystem.Instance.cityUI.SetPageVisible(true);
					}
				}, null, LocalizationTool.GetText("jump_to"));
			}
            if (Event_RobberCountChanged != null) {
                Event_RobberCountChanged();
            }
            isFirstTimePullRobberData = false;
			refreshRobberArmyListCount = 0;
		}
	}

	/// <summary>
	/// Clears all items, adds the first undefeated boss (only while Robber.hasBoss), then every
	/// other undefeated robber in data order. Finally it snaps the view back to the first page.
	/// </summary>
	public void RefreshRobberListInfo() {
		RemoveAllRobberItem();
		
		Robber bossRobber = null;
		if (Robber.hasBoss) {
			foreach (Robber robber in GameSystem.robberDataList) {
				if (robber.isBoss) {
                    if (!robber.defeated) {
                        bossRobber = robber;
						break;
					}
				}
			}
		}
		if (null != bossRobber) {
			AddRobber(bossRobber);
		}
		
		
		foreach (Robber robber in GameSystem.robberDataList) {
			if (null == bossRobber || bossRobber != robber) {
				if (!robber.defeated) {
					AddRobber(robber);
				}
			}
		}
		
		
		robberDetailList.Reposition();
		
		ResetRobberPosition();
	}
	
	/// <summary>
	/// The boss is always named "000.RobberDetailItem", while others use their id padded to three
	/// digits, for example id 7 gives "007.RobberDetailItem".
	/// </summary>
	public void AddRobber(Robber robber) {
		RobberDetailItem item = null;
		if (recycledRobberItemQueue.Count > 0) {
			item = recycledRobberItemQueue.Dequeue();
			item.transform.parent = robberDetailList.transform;
		} else {
			GameObject go = NGUITools.AddChild(robberDetailList.gameObject, robberDetailItemPrefab);
			item = go.GetComponent<RobberDetailItem>();
		}
		if (robber.isBoss) {
			item.name = string.Format("{0:d3}.RobberDetailItem", 0);
		} else {
			item.name = string.Format("{0:d3}.RobberDetailItem", robber.id);
		}

		item.Robber = robber;
		robberItemList.Add(item);
	}

	/// <summary>
	/// Matches by id and breaks right after Remove. Removing a boss clears Robber.hasBoss, hides
	/// the city boss button and keeps the attack button only while RobberCount is above 0.
	/// </summary>
	public void RemoveRobber(Robber robber) {
		foreach (RobberDetailItem item in robberItemList) {
			if (item.Robber.id == robber.id) {
				recycledRobberItemQueue.Enqueue(item);
				robberItemList.Remove(item);
				item.transform.parent = recycle;

				if (robber.isBoss) {
					Robber.hasBoss = false;
					UISystem.Instance.cityUI.RobberBossButtonVisible = false;
					UISystem.Instance.cityUI.AttackRobberButtonVisible = UISystem.Instance.cityUI.RobberCount > 0;
				}
				break;
			}
		}
	}

	public void RemoveAllRobberItem() {
		foreach (RobberDetailItem item in robberItemList) {
			recycledRobberItemQueue.Enqueue(item);
			item.transform.parent = recycle;
		}
		
		robberItemList.Clear();
	}

	/// <summary>
	/// Drops the selected robber's page, then resets the view, which selects the new first item.
	/// </summary>
	public void RemoveDefeatedRobber() {
		if (currentRobberItem != null) {
			RemoveRobber(currentRobberItem.Robber);
		}
		
		robberDetailList.Reposition();
		ResetRobberPosition();
	}
	#endregion

	/// <summary>
	/// Turns off any running SpringPanel so it cannot pull the view away, then zeroes the x clip
	/// offset and x position. It selects the first item; the right arrow shows only with two or
	/// more items.
	/// </summary>
	public void ResetRobberPosition() {
		if (null != robberDetailScrollView) {
			if (null != robberDetailScrollView.GetComponent<UIPanel>()) {
				var sp = robberDetailScrollView.GetComponent<SpringPanel>();
				if (null != sp) {
                    sp.enabled = false;
				}
				
				Vector3 po = robberDetailScrollView.GetComponent<UIPanel>().clipOffset;
				po.x = 0;
				robberDetailScrollView.GetComponent<UIPanel>().clipOffset = po;
				
				Vector3 pt = robberDetailScrollView.GetComponent<UIPanel>().transform.localPosition;
				pt.x = 0;
				robberDetailScrollView.transform.localPosition = pt;

                robberDetailList.Reposition();
            }
		}
		if (robberItemList.Count > 0) {
			currentRobberItem = robberItemList[0];
			arrowIndicatorItem.UpdateArrow(false, robberItemList.Count > 1);
		} else {
			currentRobberItem = null;
			arrowIndicatorItem.UpdateArrow(false, false);
		}
	}

	/// <summary>
	/// Requires a selected robber; it recomputes that robber's force before redrawing its details.
	/// </summary>
	public void RefreshRobberItem() {
        currentRobberItem.Robber.totalForce = GameSystem.CalculateArmyFightingForce(currentRobberItem.Robber.soldiers, 1);
        currentRobberItem.RefreshRobberDetailInfo();
	}

	/// <summary>
	/// GameSystem.HasRobber is set, and the dirty flag makes the next search click refetch robbers.
	/// </summary>
	private void CityLevelChanged() {
		GameSystem.HasRobber = true;
        robberDataDirty = true;
	}

	/// <summary>
	/// Recolors the cost label for the current mode whenever AP changes.
	/// </summary>
	private void PlayerAPChanged() {
		switch (BattleType) {
		case BattleType.AttackCity:
			break;
		case BattleType.Invade:
		case BattleType.PreAttackCity:
			RefreshApCostLabel(Constant.AP_COST_OF_INVADE);
			break;
		case BattleType.AttackRobber:
			RefreshApCostLabel(Constant.AP_COST_OF_ROBBER);
			break;
		default:
			break;
		}
	}

	/// <summary>
	/// Same effect as a city level change, so the next search refetches robbers.
	/// </summary>
	public void MeetRobberInRandomEvent() {
		CityLevelChanged();
	}

	#endregion

	/// <summary>
	/// Each 720 units of clip offset count as one page. For example, clipOffset.x 1430 gives 1.99,
	/// which rounds to 2.
	/// </summary>
	private void HandleOnDragStarted() {
		dragStartPageIndex = Mathf.RoundToInt(robberDetailScrollView.panel.clipOffset.x / 720f);
		dragStartPos = robberDetailScrollView.panel.clipOffset;
	}

	/// <summary>
	/// A drag moves one page only if the touch moved more than 100 horizontally and the clip offset
	/// changed by a squared magnitude above 10. Otherwise it snaps back. The target is clamped to
	/// the list, then the view springs to it and the arrows are set.
	/// </summary>
	private void HandleOnDragFinished() {
		if (Mathf.Abs(UICamera.currentTouch.totalDelta.x) > 100f) {
			var offset = robberDetailScrollView.panel.clipOffset - dragStartPos;
			var mag = offset.sqrMagnitude;
			if (mag > 10f) {
				var pageFloat = robberDetailScrollView.panel.clipOffset.x / 720f;
				var pageChanging = pageFloat - dragStartPageIndex;
				// Direction comes from the fractional page; for example, from page 2 at 2.3 the
				// target is 3, then clamped to Count − 1.
				if (pageChanging > 0.01f) {
					targetPageIndex = dragStartPageIndex + 1;
				} else {
					targetPageIndex = dragStartPageIndex - 1;
				}
				targetPageIndex = Mathf.Clamp(targetPageIndex, 0, robberItemList.Count - 1);
			} else {
				targetPageIndex = dragStartPageIndex;
			}
			// The selection changes only here; a short drag leaves currentRobberItem as it was.
			currentRobberItem = robberItemList[targetPageIndex];
		} else {
			targetPageIndex = dragStartPageIndex;
		}
		// Offset left to cover; for example, clip x 1600 with target page 2 gives 160, added to
		// the view's x before springing with strength 10.
		var moveValue = robberDetailScrollView.panel.clipOffset.x - targetPageIndex * 720;
		var pos = robberDetailScrollView.transform.localPosition;
		pos.x += moveValue;
		SpringPanel.Begin(robberDetailScrollView.gameObject, pos, 10f);
        var showLeftArrow = true;
        var showRightArrow = true;
		if (targetPageIndex == 0) {
            showLeftArrow = false;
		}
		if (targetPageIndex == robberItemList.Count - 1) {
            showRightArrow = false;
		}

        arrowIndicatorItem.UpdateArrow(showLeftArrow, showRightArrow);
	}

	#region private
	/// <summary>
	/// Counted in frames by Update. The three reposition delays are in seconds, as are the two
	/// search waiting durations.
	/// </summary>
	private const int RefreshRobberArmyListDelay = 2;
	private const float Delay_RepositionItemPrior1 = 0f;
	private const float Delay_RepositionItemPrior2 = 0f;
	private const float Delay_RepositionItemPrior3 = 0f;
	private const float MinWaitingDuration = 2.2f;
	private const float MaxWaitingDuration = 5f;
	private const int NPCUidThreshold = 10000;

	private int dragStartPageIndex;
	private Vector2 dragStartPos;
	private int targetPageIndex;


	private void SetPageFadeIn() {
		invadePanelTween.PlayForward();
		invadeListPanelTween.PlayForward();
	}

	private void SetPageFadeOut() {
		invadePanelTween.PlayReverse();
		invadeListPanelTween.PlayReverse();
	}

	void InvadeButtonLabelFadeOut() {
		searchedTween.PlayForward();
		searchingTween.PlayForward();
	}

	void InvadeButtonLabelFadeIn() {
		searchedTween.PlayReverse();
		searchingTween.PlayReverse();
	}

	/// <summary>
	/// Locks the search button and starts the effects. CheckDelayTime is removed before being
	/// added, so it is never registered twice, and delayTime restarts at 0.
	/// </summary>
	private void SearchAnimationStart() {
		isInvadeButtonValid = false;
		SetPageFadeOut();
		particle.Play();
		searchButtonAnimation.Play();
		InvadeButtonLabelFadeOut();
		magnifierTween.enabled = true;
		magnifierTween.PlayForward();
        UpdateFunc -= CheckDelayTime;
        delayTime = 0;
        UpdateFunc += CheckDelayTime;
	}

	/// <summary>
	/// Stops the timeout, then waits out what is left of MinWaitingDuration. For example, a reply
	/// after 0.8 s waits 1.4 s more, and one after 3 s waits 0. It then unlocks the button and
	/// fills the army list, rewards, peer info, tax slider and defence labels.
	/// </summary>
	private IEnumerator SearchEnd(JsonObject invadeData) {
        UpdateFunc -= CheckDelayTime;
        float waitTime = MinWaitingDuration - delayTime;
        if (waitTime < 0) {
            waitTime = 0;
        }
        yield return new WaitForSeconds(waitTime);
        searchButtonAnimation.CrossFade("CircleBackAnimation");
        isInvadeButtonValid = true;

        JsonArray resDatas = invadeData["ress"] as JsonArray;
        JsonObject enemyCityData = invadeData["sub"] as JsonObject;
        JsonArray defHeroDatas = invadeData["heros"] as JsonArray;
        JsonArray defArmyDatas = invadeData["armys"] as JsonArray;
        JsonArray buildingArray = invadeData["buildings"] as JsonArray;
        AddEnemyHeroAndArmys(defHeroDatas, defArmyDatas);

        // Force is computed after AddEnemyHeroAndArmys, so the enemy soldiers already carry their
        // heroes.
        int force = GameSystem.CalculateArmyFightingForce(enemySoldiers, 1);
        fightingForceLabel.text = force.ToString();

        int index = 0;
        foreach (JsonObject resData in resDatas) {
            var resId = (ResourceId)Convert.ToInt32(resData["rid"]);
            int number = Convert.ToInt32(resData["num"]);
            rewardResources[index].Resource = GameSystem.Resources[resId];
            rewardResources[index].RequiredAmount = number;
            rewardResources[index].gameObject.SetActive(true);
            index++;
        }
        while (index < rewardResources.Count) {
            rewardResources[index].gameObject.SetActive(false);
            index++;
        }

        string subCityName = enemyCityData["subNick"].ToString();
        int subCityLevel = Convert.ToInt32(enemyCityData["subLevel"]);
        int taxLevel = Convert.ToInt32(enemyCityData["taxlv"]);
	    long taxTime = Convert.ToInt64(enemyCityData["taxTime"]);
	    var taxResourceId = (ResourceId)Convert.ToInt32(enemyCityData["taxResID"]);

        JsonObject playerData = invadeData["player"] as JsonObject;
        PeerName = Convert.ToString(playerData["nick"]);
        PeerUid = Convert.ToInt32(playerData["peerUid"]);
        // Peers below NPCUidThreshold take their head icon from their name; others use the
        // "headIcon" from the reply.
        if (peerUid < NPCUidThreshold) {
            PeerHeadIconId = HeadIconChoosingUI.TranslateNPCNameToHeadiconId(PeerName);
        } else {
            PeerHeadIconId = Convert.ToInt32(playerData["headIcon"]);
        }

        var familyName = string.Empty;
        object familyNameObj = null;
        if (playerData.TryGetValue("teamName", out familyNameObj)) {
            familyName = familyNameObj.ToString();
        }

        headIconItem.HeadIconId = PeerHeadIconId;

        if (string.IsNullOrEmpty(familyName)) {
            familyLabel.text = LocalizationTool.GetText("no_family");
        } else {
            familyLabel.text = string.Format(LocalizationTool.GetText("family_name_"), familyName);
        }

		RefreshVassalSlider(taxTime, taxLevel, taxResourceId);

		CityLevelData citylevelData = DataManager.GetCityLevelData(subCityLevel);
		string subCityClassName = City.GetCityClassText(citylevelData.Class);
        
		taxResourceSprite.spriteName = GameSystem.Resources[taxResourceId].SpriteNameText;
        taxResourceSprite.MakePixelPerfect();
        enemyNameLabel.text = PeerName;
		rewardVassalClassSprite.spriteName = string.Format("icon_city_class_{0}", citylevelData.Class);
        rewardVassalClassSprite.MakePixelPerfect();
        rewardVassalNameLabel.text = string.Format("{0}{1}({2})",
                                                          subCityName,
		                                                  subCityClassName,
                                                          City.GetCityLevelNameText(subCityLevel));

        // building
        int tmpLevel = 0;
        // Both labels start at 0%, so a city without a tower or wall entry shows 0%.
        towerValueLabel.text = LocalizationTool.GetText("defender_attack") + "0%";
        wallValueLabel.text = LocalizationTool.GetText("defender_defence") + "0%";
		for (var j = 0; j < buildingArray.Count; j++) {
            JsonObject tmpObj = buildingArray[j] as JsonObject;
            switch ((BuildingId)Convert.ToInt32(tmpObj["bid"])) {
                case BuildingId.Tower:
                    tmpLevel = Convert.ToInt32(tmpObj["Level"]);
                    // The level's EffectValue is shown as a percent; for example, 0.15 × 100 gives
                    // 15%.
                    towerValueLabel.text = LocalizationTool.GetText("defender_attack") + Convert.ToInt32(DataManager.GetBuildingLevelDatas(Convert.ToInt32(BuildingId.Tower)).dict[tmpLevel].EffectValue * 100).ToString() + "%";
                    break;
                case BuildingId.Wall:
                    tmpLevel = Convert.ToInt32(tmpObj["Level"]);
                    wallValueLabel.text = LocalizationTool.GetText("defender_defence") + Convert.ToInt32(DataManager.GetBuildingLevelDatas(Convert.ToInt32(BuildingId.Wall)).dict[tmpLevel].EffectValue * 100).ToString() + "%";
                    break;
                default:
                    break;
            }

        }

        SetPageFadeIn();
        InvadeButtonLabelFadeIn();
        magnifierTween.PlayReverse();
        yield break;
    }

	/// <summary>
	/// Adds the unscaled frame time each frame. Past MaxWaitingDuration it stops the search
	/// animation, unregisters itself and unlocks the button, even if no reply has come.
	/// </summary>
	private void CheckDelayTime() {
		delayTime += RealTime.deltaTime;
		if (delayTime > PreBattleUI.MaxWaitingDuration) {
            searchButtonAnimation.Stop();
			UpdateFunc -= CheckDelayTime;
			isInvadeButtonValid = true;
		}
	}


    /// <summary>
    /// Builds a temporary Vassal only to compute the tax amount. The slider shows current over max,
    /// for example 30/120 gives 0.25 and the label "30/120".
    /// </summary>
    private void RefreshVassalSlider(long taxStartTime, int vassalTaxLevel, ResourceId resourceId) {
        var vassal = new Vassal();
        vassal.taxStartTime = taxStartTime;
        vassal.taxLevel = vassalTaxLevel;
        vassal.vassalResourceId = resourceId;

        int current = vassal.CurrentTaxCount;
        int max = vassal.MaxResourceCount;

        taxSlider.value = System.Convert.ToSingle(current) / max;
        taxSliderValueLabel.text = current.ToString() + "/" + max.ToString();
    }
    #endregion
}

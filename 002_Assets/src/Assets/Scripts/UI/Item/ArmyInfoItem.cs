/*
 * Binds one soldier type's army panel to live game state. Reset subscribes the panel's refresh
 * methods to events on the soldier, the chosen soldier storage, the city, the player, the civilian
 * worker pool and each required resource, then redraws everything through UpdateAll. The
 * adjust-number control is rebuilt per soldier: required resources and civilians are its inputs,
 * the soldier population is its output, and each transform is forwarded to the army UI and may
 * advance the tutorial. A static adjust factor is shared by all instances, and changing it pushes
 * the new value into every subscribed panel's control. A separate effect follows the first empty
 * hero slot.
 */
using System;
using System.Collections.Generic;
using GameDataEditor;
using UnityEngine;

public class ArmyInfoItem : MonoBehaviour
{
	private const float PRESSED_START_TIME = .3f;
	private const float COUNT_INVERVAL = .07f;
	
	public UILabel topTitleLabel;
	public UILabel fightingPowerLabel;
	public UILabel civilianNumberLabel;
	public UILabel maxSoldierCountLabel;
	public UILabel heroImpactAttackLabel;
	public UILabel heroImpactDefenceLabel;
	/// <summary>
	/// Sized for five hero slots; UpdateHerosInfo fills them by position and hides every slot from
	/// HeroMaxCount up to index 4.
	/// </summary>
	public UITexture[] heroImageTextures = new UITexture[5]; 
	public UISprite[] heroSlotSprites = new UISprite[5];
	public UISprite soldierImageSprite;
	public UILabel soldierHPLabel;
	public UILabel soldierAttackLabel;
	public UILabel soldierDefenceLabel;
	public UILabel soldierDescriptionLabel;
	public UILabel soldierNumberLabel;
	public UILabel soldierMaxNumberLabel;
	/// <summary>
	/// Four resource slots filled by UpdateSoldierRelatedResource: required resources first, then
	/// one civilian slot if there is room, with the rest hidden.
	/// </summary>
	public UISprite[] resourceIconSprite = new UISprite[4];
	public UILabel[] resourceNameLabel = new UILabel[4];
	public UILabel[] resourceAmountLabel = new UILabel[4];
	public UIGrid heroGrid;
	public TweenScale adjustNumberLabelTween;

	public UILabel resNotEnoughText;
	public UIEventTrigger soldierEventTrigger;
	public UIEventTrigger civilianEventTrigger;

	/// <summary>
	/// 自动调整数字
	/// </summary>
	public AdjustNumberControl adjustNumberControl;

	/// <summary>
	/// Static, so one event serves every ArmyInfoItem; each instance subscribes in Reset and
	/// removes itself in OnDestroy.
	/// </summary>
	private static event Action<int> Event_AdjustFactorChanged;

	private static int adjustFactor;
	public static int AdjustFactor
	{
		get
		{
			return adjustFactor;
		}
		// The event fires only for a different value, and before the field is stored, so a handler
		// that reads AdjustFactor during the call still sees the old value and must use its
		// argument instead.
		set
		{
			if (adjustFactor != value)
			{
				if (Event_AdjustFactorChanged != null)
				{
					Event_AdjustFactorChanged(value);
				}
			}
			adjustFactor = value;
		}
	}
	/// <summary>
	/// Set to the profile-loaded factor at the same moment adjustFactor is first loaded in
	/// InitAdjustNumberControl.
	/// </summary>
	private static int oldAdjustFactor;
	public static int OldAdjustFactor
	{
		get
		{
			return oldAdjustFactor;
		}
		set
		{
			oldAdjustFactor = value;
		}
	}

	#region 所有航线队中的唯一
	/// <summary>
	/// Null until Reset receives a non-null soldier; the Update methods dereference it, so they
	/// rely on Reset having run first.
	/// </summary>
	private Soldier soldier;
	public Soldier Soldier
	{
		get
		{
			return soldier;
		}
	}

	/// <summary>
	/// Chosen by the usedType passed to Reset; it is not cleared when Reset gets a null soldier.
	/// </summary>
	private BaseSoldierStorage soldierStorage;
	public BaseSoldierStorage SoldierStorage
	{
		get
		{
			return soldierStorage;
		}
	}
	#endregion

	/// <summary>
	/// Seconds left before the "not enough" label hides; Update counts down only while it is
	/// positive, and -1 means idle.
	/// </summary>
	float resNotEnoughTimer = -1;

	/// <summary>
	/// Last required resource that hit its lower limit; ConfirmJumpToWorkShop opens the workshop on
	/// it.
	/// </summary>
	private Resource notEnoughResource;

	/// <summary>
	/// 英雄升级效果的游标(TopEffectLiuGuang)
	/// </summary>
	public List<Transform> heroSlotList = new List<Transform>();
	/// <summary>
	/// Effect transform moved between hero slots while playing; null once StopEffectLiuGuang runs.
	/// </summary>
	private Transform currentEffect;

	public UIButtonStateEx autoChooseHeroButton;
	public UIButtonStateEx autoAddSoldierButton;

	/// <summary>
	/// Unsubscribes from the previous soldier and storage before reassigning, so repeated calls
	/// never stack handlers; passing null only detaches.
	/// </summary>
	public void Reset(Soldier pSoldier , int usedType)
	{
		// This removal list mirrors the subscription list below; any new subscription needs a
		// matching removal here, or each Reset adds another copy of the handler.
		if(soldier != null)
		{
			if(soldierStorage != null)
			{
				soldierStorage.Event_Heros_Changed -= UpdateHerosInfo;
				soldierStorage.Event_FightingPower_Changed -= UpdateFightingPower;
				soldierStorage.Event_HeroImpact_Changed -= UpdateHeroImpact;
				soldierStorage.Event_Heros_Changed -= UpdateAutoChooseHeroButton;
				soldier.Event_HeroMaxCount_Changed -= UpdateAutoChooseHeroButton;
				soldier.Event_PopulationCountChanged_NoParameter -= UpdateAutoAddSoldierButton;
				soldier.Event_MaxSoldierCount_Changed -= UpdateAutoAddSoldierButton;
			}

			soldier.Event_PopulationCountChanged_NoParameter -= UpdateSoldierNumber;
			soldier.Event_PopulationCountChanged_NoParameter -= UpdateFightingPower;
			soldier.Event_MaxSoldierCount_Changed -= UpdateMaxSoldierCount;
			soldier.Event_HeroMaxCount_Changed -= UpdateHerosInfo;
			City.Instance.Event_LevelChanged -= UpdateSoldierNumber;
			soldier.Event_Level_Changed -= UpdateSoldierProperty;
			soldier.Event_ELevel_Changed -= UpdateAll;

			GameSystem.Workers[WorkerId.Civilian].Event_PopulationCountChanged_NoParameter -= UpdateCivilianNumber;

			Player.Instance.Event_VipLevelChanged -= UpdateSoldierNumber;

			// Handlers are found through the old soldier's requiredResourceId, so that list must
			// be the same one that was used when subscribing.
			for(int i=0;i<soldier.requiredResourceId.Count;i++)
			{
				Resource resource = GameSystem.Resources[ soldier.requiredResourceId[i] ];
				resource.Event_CountChanged -= UpdateSoldierRelatedResource;
			}
			GameSystem.Workers[WorkerId.Civilian].Event_PopulationCountChanged_NoParameter -= UpdateSoldierRelatedResource;
		}
		soldier = pSoldier;
		if(pSoldier != null)
		{
			// usedType 0 selects the invade storage and 1 the attack-city prepared storage; any
			// other value leaves soldierStorage as it was.
			if (usedType == 0) {
				soldierStorage = pSoldier.InvadeSoldierStorage;
			} else if (usedType == 1) {
				soldierStorage = pSoldier.AttackCityPreparedSoldierStorage;
			}

			if(soldierStorage != null)
			{
				soldierStorage.Event_Heros_Changed += UpdateHerosInfo;
				soldierStorage.Event_FightingPower_Changed += UpdateFightingPower;
				soldierStorage.Event_HeroImpact_Changed += UpdateHeroImpact;
				soldierStorage.Event_Heros_Changed += UpdateAutoChooseHeroButton;
				soldier.Event_HeroMaxCount_Changed += UpdateAutoChooseHeroButton;
				soldier.Event_PopulationCountChanged_NoParameter += UpdateAutoAddSoldierButton;
				soldier.Event_MaxSoldierCount_Changed += UpdateAutoAddSoldierButton;
			}

			soldier.Event_PopulationCountChanged_NoParameter += UpdateSoldierNumber;
			soldier.Event_PopulationCountChanged_NoParameter += UpdateFightingPower;
			soldier.Event_MaxSoldierCount_Changed += UpdateMaxSoldierCount;
			City.Instance.Event_LevelChanged += UpdateSoldierNumber;
			soldier.Event_HeroMaxCount_Changed += UpdateHerosInfo;
			soldier.Event_Level_Changed += UpdateSoldierProperty;
			soldier.Event_ELevel_Changed += UpdateAll;

			GameSystem.Workers[WorkerId.Civilian].Event_PopulationCountChanged_NoParameter += UpdateCivilianNumber;

			Player.Instance.Event_VipLevelChanged += UpdateSoldierNumber;

			for(int i=0;i<soldier.requiredResourceId.Count;i++)
			{
				Resource resource = GameSystem.Resources[ soldier.requiredResourceId[i] ];
				resource.Event_CountChanged += UpdateSoldierRelatedResource;
			}
			GameSystem.Workers[WorkerId.Civilian].Event_PopulationCountChanged_NoParameter += UpdateSoldierRelatedResource;

			InitAdjustNumberControl();

			// Removing before adding keeps exactly one subscription to the static event for this
			// instance across repeated Reset calls.
			Event_AdjustFactorChanged -= AdjustFactorChanged;
			Event_AdjustFactorChanged += AdjustFactorChanged;

			UpdateAll();
		}
	}

	/// <summary>
	/// Handler for the static event; it only updates this panel's control and does not write the
	/// static factor back.
	/// </summary>
	public void AdjustFactorChanged(int factor)
	{
		adjustNumberControl.AdjustNumber = factor;
	}

	void Start()
	{
		// The label stays hidden until ShowResNotEnough or ShowNotEnoughAlert activates it.
		resNotEnoughText.gameObject.SetActive(false);
	}

	void OnDestroy()
	{
		Event_AdjustFactorChanged -= AdjustFactorChanged;
	}

	void Update()
	{
		// Hides the label on the frame the countdown drops below zero; for example, after 3.6
		// seconds of frame deltas following ShowResNotEnough.
		if(resNotEnoughTimer > 0)
		{
			resNotEnoughTimer -= Time.deltaTime;
			if(resNotEnoughTimer < 0)
			{
				resNotEnoughText.gameObject.SetActive(false);
			}
		}
	}

	public void UpdateSoldierImage()
	{
		soldierImageSprite.spriteName = Soldier.SpriteNameText;
        soldierImageSprite.MakePixelPerfect();
	}
	public void UpdateSoldierTitle()
	{
		topTitleLabel.text = Soldier.SimpleNameText;
	}
	public void UpdateSoldierProperty()
	{
		soldierHPLabel.text = Soldier.FinalHP.ToString();
		soldierAttackLabel.text = Soldier.FinalAttack.ToString();
		soldierDefenceLabel.text = Soldier.FinalDefence.ToString();
	}
	public void UpdateSoldierDescription()
	{
		// The key uses the numeric soldier Id; an Id that converts to 3 gives
		// "army_description_3".
		soldierDescriptionLabel.text = LocalizationTool.GetText("army_description_"+Convert.ToInt32(Soldier.Id));
	}

	/// <summary>
	/// Argument-free overload for the civilian population event and UpdateAll; the resource
	/// argument is not used either way.
	/// </summary>
	public void UpdateSoldierRelatedResource()
	{
		UpdateSoldierRelatedResource(null);
	}
	public void UpdateSoldierRelatedResource(Resource whichResource)
	{
		int index;

		// After this loop, index equals the smaller of 4 and the required count. With 2 resources,
		// slots 0–1 show resources, slot 2 shows civilians and slot 3 is hidden. With 4 or more
		// resources no civilian slot appears, and resources beyond the fourth are skipped.
		for(index = 0; index<4 && index<Soldier.requiredResourceId.Count;index++)
		{
			Resource resource = GameSystem.Resources[ Soldier.requiredResourceId[index] ];
			resourceAmountLabel[index].text = resource.ResourceCount.ToString();
			resourceAmountLabel[index].gameObject.SetActive(true);

			resourceIconSprite[index].spriteName = resource.SpriteNameText;
			resourceIconSprite[index].gameObject.SetActive(true);
		}

		if(index < 4)
		{
			resourceAmountLabel[index].text = GameSystem.Workers[WorkerId.Civilian].PopulationCount.ToString();
			resourceAmountLabel[index].gameObject.SetActive(true);

			// The civilian icon name is built from ResourceId.Civilian's numeric value.
			resourceIconSprite[index].spriteName = string.Format("resource_{0}",Convert.ToInt32(ResourceId.Civilian));
			resourceIconSprite[index].gameObject.SetActive(true);

			index++;
		}
		for( ; index<4; index++)
		{
			resourceAmountLabel[index].gameObject.SetActive(false);
			resourceIconSprite[index].gameObject.SetActive(false);
		}
	}

	public void UpdateSoldierNumber()
	{
		soldierNumberLabel.text = string.Format("{0}", Soldier.PopulationCount);
		// The maximum comes from the storage, while UpdateMaxSoldierCount reads the soldier's own
		// MaxSoldierCount.
		soldierMaxNumberLabel.text = this.SoldierStorage.MaxSoldierCount.ToString();
	}

	public void UpdateFightingPower()
	{
		fightingPowerLabel.text = LocalizationTool.GetText("army_force") + ":  " +  soldierStorage.FightingPower;
	}
	/// <summary>
	/// Works in three passes: occupied slots show the hero image, free slots below HeroMaxCount
	/// show an empty frame, and the rest up to five hide the whole slot parent. For example, 2
	/// heroes with HeroMaxCount 3 gives images in slots 0–1, an empty frame in slot 2, and slots
	/// 3–4 hidden. The hero argument is ignored.
	/// </summary>
	public void UpdateHerosInfo(Hero whichHero)
	{
		int index = 0;
		foreach(Hero hero in this.soldierStorage.Heros)
		{
			ArtResManager.LoadHeroImage(hero.SpriteNameText, this.heroImageTextures[index],false,1);
			heroImageTextures[index].gameObject.SetActive(true);
			heroSlotSprites[index].gameObject.SetActive(true);
			heroSlotSprites[index].transform.parent.gameObject.SetActive(true);
			index++;
		}
		for( ; index<this.Soldier.HeroMaxCount; index++)
		{
			heroImageTextures[index].gameObject.SetActive(false);
			heroSlotSprites[index].gameObject.SetActive(true);
            heroSlotSprites[index].transform.parent.gameObject.SetActive(true);
		}
		for( ; index<5 ; index++)
		{
			heroImageTextures[index].gameObject.SetActive(false);
			heroSlotSprites[index].gameObject.SetActive(false);
            heroSlotSprites[index].transform.parent.gameObject.SetActive(false);
		}

		// Repositions after the visibility changes so the grid lays out only the active slots.
		heroGrid.Reposition();
	}
	public void UpdateHerosInfo()
	{
		UpdateHerosInfo(null);
	}

	public void UpdateHeroImpact()
	{
		// HeroImpact is in tenths of a percent, so 125 shows "12.5%"; attack and defence display
		// the same value.
		heroImpactAttackLabel.text = string.Format("{0:0.0}%",soldierStorage.HeroImpact / 10f);
		heroImpactDefenceLabel.text = string.Format("{0:0.0}%",soldierStorage.HeroImpact / 10f);
	}

	public void UpdateCivilianNumber()
	{
		civilianNumberLabel.text = GameSystem.Workers[WorkerId.Civilian].PopulationCount.ToString();
	}

	public void UpdateMaxSoldierCount()
	{
		maxSoldierCountLabel.text = string.Format(LocalizationTool.GetText("max_soldier_count_"), Soldier.MaxSoldierCount);
	}

	/// <summary>
	/// Full redraw, run by Reset and whenever the soldier's ELevel changes.
	/// </summary>
	public void UpdateAll()
	{
		UpdateSoldierImage();
		UpdateSoldierTitle();
		UpdateSoldierProperty();
		UpdateSoldierDescription();

		UpdateSoldierRelatedResource();

		UpdateSoldierNumber();
		UpdateFightingPower();
		UpdateHerosInfo();
		UpdateHeroImpact();

		UpdateCivilianNumber();
		UpdateMaxSoldierCount();

		UpdateAutoChooseHeroButton();
		UpdateAutoAddSoldierButton();
	}

	/// <summary>
	/// The factor is loaded from the profile only while the static value is 0, so the first panel
	/// loads it and later panels reuse it.
	/// </summary>
	public void InitAdjustNumberControl()
	{
		if (adjustFactor == 0)
		{
			adjustFactor = PlayerProfile.LoadArmyAdjustFactor();
			oldAdjustFactor = adjustFactor;
		}

		adjustNumberControl.AdjustNumber = AdjustFactor;
		// Clearing the lists and assigning, rather than adding, both delegates drops everything
		// wired for the previous soldier before rebuilding.
		adjustNumberControl.inputList.Clear();
		adjustNumberControl.outputList.Clear();
		// Upgraded and Resumed alerts carry the new factor in obj; writing AdjustFactor sends it
		// to every panel through the static event.
		adjustNumberControl.Event_Alert = (msg,obj)=>{
			if(msg == AlertMsg.AdjustNumberUpgraded || msg == AlertMsg.AdjustNumberResumed)
			{
				AdjustFactor = Convert.ToInt32(obj);
			}
		};
		// A no-op placeholder, so the += further down attaches exactly one transform handler.
		adjustNumberControl.Event_Transformed = amount=>{};

		if(Soldier != null)
		{
			// Inputs
			for(int i=0;i<Soldier.requiredResourceId.Count;i++)
			{
				AdjustUnit unit = new AdjustUnit();

				unit.unitObject = GameSystem.Resources[ Soldier.requiredResourceId[i] ];
				unit.getCurrentAmount = obj=>{return (obj as Resource).ResourceCount;};
				unit.getLowerLimit = obj=>{return 0;};
				// Amount of this resource consumed per soldier; requiredResourceAmount[i] pairs
				// with requiredResourceId[i].
				unit.rate = Soldier.requiredResourceAmount[i];

				adjustNumberControl.inputList.Add(unit);
			}
			
			// civilians
			{
				// Civilians are added as an input without a rate set here, unlike the resource
				// inputs.
				AdjustUnit unit = new AdjustUnit();

				unit.unitObject = GameSystem.Workers[WorkerId.Civilian];
				unit.getCurrentAmount = obj=>{return (obj as Worker).PopulationCount;};
				unit.getLowerLimit = obj=>{return 0;};
                adjustNumberControl.inputList.Add(unit);
			}
			
			// Outputs
			{
				AdjustUnit unit = new AdjustUnit();
				
				unit.unitObject = Soldier;
				unit.getCurrentAmount = obj=>{return (obj as Soldier).PopulationCount;};
				unit.getLowerLimit = obj=>{return 0;};

				adjustNumberControl.outputList.Add(unit);
			}

			// These are added after the assignments above, so an alert runs both the factor lambda
			// and AlertMsgHandler.
			adjustNumberControl.Event_Transformed += RecordAndChangeSoldierPopulationCount;
			adjustNumberControl.Event_Alert += AlertMsgHandler;
		}
	}

	/// <summary>
	/// Forwards the change to the army UI and plays a sound only for non-zero amounts. During the
	/// Index_AddZhuanJia tutorial step, once ValidCount reaches 5 it advances the tutorial and
	/// stops the control.
	/// </summary>
	public void RecordAndChangeSoldierPopulationCount(int amount)
	{
		UISystem.Instance.armyInfoUI.RecordAndChangeSoldierPopulationCount(this.Soldier , amount);

		if (amount != 0)
		{
			SoundSystem.Instance.PlayUISFX (sfxClipName.sfx_number_change);
		}

		if (TutorialManager.CurrentIndex == TutorialManager.Index_AddZhuanJia) {
			if(Soldier.ValidCount >= 5)
			{
				TutorialManager.NextStep();
				adjustNumberControl.StopButtonResponse();
			}
		}
	}

	/// <summary>
	/// NoEvent and Resumed are ignored here because the lambda in InitAdjustNumberControl already
	/// handles Resumed. Upgraded replays the label tween. A lower-limit hit shows a resource or
	/// civilian shortage, and an upper-limit hit on civilians shows a dialog.
	/// </summary>
	public void AlertMsgHandler(AlertMsg msg, object eventObject)
	{
		if (msg == AlertMsg.NoEvent)
		{
			return;
		}
		if (msg == AlertMsg.AdjustNumberResumed)
		{
			return;
		}
		else if(msg == AlertMsg.AdjustNumberUpgraded)
		{
			adjustNumberLabelTween.ResetToBeginning();
			adjustNumberLabelTween.PlayForward();
		}
		else if(msg == AlertMsg.InputReachLowerLimitAndDoNothing)
		{
			// Matches by reference against each required resource before checking civilians, and
			// records the resource for ConfirmJumpToWorkShop.
			for(int i=0;i<Soldier.requiredResourceId.Count;i++)
			{
				if(GameSystem.Resources[ Soldier.requiredResourceId[i] ] == eventObject)
				{
					notEnoughResource = eventObject as Resource;
					ShowResNotEnough(false);
					return;
				}
			}
			if(GameSystem.Workers[WorkerId.Civilian] == eventObject)
			{
				ShowResNotEnough(true);
				return;
			}
		}
		else if (msg == AlertMsg.InputReachUpperLimitAndDoNothing)
		{
			if(eventObject == GameSystem.Workers[WorkerId.Civilian])
			{
				// Shows a fixed literal dialog text rather than a localized key.
				UISystem.ShowDialog("喵~已达空闲人口上限╰(￣▽￣)╮");
			}
		}
	}

	/// <summary>
	/// Builds the text from a localized name plus "not_enough", restarts the alpha tween, and arms
	/// the 3.6-second countdown that Update uses to hide it.
	/// </summary>
	public void ShowResNotEnough(bool peopleNotEnough)
	{
		if (peopleNotEnough) {
			resNotEnoughText.text = string.Format ("{0}{1}", LocalizationTool.GetText ("worker_name_1000"), LocalizationTool.GetText ("not_enough"));
		} else {
			resNotEnoughText.text = string.Format ("{0}{1}", LocalizationTool.GetText ("equipment"), LocalizationTool.GetText ("not_enough"));
		}
		resNotEnoughText.gameObject.SetActive(true);
		resNotEnoughText.GetComponent<TweenAlpha> ().ResetToBeginning ();
		resNotEnoughTimer = 3.6f;
	}

	/// <summary>
	/// Same display path as ShowResNotEnough, but with caller-supplied text.
	/// </summary>
	public void ShowNotEnoughAlert(string content)
	{
		resNotEnoughText.text = content;
		resNotEnoughText.gameObject.SetActive(true);
		resNotEnoughText.GetComponent<TweenAlpha> ().ResetToBeginning ();
		resNotEnoughTimer = 3.6f;
	}

	/// <summary>
	/// Ignores result; it returns to the main UI, opens the building page centred on the civilian
	/// worker's building, then resumes the pending soldier count and closes the save dialog.
	/// </summary>
	void ConfirmJumpToWorkerBuilding(bool result)
	{
		UISystem.PopPageStopAt (UISystem.Instance.mainUI);

		// 显示UI
		UISystem.Instance.buildingUI.SetPageVisible (true ,0 ,0);
		
		Worker worker = GameSystem.Workers [WorkerId.Civilian];
		UISystem.Instance.buildingUI.CenterOnBuildingItem (worker.Building);
		

		UISystem.Instance.armyInfoUI.ResumeSoldierPopulationCount ();
		UISystem.CloseSaveDialog ();
	}

	/// <summary>
	/// Same flow as ConfirmJumpToWorkerBuilding, but opens the workshop at notEnoughResource, which
	/// is set by the last resource lower-limit alert.
	/// </summary>
	void ConfirmJumpToWorkShop(bool result)
	{
		UISystem.PopPageStopAt (UISystem.Instance.mainUI);

		// 显示UI
		UISystem.Instance.workshopUI.SetPageVisible (true ,0 ,0);
		UISystem.Instance.workshopUI.JumpToSpecificItem (notEnoughResource);

		UISystem.Instance.armyInfoUI.ResumeSoldierPopulationCount ();
		UISystem.CloseSaveDialog ();
	}

	/// <summary>
	/// 得到当前数量的易于调整大小的AdjustNumer
	/// 例如男丁数量为1000，那么调整系数就是10
	/// 例如男丁数量为9999，那么调整系数就是100
	/// 例如男丁数量为10000，那么调整系数就是100
	/// </summary>
	public int GetCurrentSuitableAdjustNumber()
	{
		// Takes population minus one and divides by 10 until it is at most 99, multiplying the
		// factor each time. For example, 1000 gives 999, then 99, so the factor is 10; 10000 gives
		// 9999, then 999, then 99, so the factor is 100. A population of 0 gives 1. The cap stops
		// the factor at 1,000,000,000, so it never overflows int.
		int curc = GameSystem.Workers[WorkerId.Civilian].PopulationCount-1;
		int factor = 1;
		while(curc > 99)
		{
			curc /= 10;
			if(factor < 214748364)
			{
				factor *= 10;
			}
		}
		return factor;
	}

	public void SetAdjustNumberSuitable()
	{
		// Applies the shared static factor, not GetCurrentSuitableAdjustNumber.
		adjustNumberControl.AdjustNumber = AdjustFactor;
	}

	/// <summary>
	/// 选择英雄
	/// </summary>
	public void ButtonChooseHeroOnClick()
	{
		SoundSystem.Instance.PlayUISFX (sfxClipName.sfx_button_press);
		UISystem.Instance.heroChoosingUI.EnterMeWithStorage (SoldierStorage);

		// In the hero-choosing tutorial step, it also re-enables the army list scroll view.
		if (TutorialManager.CurrentIndex == TutorialManager.Index_EnterChooseHero) {
			TutorialManager.NextStep();
			UISystem.Instance.armyInfoUI.gridPanel.GetComponent<UIScrollView> ().enabled = true;
		}
	}

	/// <summary>
	/// 自动选择英雄
	/// </summary>
	public void ButtonAutoChooseHeroOnClick()
	{
		// Acts only while the storage has a free hero slot under its own MaxHeroCount.
		if(SoldierStorage.Heros.Count < SoldierStorage.MaxHeroCount)
		{
			SoundSystem.Instance.PlayUISFX (sfxClipName.sfx_button_press);
			UISystem.Instance.heroChoosingUI.AutoChooseHeroForStorage(SoldierStorage);
		}
	}

	/// <summary>
	/// 自动添加士兵
	/// </summary>
	public void ButtonAutoAddSoldierOnClick()
	{
		if(SoldierStorage.PopulationCount < SoldierStorage.MaxSoldierCount)
		{
            // Resumes the pending count and closes the save dialog before showing the auto-add
            // dialog.
            UISystem.Instance.armyInfoUI.ResumeSoldierPopulationCount();
            UISystem.CloseSaveDialog();
			UISystem.Instance.armyInfoUI.ShowAutoAddSoldierDialog(this.Soldier.Id);
		}
	}

	#region 英雄Slot升级特效

	/// <summary>
	/// 英雄slot升级特效
	/// </summary>
	private Transform GetCurrentEffectLiuGuangTransform()
	{
		// The first empty slot index equals the hero count; for example, 2 heroes with
		// HeroMaxCount 4 picks heroSlotList[2]. It returns null when the slots are full.
		if(Soldier == null)
		{
			return null;
		}

		int count = soldierStorage.Heros.Count;
		if(count >= Soldier.HeroMaxCount)
		{
			return null;
		}
		return heroSlotList[count];
	}

	/// <summary>
	/// Subscribes so the effect follows the first empty slot as heroes or the slot limit change;
	/// StopEffectLiuGuang must be called to detach, and each Play call adds another subscription.
	/// </summary>
	public void PlayEffectLiuGuang(Transform effect)
	{
		currentEffect = effect;
		UpdateEffectLiuGuang();
		if(!effect.gameObject.activeSelf)
		{
			effect.gameObject.SetActive(true);
		}
		soldierStorage.Event_Heros_Changed += UpdateEffectLiuGuang;
		Soldier.Event_HeroMaxCount_Changed += UpdateEffectLiuGuang;
	}

	/// <summary>
	/// Only detaches and forgets the effect; it does not hide or reparent it.
	/// </summary>
	public void StopEffectLiuGuang()
	{
		soldierStorage.Event_Heros_Changed -= UpdateEffectLiuGuang;
		Soldier.Event_HeroMaxCount_Changed -= UpdateEffectLiuGuang;

		currentEffect = null;
	}

	void UpdateEffectLiuGuang()
	{
		Transform trans = GetCurrentEffectLiuGuangTransform();
		if(trans != null && currentEffect != null)
		{
			// Reparents the effect and zeroes its local position so it sits on the slot's origin.
			currentEffect.parent = trans;
			currentEffect.localPosition = new Vector3(0,0,0);
			// 子节点隐藏不显示动画特效，添加如下一行语句，当它的父亲可见时子动画效果才显示
			currentEffect.gameObject.SetActive(true);
		}
		else if(trans == null && currentEffect != null)
		{
			// Hides the effect when no empty slot remains.
			currentEffect.gameObject.SetActive(false);
		}
	}

	void UpdateEffectLiuGuang(Hero whichHero)
	{
		UpdateEffectLiuGuang();
	}

	#endregion


	public void UpdateAutoChooseHeroButton()
	{
		// The button shows as pressable while the storage holds fewer heroes than its maximum.
		autoChooseHeroButton.Press = SoldierStorage.Heros.Count < SoldierStorage.MaxHeroCount;
	}
	public void UpdateAutoChooseHeroButton(Hero whichHero)
	{
		UpdateAutoChooseHeroButton();
	}

	public void UpdateAutoAddSoldierButton()
	{
		// The button shows as pressable while the storage's population is below its soldier
		// maximum.
		autoAddSoldierButton.Press = SoldierStorage.PopulationCount < SoldierStorage.MaxSoldierCount;
	}
}

/*
 * Drives the on-screen tutorial for whichever step TutorialManager reports as current. For that
 * step it fills and sizes a speech dialog, toggles a dim mask and a full-screen input blocker,
 * shows any indicator registered for the step, and for certain steps stages scripted battle state.
 * Init subscribes to the manager's before-change and after-change events and maps indicators found
 * in the scene to tutorial step IDs. The before-change handler hides the old step and the
 * after-change handler shows the new one. Dialog clicks and story-end callbacks ask the manager to
 * advance.
 */
using UnityEngine;
using SLGSanGuo.DataClass;
using System.Collections;
using System.Collections.Generic;
using SimpleJson;

public class TutorialUI : MonoBehaviour
{
	/// <summary>
	/// Values compared with TutorialData.ActionIndex to pick a per-step side effect; each step
	/// carries a single action index.
	/// </summary>
	public const int ACTION_INDEX_UNLOCK_HOMEBUTTON = 1;
	public const int ACTION_INDEX_PLAY_SOUND = 2;
	public const int ACTION_ENABLE_DIALOG_COLLIDER = 3;
	public const int ACTION_DELAY_SHOW = 4;
	public const int ACTION_BLOCK_FULLSCREEN = 5;

	public GameObject backgroundMask;
	public GameObject backgroundCollider;

	public GameObject tutorialDialog;
	public BoxCollider2D tutorialDialogBoxCollider;
	public UISprite dialogMenuBGSprite;
	public UISprite speakerSprite;
	public UITexture speakerTexture;
	public UILabel speakLabel;
	public UILabel speakerLabel;
	public Transform positionAdjust;
	
	/// <summary>
	/// The mask is set from the step's ScreenMask column, and only the value 1 makes it visible.
	/// </summary>
	public bool BackgroundMaskVisible
	{
		get { return backgroundMask.activeSelf;}
		set { backgroundMask.SetActive(value);}
	}
		
	/// <summary>
	/// The blocker is set from the step's ScreenBlock column, and only the value 1 enables it.
	/// </summary>
	public bool BackgroundColliderEnabled
	{
		get { return backgroundCollider.activeSelf;}
		set { backgroundCollider.SetActive(value);}
	}
	
	/// <summary>
	/// Keyed by tutorial step ID, not by indicator index, so one indicator is stored under several
	/// IDs when several steps share its IndicatorIndex; the capacity of 20 only pre-sizes the
	/// table.
	/// </summary>
	private Dictionary<int, TutorialIndicator> indicatorDict = new Dictionary<int, TutorialIndicator>(20);
	
	void Start()
	{
	}
	
	void Update()
	{
	}
	
	public void Init()
	{
		// Each Init call adds both handlers again, so calling it twice makes every index change
		// hide and show twice.
		TutorialManager.Instance.Event_BeforeIndexChange += HandleTutorialBeforeIndexChanged;
		TutorialManager.Instance.Event_AfterIndexChange += HandleTutorialAfterIndexChanged;

		// FindObjectsOfTypeAll also returns inactive objects, so indicators on pages that are
		// currently hidden are registered too.
		TutorialIndicator[] indicators = Resources.FindObjectsOfTypeAll<TutorialIndicator>();
		foreach (TutorialIndicator indicator in indicators)
		{
			RegisterIndicator(indicator);
		}
	}
	
	/// <summary>
	/// Scans every tutorial row and maps the ID of each row whose IndicatorIndex equals this
	/// indicator's index; for example, rows 5 and 9 with IndicatorIndex 2 both map to indicator 2.
	/// If an ID is already taken, the first indicator registered keeps it and a warning is logged.
	/// </summary>
	public void RegisterIndicator(TutorialIndicator indicator)
	{
		foreach(TutorialData data in DataManager.GetTutorialDatas().list)
		{
			if ( data.IndicatorIndex == indicator.index )
			{
				if ( !indicatorDict.ContainsKey(data.ID) )
				{
					indicatorDict.Add(data.ID, indicator);
				}
				else
				{
					Debug.LogWarning("There are duplicated tutorial indicator index : " + indicator.index);
				}
			}
		}
	}
	
	public void StartTutorial()
	{
		ShowCurrentStep();
	}
	
	/// <summary>
	/// Reads CurrentIndex, so it must run before the index advances; the before-change handler
	/// calls it at that point.
	/// </summary>
	public void HideCurrentStep()
	{
		tutorialDialog.SetActive(false);
		if(indicatorDict.ContainsKey(TutorialManager.CurrentIndex))
		{
			indicatorDict[TutorialManager.CurrentIndex].Hide();
		}
	}
	
	public void ShowCurrentStep()
	{
		TutorialData data = DataManager.GetTutorialData(TutorialManager.CurrentIndex);

		if ( data.ActionIndex == ACTION_DELAY_SHOW )
		{
			// Input is blocked during the wait so the player cannot act on the page before the
			// dialog appears; the block is cleared just before showing.
			UISystem.BlockFullScreen = true;
			StartCoroutine(DelayShowCurrentStep());
		}
		else
		{
			DoShowCurrentStep();
		}
	}

	IEnumerator DelayShowCurrentStep()
	{
		// Sleep 1.5 seconds, just for visual experience
		yield return new WaitForSeconds(1.5f);

		UISystem.BlockFullScreen = false;
		DoShowCurrentStep();
	}

	void DoShowCurrentStep()
	{
		// The current index is read again here because, on the delayed path, this runs 1.5 seconds
		// after ShowCurrentStep.
		TutorialData data = DataManager.GetTutorialData(TutorialManager.CurrentIndex);
		
		// A SpeakIndex of -1 leaves the dialog as it was, but sound, mask, speaker, indicator and
		// step actions are still applied.
		if ( data.SpeakIndex != -1 )
		{
			// The key is built from the index, e.g. SpeakIndex 7 gives "speak_content_7"; for the
			// upgrade-city step the text is a format string whose {0} receives the player name.
			speakLabel.text = LocalizationTool.GetText(string.Format("speak_content_{0}", data.SpeakIndex));
			if ( data.ID == TutorialManager.Index_UpgradeCity )
				speakLabel.text = string.Format(speakLabel.text, Player.PlayerName);
				
			tutorialDialog.SetActive(true);
			
			// Steps in the battle range get a fixed height of 260; otherwise a label of 128 or
			// more adds 82 (label 150 gives 232), and shorter text gets 210.
			if(TutorialManager.CurrentIndex >= TutorialManager.Index_EnterBattle && TutorialManager.CurrentIndex <= TutorialManager.Index_StartFightVSZhangJiao)
			{
				 dialogMenuBGSprite.height = 260;
			}
			else if(speakLabel.height >= 128)
			{
				dialogMenuBGSprite.height = speakLabel.height + 82;
			}
			else
			{
				dialogMenuBGSprite.height = 210;
			} 
		}

		SoundSystem.Instance.PlayNPCSound(data.ID);
		
		BackgroundMaskVisible = (data.ScreenMask == 1);
		BackgroundColliderEnabled = (data.ScreenBlock == 1);
		
		if( data.ActionIndex == ACTION_INDEX_UNLOCK_HOMEBUTTON )
		{
			UISystem.Instance.mainUI.CheckHomeButtonUnlock();
		}

		// An empty Speaker shows the static sprite with the narrator name; otherwise Speaker must
		// be numeric text, because int.Parse throws on anything else.
		if(string.IsNullOrEmpty(data.Speaker))
		{
			speakerSprite.enabled = true;
			speakerTexture.enabled = false;
			
			speakerLabel.text = TextManager.GetText("xian_chang_name") + "：";
		}
		else
		{
			speakerSprite.enabled = false;
			speakerTexture.enabled = true;
			
			HeroId heroId = (HeroId)int.Parse(data.Speaker);
			Hero hero = GameSystem.Heros[heroId];
			
			// The Unknow hero stands for the player: before the naming step a generic name is
			// shown, and from that step onward the chosen player name.
			if(heroId == HeroId.Unknow)
			{
				if(TutorialManager.CurrentIndex >= TutorialManager.Index_EnterName)
				{
					speakerLabel.text = Player.PlayerName + "：";
				}
				else 
				{
					speakerLabel.text = TextManager.GetText("me_name") + "：";
				}
			}
			else
			{
				speakerLabel.text = hero.NameText + "：";
			}

			ArtResManager.LoadHeroImage(hero.SpriteNameText, speakerTexture);
		}
		
		#region for Indcators
		
		// With an indicator, the dialog only takes taps for the enable-collider action, so the
		// player must use the highlighted target; without one, the dialog always takes taps so
		// that tapping it advances.
		if(indicatorDict.ContainsKey(TutorialManager.CurrentIndex))
		{
			if ( data.ActionIndex == ACTION_ENABLE_DIALOG_COLLIDER )
			{
				tutorialDialogBoxCollider.enabled = true;
			}
			else
			{
				tutorialDialogBoxCollider.enabled = false;
			}
			
			TutorialIndicator indicator = indicatorDict[TutorialManager.CurrentIndex];
			// These three steps point at items built at runtime, so highlightItem is assigned
			// before Show: the first gained hero, the first detail item's upgrade button, and army
			// item 1.
			if(TutorialManager.CurrentIndex == TutorialManager.Index_GotoHeroDetail)
			{
				indicator.highlightItem = UISystem.Instance.heroUI.GetFirstGainedHeroItem();
			}
			else if(TutorialManager.CurrentIndex == TutorialManager.Index_UpgradeHero)
			{
				indicator.highlightItem = UISystem.Instance.heroDetailUI.HeroDetailItemList[0].upgradeButtonScale.gameObject;
			}
			else if(TutorialManager.CurrentIndex == TutorialManager.Index_GotoZhuanJia)
			{
				indicator.highlightItem = UISystem.Instance.armyGroupUI.ArmyItemList[1].gameObject;
			}
			
			indicator.Show();
		}
		else
		{
			tutorialDialogBoxCollider.enabled = true;
		}
		
		#endregion
		
		// DialogOffset moves the dialog only vertically.
		positionAdjust.localPosition = new Vector3(0, (float)data.DialogOffset, 0);
		
		if(TutorialManager.CurrentIndex == TutorialManager.Index_EnterName)
		{
			UISystem.ShowRenameDialog(RenameType.NewName, PropId.RenamingProp);
		}
		else if(TutorialManager.CurrentIndex == TutorialManager.Index_EnterBattle)
		{
			// Builds the tutorial enemy: one hero and three army entries at positions 1 to 3, each
			// with 1000 troops and trainLv 0, handed to the pre-battle UI.
			JsonArray heroArray = new JsonArray(1);
			JsonObject heroObject1 = new JsonObject();
			heroObject1["heroid"] = 4000;								// guan_yu
			heroObject1["herolv"] = 60;
			heroObject1["armyid"] = 3003;
			heroArray.Add(heroObject1);
			
			JsonArray armyArray = new JsonArray(3);
			JsonObject armyObject1 = new JsonObject();
			armyObject1["sid"] = 3002;									// buTongGong
			armyObject1["num"] = 1000;
			armyObject1["pos"] = 1;
			armyObject1["trainLv"] = 0;
			armyArray.Add(armyObject1);
		
			JsonObject armyObject2 = new JsonObject();
			armyObject2["sid"] = 3003;									// nuBing
			armyObject2["num"] = 1000;
			armyObject2["pos"] = 2;
			armyObject2["trainLv"] = 0;
			armyArray.Add(armyObject2);
			
			JsonObject armyObject3 = new JsonObject();
			armyObject3["sid"] = 2005;									// DaoBing
			armyObject3["num"] = 1000;
			armyObject3["pos"] = 3;
			armyObject3["trainLv"] = 0;
			armyArray.Add(armyObject3);
			
			UISystem.Instance.cityUI.SetPageVisible(false, 0, 0);
			
			// The player's side uses MinBing with a normalPkSoldiers value of 4 and a population
			// of 1; the fourth pre-battle item's icon is hidden to match.
			GameSystem.normalPkSoldiers[SoldierId.MinBing] = 4;
			GameSystem.Soldiers[SoldierId.MinBing].PopulationCount = 1;
			
			UISystem.Instance.preBattleUI.AddEnemyHeroAndArmys(heroArray, armyArray);
			UISystem.Instance.preBattleUI.BattleType = BattleType.Tutorial;
			UISystem.Instance.battleUI.BattleFieldPrepare(Player.UID, Player.HeadIconId, 24000, Player.PlayerName, GameSystem.Heros[(HeroId)4000].NameText);
			UISystem.Instance.battleUI.ShowArmy(true, SoldierId.MinBing, true, 4);
			UISystem.Instance.battleUI.preBattleArmyItems[3].armyIcon.gameObject.SetActive(false);
		}
		else if(TutorialManager.CurrentIndex == TutorialManager.Index_CaoCaoCome)
		{
			// Each arrival step raises one soldier type's maximum, sets its population to 1500,
			// gives it three hero slots holding three level-60 heroes, and adds it to
			// normalPkSoldiers with 1, 2 or 3. Dictionary.Add throws if that key is already
			// present.
			GameSystem.Soldiers[SoldierId.ZhongQiBing].ForceSetMaxSoldierCountForTutorialUsage();
			GameSystem.Soldiers[SoldierId.ZhongQiBing].PopulationCount = 1500;
			GameSystem.Soldiers[SoldierId.ZhongQiBing].HeroMaxCount = 3;
			GameSystem.Soldiers[SoldierId.ZhongQiBing].InvadeSoldierStorage.AddHero(new Hero(HeroId.CaoCao, 60));
			GameSystem.Soldiers[SoldierId.ZhongQiBing].InvadeSoldierStorage.AddHero(new Hero(HeroId.SimaYi, 60));
			GameSystem.Soldiers[SoldierId.ZhongQiBing].InvadeSoldierStorage.AddHero(new Hero(HeroId.XiaHouDun, 60));
			
			GameSystem.normalPkSoldiers.Add(SoldierId.ZhongQiBing, 1);
			
			UISystem.Instance.battleUI.InitMyArmys();
			UISystem.Instance.battleUI.ShowArmy(true, SoldierId.MinBing, true, 4);
			UISystem.Instance.battleUI.preBattleArmyItems[3].armyIcon.gameObject.SetActive(false);
		}
		else if(TutorialManager.CurrentIndex == TutorialManager.Index_LiuBeiCome)
		{
			GameSystem.Soldiers[SoldierId.JiBing].ForceSetMaxSoldierCountForTutorialUsage();
			GameSystem.Soldiers[SoldierId.JiBing].PopulationCount = 1500;
			GameSystem.Soldiers[SoldierId.JiBing].HeroMaxCount = 3;
			GameSystem.Soldiers[SoldierId.JiBing].InvadeSoldierStorage.AddHero(new Hero(HeroId.LiuBei, 60));
			GameSystem.Soldiers[SoldierId.JiBing].InvadeSoldierStorage.AddHero(new Hero(HeroId.GuanYu, 60));
			GameSystem.Soldiers[SoldierId.JiBing].InvadeSoldierStorage.AddHero(new Hero(HeroId.ZhangFei, 60));
			
			GameSystem.normalPkSoldiers.Add(SoldierId.JiBing, 2);
			
			UISystem.Instance.battleUI.InitMyArmys();
			UISystem.Instance.battleUI.ShowArmy(true, SoldierId.MinBing, true, 4);
			UISystem.Instance.battleUI.preBattleArmyItems[3].armyIcon.gameObject.SetActive(false);
		}
		else if(TutorialManager.CurrentIndex == TutorialManager.Index_SunJianCome)
		{
			GameSystem.Soldiers[SoldierId.GangJiaBing].ForceSetMaxSoldierCountForTutorialUsage();
			GameSystem.Soldiers[SoldierId.GangJiaBing].PopulationCount = 1500;
			GameSystem.Soldiers[SoldierId.GangJiaBing].HeroMaxCount = 3;
			GameSystem.Soldiers[SoldierId.GangJiaBing].InvadeSoldierStorage.AddHero(new Hero(HeroId.SunJian, 60));
			GameSystem.Soldiers[SoldierId.GangJiaBing].InvadeSoldierStorage.AddHero(new Hero(HeroId.SunCe, 60));
			GameSystem.Soldiers[SoldierId.GangJiaBing].InvadeSoldierStorage.AddHero(new Hero(HeroId.ZhouYu, 60));
			
			GameSystem.normalPkSoldiers.Add(SoldierId.GangJiaBing, 3);
			
			UISystem.Instance.battleUI.InitMyArmys();
			UISystem.Instance.battleUI.ShowArmy(true, SoldierId.MinBing, true, 4);
			UISystem.Instance.battleUI.preBattleArmyItems[3].armyIcon.gameObject.SetActive(false);
		}
		else if(TutorialManager.CurrentIndex == TutorialManager.Index_EndBattle)
		{
			// Undoes the battle staging: MinBing goes back to 1 with no population, and the three
			// reinforcement types are zeroed, capped at one hero, restored to their normal
			// maximum, emptied of heroes and removed from normalPkSoldiers.
			GameSystem.normalPkSoldiers[SoldierId.MinBing] = 1;
			GameSystem.Soldiers[SoldierId.MinBing].PopulationCount = 0;
			
			GameSystem.Soldiers[SoldierId.ZhongQiBing].PopulationCount = 0;
			GameSystem.Soldiers[SoldierId.JiBing].PopulationCount = 0;
			GameSystem.Soldiers[SoldierId.GangJiaBing].PopulationCount = 0;
			
			GameSystem.Soldiers[SoldierId.ZhongQiBing].HeroMaxCount = 1;
			GameSystem.Soldiers[SoldierId.JiBing].HeroMaxCount = 1;
			GameSystem.Soldiers[SoldierId.GangJiaBing].HeroMaxCount = 1;
			
			GameSystem.Soldiers[SoldierId.ZhongQiBing].RestoreMaxSoldierCountForTutorialUsage();
			GameSystem.Soldiers[SoldierId.JiBing].RestoreMaxSoldierCountForTutorialUsage();
			GameSystem.Soldiers[SoldierId.GangJiaBing].RestoreMaxSoldierCountForTutorialUsage();
				
			GameSystem.Soldiers[SoldierId.ZhongQiBing].InvadeSoldierStorage.RemoveAllHeroes();
			GameSystem.Soldiers[SoldierId.JiBing].InvadeSoldierStorage.RemoveAllHeroes();
			GameSystem.Soldiers[SoldierId.GangJiaBing].InvadeSoldierStorage.RemoveAllHeroes();
			
			GameSystem.normalPkSoldiers.Remove(SoldierId.ZhongQiBing);
			GameSystem.normalPkSoldiers.Remove(SoldierId.JiBing);
			GameSystem.normalPkSoldiers.Remove(SoldierId.GangJiaBing);
		}
		else if(TutorialManager.CurrentIndex == TutorialManager.Index_GotoTask - 1)
		{
			// One step before the task step, this opens the city page through the main UI's own
			// button handler.
			UISystem.Instance.mainUI.ButtonCityOnClick();
		}
	}
	
	#region UI Event
	public void TutorialDialogOnClick()
	{
		// The dialog is hidden at once, before advancing; the before-change handler then also
		// hides the indicator.
		tutorialDialog.SetActive(false);
		TutorialManager.NextStep();
	}
	
	public void GameStroyDisplayFinish()
	{
		// Advancing waits 1.5 seconds after the story display ends.
		StartCoroutine(DoNextStep());
	}
	
	public void SkipFirstStep()
	{
		// Advances without hiding anything itself and relies on the before-change handler to clear
		// the step.
		TutorialManager.NextStep();
	}

	IEnumerator DoNextStep()
	{
		yield return new WaitForSeconds(1.5f);

		TutorialManager.NextStep();
	}
	#endregion
	
	#region Registerable
	/// <summary>
	/// Runs while CurrentIndex still names the old step, so that step's indicator is the one
	/// hidden.
	/// </summary>
	void HandleTutorialBeforeIndexChanged()
	{
		HideCurrentStep();
	}
	
	/// <summary>
	/// Runs once the index has moved, so the new step's data is shown.
	/// </summary>
	void HandleTutorialAfterIndexChanged()
	{
		ShowCurrentStep();
	}
	#endregion
}

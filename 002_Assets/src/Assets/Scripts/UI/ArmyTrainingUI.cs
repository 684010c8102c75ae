/*
 * Drives the army-training panel, which shows one selected soldier's level, current and next-level
 * stats and training cost, and lets the player start training or pay diamonds to finish it at
 * once. The CurrentSoldier setter moves the Soldier event subscriptions onto the newly chosen
 * soldier, and those events call back into UpdateAll, OnTrainStart and OnTrainFinish. While a
 * soldier trains, OnTrainStart adds the slider and cost refreshers to UpdateFunc, which Update
 * runs every frame; OnTrainFinish removes them. Init has to run before the page is shown, because
 * the tip lists it fills are the ones UpdateTips picks from. The page has two layouts: a
 * first-open layout for choosing a soldier, and a normal layout once a soldier is set.
 */
using UnityEngine;
using System.Collections.Generic;
using GOLib;
using GOLib.Tool;

public class ArmyTrainingUI : BaseUI
{
    /// <summary>
    /// One slot per consumed resource, filled by index from the current train data's consume list;
    /// it must be at least as long as that list.
    /// </summary>
    public List<RequiredResourceItem> requiredResourceItemList = new List<RequiredResourceItem>();
    /// <summary>
    /// Shown in the normal layout and hidden in the first-open layout by TogglePage.
    /// </summary>
    public List<GameObject> toggleObjectList = new List<GameObject>();
    /// <summary>
    /// The opposite set to toggleObjectList: shown only in the first-open layout.
    /// </summary>
    public List<GameObject> s_toggleObjectList = new List<GameObject>();

    public static ArmyTrainingUI instance;
    public UILabel titleLabel;
    public UISprite soldierImageSprite;
    public UILabel soldierNameLabel;
    public UILabel soldierNameShadowLabel;
    public UILabel tipLabel1;
    public UILabel tipLabel2;
    public UISprite tipSprite;
    public UITexture tipTexture;
    public UILabel currentLevelLabel;
    public UILabel nextLevelLabel;
    public UILabel currentHPLabel;
    public UILabel nextHPLabel;
    public UILabel hpChangeLabel;
    public UILabel currentAttackLabel;
    public UILabel nextAttackLabel;
    public UILabel attackChangeLabel;
    public UILabel currentDefenceLabel;
    public UILabel nextDefenceLabel;
    public UILabel defenceChangeLabel;
    public GameObject constantPropertyObject;
    public GameObject resourceContent;
    public UILabel buttonTrainLabel;
    public UILabel buttonTrainGreyLabel;
    public UILabel buttonSpeedUpLabel;
    public UILabel speedUpCostLabel;
    public UISprite speedUpIcon;
    public UISprite buttonTrainSprite;
    public UISprite buttonTrainGreySprite;
    public GameObject sliderContent;
    public UISlider slider;
    public UILabel timerLabel;
    public UISprite xiaoChanNaughtyFaceSprite;
    public Transform helpTransform;

    private Soldier currentSoldier;
    /// <summary>
    /// Cleared after the first visible call of SetPageVisible, so the automatic soldier choice
    /// happens only once.
    /// </summary>
    private bool isFirstOpen = true;
    /// <summary>
    /// Per-frame work run by Update, which holds UpdateSlider and UpdateCostLabel only between
    /// OnTrainStart and OnTrainFinish.
    /// </summary>
    private System.Action UpdateFunc;
    /// <summary>
    /// Cached in Start so UpdateCostLabel can restore the label after turning it red.
    /// </summary>
    private Color yuanbaoCostLabelColor;

    private List<string> tipTextForInitialList = new List<string>();
    private List<string> tipTextForNormalList = new List<string>();
    /// <summary>
    /// Set by the first TogglePage(true) and never cleared, so from then on tips come from the
    /// normal list.
    /// </summary>
    private bool isPageNormal;

    public Soldier CurrentSoldier
    {
        get
        {
            return currentSoldier;
        }
        // Unsubscribes from the old soldier before replacing it, so events from a soldier no
        // longer shown cannot refresh this panel; a null value skips subscribing and the layout
        // switch but still refreshes.
        set
        {
            if(currentSoldier != null)
            {
                currentSoldier.Event_Training_Started -= OnTrainStart;
                currentSoldier.Event_Training_Finished -= OnTrainFinish;
                currentSoldier.Event_Level_Changed -= UpdateAll;
                currentSoldier.Event_ELevel_Changed -= UpdateAll;
            }

            currentSoldier = value;
            if(currentSoldier != null)
            {
                currentSoldier.Event_Training_Started += OnTrainStart;
                currentSoldier.Event_Training_Finished += OnTrainFinish;
                currentSoldier.Event_Level_Changed += UpdateAll;
                currentSoldier.Event_ELevel_Changed += UpdateAll;

                // Choosing any soldier switches to the normal layout; TogglePage returns early if
                // it is already normal.
                TogglePage(true);
            }

            UpdateAll();
        }
    }

    private void Start()
    {
        UISystem.Instance.armyTrainingUI = this;
        // Must be read before any UpdateCostLabel call can set the colour to red.
        yuanbaoCostLabelColor = speedUpCostLabel.color;
        pageGameObject.SetActive(false);
    }

    private void Update()
    {
        if(UpdateFunc != null)
        {
            UpdateFunc();
        }
    }

    public void Init()
    {
        // Reads consecutive keys army_train_tip_1, _2 and so on, and stops at the first missing
        // key, with at most 665 tips; calling Init again would append the tips a second time.
        for(int i = 1; i < 666; i ++)
        {
            if(LocalizationTool.HasKey("army_train_tip_" + i))
            {
                tipTextForNormalList.Add(LocalizationTool.GetText("army_train_tip_" + i));
            }
            else
            {
                break;
            }
        }

        for(int i = 1; i < 666; i ++)
        {
            if(LocalizationTool.HasKey("army_train_tip_initial_" + i))
            {
                tipTextForInitialList.Add(LocalizationTool.GetText("army_train_tip_initial_" + i));
            }
            else
            {
                break;
            }
        }

        // Fills the tip texture with a hero image and hides the alternative sprite.
        ArtResManager.LoadHeroImage(DataManager.GetHeroDatas().dict[3006].Image, tipTexture, true);
        tipSprite.gameObject.SetActive(false);

        // Soldiers already training when Init runs get the city-view slider at once, and the
        // subscriptions below keep that slider in step with later starts and finishes; these
        // handlers are never removed.
        foreach(var item in GameSystem.Soldiers)
        {
            if(item.Value.IsTraining)
            {
                UISystem.Instance.cityUI.armyTrainSliderItem.StartSlider(item.Value, (obj) =>
                   {
                        return (obj as Soldier).TrainingCompleteRate;
                   });
            }

            item.Value.Event_Training_Started += () =>
                {
                   UISystem.Instance.cityUI.armyTrainSliderItem.StartSlider(CurrentSoldier, (obj) =>
                      {
                           return (obj as Soldier).TrainingCompleteRate;
                      }); 
                };

            item.Value.Event_Training_Finished += () =>
                {
                    UISystem.Instance.cityUI.armyTrainSliderItem.StopSlider();
                };
        }

        // Refreshes the costs when the barracks' HeroImpact changes, since it scales every
        // resource amount.
        GameSystem.Buildings[BuildingId.ArmyTrainHouse].Event_ProduceImpact_Changed += UpdateResources;
    }

    public override void SetPageVisible(bool visible, int popStackCount = 0, int changeVisibleCount = 0)
    {
        base.SetPageVisible(visible, popStackCount, changeVisibleCount);

        if(visible)
        {
            // The one-time help tip is saved as shown before it opens, so it appears at most once
            // across sessions.
            if(!OnceHelpTipRecorder.LoadShowState(OnceHelpTipKey.armyTrain))
            {
                OnceHelpTipRecorder.SaveShowState(OnceHelpTipKey.armyTrain, true);
                UISystem.ShowHelpTipOnceDialog(LocalizationTool.GetText("once_help_tip_armyTrain"), LocalizationTool.GetText("once_help_title_armyTrain"), helpTransform);
            }

            // On first open the first soldier found training becomes current; with none, the page
            // opens in the choosing layout with no soldier.
            if(isFirstOpen)
            {
                bool hasTraining = false;
                foreach(var item in GameSystem.Soldiers)
                {
                    if(item.Value.IsTraining)
                    {
                        CurrentSoldier = item.Value;
                        hasTraining = true;
                        break;
                    }
                }
                if(!hasTraining)
                {
                    CurrentSoldier = null;
                    TogglePage(false);
                }
                isFirstOpen = false;
            }

            UpdateAll();
        }
    }

    /// <summary>
    /// true为正常的显示，false为第一次打开的显示
    /// </summary>
    /// <param name="flag"></param>
    private void TogglePage(bool flag)
    {
        // Switching to the normal layout is done only once; switching back to the first-open
        // layout is not blocked here.
        if(flag && isPageNormal)
        {
            return;
        }

        for(int i = 0; i < toggleObjectList.Count; i ++)
        {
            toggleObjectList[i].SetActive(flag);
        }
        for(int i = 0; i < s_toggleObjectList.Count; i ++)
        {
            s_toggleObjectList[i].SetActive(!flag);
        }
        if(!flag)
        {
            soldierNameLabel.text = LocalizationTool.GetText("choose_army");
            soldierNameShadowLabel.text = LocalizationTool.GetText("choose_army");

            // Flips the sprite's active state, so every call to the first-open layout shows it if
            // it was hidden and hides it if it was shown.
            xiaoChanNaughtyFaceSprite.gameObject.SetActive(!xiaoChanNaughtyFaceSprite.gameObject.activeSelf);
        }
        else
        {
            isPageNormal = true;
        }
    }

    public void UpdateAll()
    {
        UpdateTitle();
        UpdateSoldierImage();
        UpdateSoldierName();
        UpdateTips();
        UpdateLevel();
        UpdateProperty();
        UpdateResources();
        // Runs after UpdateResources so the training state decides the final visibility of the
        // resource and slider areas.
        if(currentSoldier != null)
        {
            if(currentSoldier.IsTraining)
            {
                OnTrainStart();
            }
            else
            {
                OnTrainFinish();
            }
        }
        UpdateButtonInfo();
    }

    private void UpdateTitle()
    {
        titleLabel.text = string.Format(LocalizationTool.GetText("army_train_title_"), GameSystem.Buildings[BuildingId.ArmyTrainHouse].Level);
    }

    private void UpdateSoldierImage()
    {
        if(currentSoldier != null)
        {
            soldierImageSprite.spriteName = currentSoldier.SpriteNameText;
            soldierImageSprite.MakePixelPerfect();
        }
    }

    private void UpdateSoldierName()
    {
        if(currentSoldier != null)
        {
            soldierNameLabel.text = currentSoldier.NameText;
            soldierNameShadowLabel.text = currentSoldier.NameText;
        }
    }

    private void UpdateTips()
    {
        if(isPageNormal)     //如果是正常显示
        {
            // Tips are drawn at random from the list for the current layout, with 1-based indices
            // shifted to the list's 0-based positions.
            int index = RandomTool.IntRange(1, tipTextForNormalList.Count);
            tipLabel1.text = tipTextForNormalList[index - 1];
        }
        else    //如果是第一次用预置的兵打开显示
        {
            int index = RandomTool.IntRange(1, tipTextForInitialList.Count);
            tipLabel1.text = tipTextForInitialList[index - 1];
        }

        // Shows the barracks level plus one as the maximum level, so a level 4 barracks shows 5.
        tipLabel2.text = string.Format(LocalizationTool.GetText("army_train_max_level_is_"), GameSystem.Buildings[BuildingId.ArmyTrainHouse].Level + 1);
    }

    private void UpdateLevel()
    {
        if(currentSoldier != null)
        {
            currentLevelLabel.text = string.Format("{0}{1}", currentSoldier.NameText, string.Format(LocalizationTool.GetText("level_"), currentSoldier.DisplayLevel));
            // Example with a barracks at level 5: a level 3 soldier whose max is 6 shows level 4
            // next; a level 3 soldier whose max is 3 and whose ELevel is 1 shows the evolution
            // hint; a level 5 soldier shows the max-level text.
            if(CheckSoldierLevel())
            {
                nextLevelLabel.text = string.Format("{0}{1}", currentSoldier.NameText, string.Format(LocalizationTool.GetText("level_"), currentSoldier.DisplayLevel + 1));
            }
            else if(currentSoldier.Level < GameSystem.Buildings[BuildingId.ArmyTrainHouse].Level &&
                currentSoldier.ELevel < 2)                                           //如果军营等级大于当前兵的等级并且兵的进化等级小于2（最高为2），则显示需要进化
            {
                nextLevelLabel.text = LocalizationTool.GetText("soldier_need_evolution");
            }
            else
            {
                nextLevelLabel.text = LocalizationTool.GetText("reach_current_max_level");
            }
        }
    }

    private void UpdateProperty()
    {
        if(currentSoldier != null)
        {
            //当前军队属性
            currentAttackLabel.text = currentSoldier.FinalAttack.ToString();
            currentDefenceLabel.text = currentSoldier.FinalDefence.ToString();
            currentHPLabel.text = currentSoldier.FinalHP.ToString();

            //只有当前军队等级小于该兵最大等级时（就是说兵已经达到最大等级了就不再显示了），才显示下一等级属性
            if(currentSoldier.Level < currentSoldier.MaxSoldierLevel)
            {
                // Below the soldier's own maximum, the next-level stat block is shown; at the
                // maximum it is hidden and its labels are emptied.
                constantPropertyObject.SetActive(true);

                // Next values are Base plus the next level's bonus rather than Final plus bonus;
                // for example, base attack 40 with AttackPlus 6 shows 46 and a change of 6.
                nextAttackLabel.text = (currentSoldier.BaseAttack + currentSoldier.NextArmyTrainData.AttackPlus).ToString();
                attackChangeLabel.text = currentSoldier.NextArmyTrainData.AttackPlus.ToString();
                nextDefenceLabel.text = (currentSoldier.BaseDefence + currentSoldier.NextArmyTrainData.DefensePlus).ToString();
                defenceChangeLabel.text = currentSoldier.NextArmyTrainData.DefensePlus.ToString();
                nextHPLabel.text = (currentSoldier.BaseHP + currentSoldier.NextArmyTrainData.HPPlus).ToString();
                hpChangeLabel.text = (currentSoldier.NextArmyTrainData.HPPlus).ToString();
            }
            else
            {
                constantPropertyObject.SetActive(false);

                nextAttackLabel.text = string.Empty;
                attackChangeLabel.text = string.Empty;
                nextDefenceLabel.text = string.Empty;
                defenceChangeLabel.text = string.Empty;
                nextHPLabel.text = string.Empty;
                hpChangeLabel.text = string.Empty;
            }
        }
    }

    private void UpdateResources()
    {
        if(currentSoldier != null)
        {
            if(currentSoldier.IsTraining)
            {
                // A training soldier has no cost to show.
                resourceContent.SetActive(false);
            }
            else
            {
                resourceContent.SetActive(true);

                //修改资源数量显示
                for(int i = 0; i < currentSoldier.CurrentArmyTrainData.ConsumeResourceList.Count; i ++)
                {
                    // d1 of each consume entry is the resource id and d2 its base amount.
                    requiredResourceItemList[i].Resource = GameSystem.Resources[(ResourceId)currentSoldier.CurrentArmyTrainData.ConsumeResourceList[i].d1];
                    // The barracks' HeroImpact cuts the cost in thousandths and the result is
                    // rounded up; for example, d2 333 with impact 150 gives 333 × 0.85 = 283.05,
                    // which becomes 284.
                    int resourceCount = Mathf.CeilToInt(currentSoldier.CurrentArmyTrainData.ConsumeResourceList[i].d2 * (1f - GameSystem.Buildings[BuildingId.ArmyTrainHouse].HeroImpact / 1000f));
                    // An impact above 1000 would make the amount negative, so it is held at zero.
                    if(resourceCount < 0)
                    {
                        resourceCount = 0;
                    }
                    requiredResourceItemList[i].RequiredAmount = resourceCount;
                }
                // Slots past the consume list are cleared by setting a null Resource.
                for(int i = currentSoldier.CurrentArmyTrainData.ConsumeResourceList.Count; i < requiredResourceItemList.Count; i ++)
                {
                    requiredResourceItemList[i].Resource = null;
                }
            }
        }
    }

    private void UpdateSlider()
    {
        if(currentSoldier == null) return;

        // Maps the completion rate of 0 to 1 onto 0.001 to 1, so the bar is never exactly empty.
        slider.value = 0.001f + currentSoldier.TrainingCompleteRate * 0.999f;

        int remainingTime = currentSoldier.TrainingRemainingTime;
        // For example, 3725 seconds gives 1 h, 2 min and 5 s and shows "1:02:05", while 125
        // seconds shows "02:05".
        int hour = remainingTime / 3600;
        int min = (remainingTime % 3600) / 60;
        int sec = remainingTime % 60;
        if(hour > 0)
        {
            timerLabel.text = string.Format("{0}:{1:00}:{2:00}", hour, min, sec);
        }
        else
        {
            timerLabel.text = string.Format("{0:00}:{1:00}", min, sec);
        }
    }

    private void UpdateCostLabel()
    {
        if(currentSoldier != null)
        {
            speedUpCostLabel.text = currentSoldier.InstantFinishDiamondCost.ToString();
            // Turns red when the player has fewer diamonds than the instant-finish cost and
            // otherwise goes back to the cached colour.
            if(GameSystem.GetResourceCount(ResourceId.Diamond) < currentSoldier.InstantFinishDiamondCost)
            {
                speedUpCostLabel.color = Color.red;
            }
            else
            {
                speedUpCostLabel.color = yuanbaoCostLabelColor;
            }
        }
    }

    private void UpdateButtonInfo()
    {
        if(currentSoldier != null)
        {
            // While training, the normal train sprite stays visible without its label and the
            // speed-up label, icon and cost appear.
            if(currentSoldier.IsTraining)
            {
                buttonTrainLabel.gameObject.SetActive(false);
                buttonTrainGreyLabel.gameObject.SetActive(false);
                buttonTrainSprite.gameObject.SetActive(true);
                buttonTrainGreySprite.gameObject.SetActive(false);

                buttonSpeedUpLabel.gameObject.SetActive(true);
                speedUpIcon.gameObject.SetActive(true);
                speedUpCostLabel.gameObject.SetActive(true);
            }
            else
            {
                // When the idle soldier is capped by the barracks level or by its own maximum, the
                // grey button is shown instead.
                if(!CheckSoldierLevel())
                {
                    buttonTrainGreyLabel.gameObject.SetActive(true);
                    buttonTrainLabel.gameObject.SetActive(false);
                    buttonTrainGreySprite.gameObject.SetActive(true);
                    buttonTrainSprite.gameObject.SetActive(false);
                }
                else
                {
                    buttonTrainGreyLabel.gameObject.SetActive(false);
                    buttonTrainLabel.gameObject.SetActive(true);
                    buttonTrainGreySprite.gameObject.SetActive(false);
                    buttonTrainSprite.gameObject.SetActive(true);
                }

                buttonSpeedUpLabel.gameObject.SetActive(false);
                speedUpIcon.gameObject.SetActive(false);
                speedUpCostLabel.gameObject.SetActive(false);
            }
        }
    }

    private void OnTrainStart()
    {
        if(currentSoldier != null)
        {
            // Event-driven counterpart of the training branch of UpdateResources, swapping the
            // cost area for the progress slider.
            resourceContent.SetActive(false);
            sliderContent.SetActive(true);
            UpdateButtonInfo();
            // Starts the per-frame timer and diamond-cost refresh; OnTrainFinish removes them.
            UpdateFunc += UpdateSlider;
            UpdateFunc += UpdateCostLabel;
        }
    }

    private void OnTrainFinish()
    {
        if(currentSoldier != null)
        {
            resourceContent.SetActive(true);
            sliderContent.SetActive(false);
            UpdateButtonInfo();
            // Stops the per-frame refresh once training ends.
            UpdateFunc -= UpdateSlider;
            UpdateFunc -= UpdateCostLabel;
        }
    }

    private bool CheckSoldierLevel()
    {
        // True only while the soldier is below both the barracks level and its own maximum; the
        // caller must ensure currentSoldier is not null.
        return currentSoldier.Level < GameSystem.Buildings[BuildingId.ArmyTrainHouse].Level
            && currentSoldier.Level < currentSoldier.MaxSoldierLevel;
    }

    public void ButtonUpgradeOnClick()
    {
        if(currentSoldier != null)
        {
            // A training soldier's button acts as instant finish and spends diamonds.
            if(currentSoldier.IsTraining)
            {
                if(GameSystem.Resources[ResourceId.Diamond].ResourceCount >= currentSoldier.InstantFinishDiamondCost)
                {
                    SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_soldier_confirm);
                    currentSoldier.InstantFinishTraining();
                }
                else
                {
                    // With too few diamonds, a dialog offers a jump to the recharge page.
                    UISystem.ShowDialog(LocalizationTool.GetText("diamond_not_enough"), null, ConfirmStyle.Yes, XiaoChanStyle.naughty, RechargeUI.JumpToRechargeUI, null, LocalizationTool.GetText("jump_to"), string.Empty, true);
                }
            }
            else
            {
                // An idle soldier that fails the level check gets no response from the button.
                if(CheckSoldierLevel())
                {
                    bool resourceEnough = true;
                    Resource diffResource = null;
                    for(int i = 0; i < currentSoldier.CurrentArmyTrainData.ConsumeResourceList.Count; i ++)
                    {
                        // Uses the same reduced, rounded-up amount that UpdateResources displays,
                        // so the check matches the cost shown.
                        int resourceCount = Mathf.CeilToInt(currentSoldier.CurrentArmyTrainData.ConsumeResourceList[i].d2 * (1f - GameSystem.Buildings[BuildingId.ArmyTrainHouse].HeroImpact / 1000f));
                        if(GameSystem.Resources[(ResourceId)currentSoldier.CurrentArmyTrainData.ConsumeResourceList[i].d1].ResourceCount < resourceCount)
                        {
                            resourceEnough = false;
                            diffResource = GameSystem.Resources[(ResourceId)currentSoldier.CurrentArmyTrainData.ConsumeResourceList[i].d1];
                            // Stops at the first short resource, and only that one is named in the
                            // dialog.
                            break;
                        }
                    }

                    if(resourceEnough)
                    {
                        currentSoldier.StartTraining();
                        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_soldier_confirm);
                    }
                    else
                    {
                        // Names the short resource and offers a jump to the market.
                        string text = string.Format(LocalizationTool.GetText("resource_not_enough"), diffResource.NameText);
						UISystem.ShowDialog(text, null, ConfirmStyle.Yes, XiaoChanStyle.naughty, MarketUI.JumpToMarket, null, LocalizationTool.GetText("jump_to"), string.Empty, true);
                        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
                    }
                }
            }
        }
    }

    public void SoldierImageOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        // A soldier cannot be swapped while training; otherwise the choosing page opens.
        if(currentSoldier != null && currentSoldier.IsTraining)
        {
            UISystem.ShowDialog(LocalizationTool.GetText("current_army_is_training"), null, ConfirmStyle.NoButton, XiaoChanStyle.naughty, null, null, string.Empty, string.Empty, true);
        }
        else
        {
            UISystem.Instance.armyTrainChoosingUI.EnterMeFromArmyTrain();
        }
    }

    public void ButtonCloseOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        SetPageVisible(false);
    }

    public void ArmyTrainHelpOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        UISystem.ShowHelpTipDialog(LocalizationTool.GetText("help_tip_army_train"), LocalizationTool.GetText("help_title_army_train"));
    }
}

/*
 * Drives one entry in the hero-choosing list. The entry is bound to a HeroChoosingIntermediate and
 * draws its hero's portrait, name, level, state, skills and one of three stat panels, and it
 * handles taps on its token. Assigning HeroChoosingIntermediate moves event subscriptions from the
 * old hero to the new one and then calls UpdateAll, so hero events and the choosing UI's
 * storage-changed event keep the entry current afterwards. RenewSortType reads the choosing UI's
 * storage type and swaps in two delegates, one that draws the stat panel and one that handles
 * token taps, so one prefab serves every selection screen. Hero, storage and tutorial state live
 * elsewhere; this class reads them and forwards selections to heroChoosingUI.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

/// <summary>
/// 本腳本為 ListItem 之 Script
/// </summary>
public class HeroChoosingItem : MonoBehaviour
{
    public UITexture heroImageTexture;

    public UILabel heroNameLable;

    public UISprite heroSlotSprite;

    public UILabel heroLevelLabel1;

    public UILabel heroLevelLabel2;

    public UISprite heroSlotOutlineSprite;

    public GameObject evoOnceContent;

    public GameObject evoTwiceContent;

    /// <summary>
    /// UpdateHeroImage gives every sprite in this array, and in the twice-evolved array below, the
    /// same decoration name for the hero's quality.
    /// </summary>
    public UISprite[] evoOnceSpriteArray;

    public UISprite[] evoTwiceSpriteArray;

    public UISprite evoBackgroundSprite;

    /// <summary>
    /// content1
    /// </summary>
    public UILabel propertyNameLabel1;

    public UILabel propertyValueLabel1;

    public UILabel propertyNameLabel2;

    public UILabel propertyValueLabel2;

    public UILabel heroStateValueLabel;

    public UISprite tokenSprite;

    /// <summary>
    /// main
    /// </summary>
    public UISprite backgroundSprite;

    public GameObject content1;

    public GameObject content2;

    public GameObject content3;

    /// <summary>
    /// content2
    /// </summary>
    public UILabel content2NameLabel1;

    public UILabel content2ValueLabel1;

    public UILabel content2NameLabel2;

    public UILabel content2ValueLabel2;

    public UILabel content2NameLabel3;

    public UILabel content2ValueLabel3;

    public GameObject content2Cover;

    /// <summary>
    /// content3
    /// </summary>
    public UILabel content3LevelLabel;

    public UILabel content3HeroSoulCountLabel;

    public UILabel content3LeftTimeLabel;

    public UILabel content3NoBuffLabel;

    public UILabel content3SacrificeNameLabel;

    public UISprite content3SacrificeBackgroundSprite;

    /// <summary>
    /// UpdateHeroSkill indexes this list by skill position, so it must hold at least as many items
    /// as any hero has skills; items past the hero's skill count are hidden.
    /// </summary>
    public List<HeroSkillItem> heroSkillItemList = new List<HeroSkillItem>();

    /// <summary>
    /// Draws the stat panel for the current storage type. Awake sets it to
    /// UpdateSortPropertyByNull, RenewSortType replaces it, and UpdateSortProperty is the only
    /// method that invokes it.
    /// </summary>
    private Action updateSortPropertyAction;

    /// <summary>
    /// 按 token （武將小圖示上左上角白色方格）後會觸發之行為
    /// 在五個不同介面會有五個不同行為
    /// 類似委派的設計
    /// </summary>
    private Action tokenOnClickAction = delegate { };

    private HeroChoosingIntermediate heroChoosingIntermediate;

    public HeroChoosingIntermediate HeroChoosingIntermediate
    {
        get { return heroChoosingIntermediate; }
        set
        {
            // Detaches every handler from the old hero, its intermediate and the choosing UI
            // before swapping. An entry reused for another hero then stops reacting to the old
            // one, and assigning the same value again does not add each handler twice.
            if (heroChoosingIntermediate != null && heroChoosingIntermediate.Hero != null)
            {
                heroChoosingIntermediate.Hero.Event_LevelChanged -= UpdateSortProperty;
                heroChoosingIntermediate.Hero.Event_FinalPropertyChanged -= UpdateSortProperty;
                heroChoosingIntermediate.Hero.Event_StateChanged -= UpdateHeroState;
                heroChoosingIntermediate.Hero.Event_LevelChanged -= UpdateHeroLevel;
                heroChoosingIntermediate.Hero.Event_ELevelChanged -= UpdateHeroName;
                heroChoosingIntermediate.Event_SelectedState_Changed -= UpdateSelectedState;

                UISystem.Instance.heroChoosingUI.Event_IHeroStorage_Changed -= RenewSortType;
                UISystem.Instance.heroChoosingUI.Event_IHeroStorage_Changed -= UpdateHeroStateColor;
                UISystem.Instance.heroChoosingUI.Event_IHeroStorage_Changed -= ResetAnimation;
            }

            heroChoosingIntermediate = value;

            // Handlers are attached and the entry redrawn only when the new intermediate carries a
            // hero; assigning null, or an intermediate without a hero, leaves the entry detached
            // and showing its old content.
            if (heroChoosingIntermediate != null && heroChoosingIntermediate.Hero != null)
            {
                heroChoosingIntermediate.Hero.Event_LevelChanged += UpdateSortProperty;
                heroChoosingIntermediate.Hero.Event_FinalPropertyChanged += UpdateSortProperty;
                heroChoosingIntermediate.Hero.Event_StateChanged += UpdateHeroState;
                heroChoosingIntermediate.Hero.Event_LevelChanged += UpdateHeroLevel;
                heroChoosingIntermediate.Hero.Event_ELevelChanged += UpdateHeroName;
                heroChoosingIntermediate.Event_SelectedState_Changed += UpdateSelectedState;

                // These three handlers run in the order added on each storage change: delegates
                // and SortType first, then the state color, then the entry tween restarted.
                UISystem.Instance.heroChoosingUI.Event_IHeroStorage_Changed += RenewSortType;
                UISystem.Instance.heroChoosingUI.Event_IHeroStorage_Changed += UpdateHeroStateColor;
                UISystem.Instance.heroChoosingUI.Event_IHeroStorage_Changed += ResetAnimation;

                // The events only report later changes, so the current values are drawn once here.
                UpdateAll();
            }
        }
    }

    void Awake()
    {
        // Gives UpdateSortProperty a target before RenewSortType first runs; this default draws
        // the placeholder panel.
        updateSortPropertyAction = UpdateSortPropertyByNull;
    }

    /// <summary>
    /// 更新武將圖片
    /// </summary>
    public void UpdateHeroImage()
    {
        ArtResManager.LoadHeroImage(this.HeroChoosingIntermediate.Hero.SpriteNameText, heroImageTexture, true, 1f);
        // Quality indexes the constant arrays from 1, so quality 1 uses entry 0 and quality 4 uses
        // entry 3; a quality of 0, or one past the array length, throws.
        heroSlotOutlineSprite.spriteName = Constant.qualityOutlineSpriteNameArray[this.HeroChoosingIntermediate.Hero.HeroData.Quality - 1];

        // ELevel 1 and 2 each show their own decoration set over the shared background; any other
        // value hides all three objects.
        if (this.HeroChoosingIntermediate.Hero.ELevel == 1)
        {
            evoBackgroundSprite.gameObject.SetActive(true);
            evoOnceContent.SetActive(true);
            evoTwiceContent.SetActive(false);
            for (int i = 0; i < evoOnceSpriteArray.Length; i++)
            {
                evoOnceSpriteArray[i].spriteName = Constant.evolutionOnceDecorationSpriteNameArray[this.HeroChoosingIntermediate.Hero.HeroData.Quality - 1];
            }
        }
        else if (this.HeroChoosingIntermediate.Hero.ELevel == 2)
        {
            evoBackgroundSprite.gameObject.SetActive(true);
            evoOnceContent.SetActive(false);
            evoTwiceContent.SetActive(true);
            for (int i = 0; i < evoTwiceSpriteArray.Length; i++)
            {
                evoTwiceSpriteArray[i].spriteName = Constant.evolutionTwiceDexorationSpriteNameArray[this.HeroChoosingIntermediate.Hero.HeroData.Quality - 1];
            }
        }
        else
        {
            evoBackgroundSprite.gameObject.SetActive(false);
            evoOnceContent.SetActive(false);
            evoTwiceContent.SetActive(false);
        }
    }

    /// <summary>
    /// The overloads taking a Hero only match the hero events' signature; they ignore the argument
    /// and redraw from the bound hero.
    /// </summary>
    public void UpdateHeroName(Hero a)
    {
        UpdateHeroName();
    }

    public void UpdateHeroName()
    {
        heroNameLable.text = this.HeroChoosingIntermediate.Hero.NameText;
    }

    public void UpdateHeroState()
    {
        // On the family fight team screen, a hero already used by that team gets the already-used
        // text, and this overrides every other state text.
        if (UISystem.Instance.heroChoosingUI.IHeroStorage.HeroStorageType == HeroStorageType.familyFightTeam)
        {
            // The cast assumes that a storage reporting familyFightTeam is a
            // FamilyFightTeamHeroStorage; otherwise the result is null and the next line throws.
            FamilyFightTeamHeroStorage familyFightTeamHeroStage = UISystem.Instance.heroChoosingUI.IHeroStorage as FamilyFightTeamHeroStorage;

            if (familyFightTeamHeroStage.usedHeroDcit.ContainsKey(this.HeroChoosingIntermediate.Hero.Id))
            {
                heroStateValueLabel.text = LocalizationTool.GetText("hero_already_used");
                return;
            }
        }

        // A free hero shows its own state text and a busy hero shows where it is; a busy hero with
        // no storage keeps whatever text the label already had.
        if (this.HeroChoosingIntermediate.Hero.State == HeroState.Free)
        {
            heroStateValueLabel.text = this.HeroChoosingIntermediate.Hero.StateText;
        }
        else if (this.HeroChoosingIntermediate.Hero.IHeroStorage != null)
        {
            switch (this.HeroChoosingIntermediate.Hero.IHeroStorage.HeroStorageType)
            {
                case HeroStorageType.building:
                    // The storage Id is cast to BuildingId or SoldierId, so these storage types
                    // must carry an Id that is a key in the matching GameSystem table.
                    heroStateValueLabel.text = GameSystem.Buildings[(BuildingId)this.HeroChoosingIntermediate.Hero.IHeroStorage.Id].NameText;
                    break;

                case HeroStorageType.invadeSoldier:
                    heroStateValueLabel.text = GameSystem.Soldiers[(SoldierId)this.HeroChoosingIntermediate.Hero.IHeroStorage.Id].NameText;
                    break;

                case HeroStorageType.familyTeam:
                    // The text is looked up by "hero_state_" plus the state's integer value; for
                    // example, a state whose value is 3 reads the key "hero_state_3".
                    heroStateValueLabel.text = LocalizationTool.GetText("hero_state_" + Convert.ToInt32(this.HeroChoosingIntermediate.Hero.State));
                    break;

                case HeroStorageType.attackCityPreparedSoldier:
                    // Heroes prepared for attacking a city get the state text, a space, then the
                    // soldier's name.
                    heroStateValueLabel.text = LocalizationTool.GetText("hero_state_" + Convert.ToInt32(this.HeroChoosingIntermediate.Hero.State)) + " " + GameSystem.Soldiers[(SoldierId)this.HeroChoosingIntermediate.Hero.IHeroStorage.Id].NameText;
                    break;

                case HeroStorageType.attackCityDispatchedSoldier:
                    heroStateValueLabel.text = LocalizationTool.GetText("hero_state_" + Convert.ToInt32(this.HeroChoosingIntermediate.Hero.State));
                    break;

                default:
                    // Storage types not listed above show this fixed string, which does not go
                    // through LocalizationTool.
                    heroStateValueLabel.text = "失联中";
                    break;
            }
        }
    }

    /// <summary>
    /// UpdateAll calls this with the choosing UI's current storage, and every storage change calls
    /// it with the new one.
    /// </summary>
    public void UpdateHeroStateColor(IHeroStorage whichStorage)
    {
        // 更新此武將是不是在該隊伍上用過
        if (UISystem.Instance.heroChoosingUI.IHeroStorage.HeroStorageType == HeroStorageType.familyFightTeam)
        {
            FamilyFightTeamHeroStorage familyFightTeamHeroStage = UISystem.Instance.heroChoosingUI.IHeroStorage as FamilyFightTeamHeroStorage;

            if (familyFightTeamHeroStage.usedHeroDcit.ContainsKey(this.HeroChoosingIntermediate.Hero.Id))
            {
                // Used heroes take the same orange-brown as heroes held by another storage, and
                // the method returns here.
                heroStateValueLabel.color = Constant.ColorByteToFloat(156, 88, 26, 255);
                return;
            }
        }

        // 更新武將先前狀態是否於此種隊伍中，是的話顯示綠字，不是則顯示橙字
        if (this.HeroChoosingIntermediate.Hero.IHeroStorage == whichStorage)
        {
            // Tested in order: a hero already in the storage being filled gets this dark green, a
            // hero in no storage gets the brighter green, and one in any other storage gets
            // orange-brown.
            heroStateValueLabel.color = new Color(0.03137255f, 0.29412f, 0.054902f);
        }
        else if (this.HeroChoosingIntermediate.Hero.IHeroStorage == null)
        {
            heroStateValueLabel.color = Constant.ColorByteToFloat(31, 203, 35, 255);
        }
        else
        {
            heroStateValueLabel.color = Constant.ColorByteToFloat(156, 88, 26, 255);
        }
    }

    public void UpdateHeroState(Hero whichHero)
    {
        UpdateHeroState();
    }

    public void UpdateSelectedState()
    {
        // Selecting shows the token mark, turns the background to half-transparent white and tints
        // the slot pink; deselecting hides the mark, turns the background to half-transparent
        // black and greys the slot.
        if (this.HeroChoosingIntermediate.IsSelected)
        {
			tokenSprite.gameObject.SetActive (true);
            backgroundSprite.color = new Color(1.0f, 1.0f, 1.0f, 0.5f);
            heroSlotSprite.color = new Color(0.9216f, 0.2549f, 0.4353f, 0.9f);
        }
        else
        {
			tokenSprite.gameObject.SetActive (false);
            backgroundSprite.color = new Color(0f, 0f, 0f, 0.5f);
            heroSlotSprite.color = new Color(0.8f, 0.8f, 0.8f, 0.9f);
        }
    }

    public void UpdateSortProperty()
    {
        // Runs whichever panel method RenewSortType last installed; level changes and
        // final-property changes both arrive here.
        updateSortPropertyAction();
    }

    public void UpdateSortProperty(Hero whichHero)
    {
        UpdateSortProperty();
    }

    public void UpdateHeroSkill()
    {
        // count carries over from the first loop into the second. With 2 skills and 4 items, items
        // 0 and 1 receive skills and items 2 and 3 are hidden; with no hero, all four are hidden.
        int count = 0;

        if (this.HeroChoosingIntermediate.Hero != null)
        {
            for (; count < this.HeroChoosingIntermediate.Hero.heroSkillList.Count; count++)
            {
                heroSkillItemList[count].gameObject.SetActive(true);
                heroSkillItemList[count].HeroSkill = this.HeroChoosingIntermediate.Hero.heroSkillList[count];
            }
        }

        for (; count < heroSkillItemList.Count; count++)
        {
            heroSkillItemList[count].gameObject.SetActive(false);
        }
    }

    public void UpdateHeroSkill(Hero whichHero)
    {
        UpdateHeroSkill();
    }

    public void UpdateHeroLevel()
    {
        // All three level labels share the "level_" format, with the level as its only argument.
        heroLevelLabel1.text = string.Format(LocalizationTool.GetText("level_"), this.HeroChoosingIntermediate.Hero.Level.ToString());
        heroLevelLabel2.text = string.Format(LocalizationTool.GetText("level_"), this.HeroChoosingIntermediate.Hero.Level.ToString());
        content3LevelLabel.text = string.Format(LocalizationTool.GetText("level_"), this.HeroChoosingIntermediate.Hero.Level.ToString());
    }

    public void UpdateHeroLevel(Hero whichHero)
    {
        UpdateHeroLevel();
    }

    public void UpdateAll()
    {
        // RenewSortType runs first so the panel delegate and the token handler match the current
        // storage before UpdateSortProperty uses them.
        RenewSortType(UISystem.Instance.heroChoosingUI.IHeroStorage);
        UpdateHeroStateColor(UISystem.Instance.heroChoosingUI.IHeroStorage);
        UpdateHeroImage();
        UpdateHeroName();
        UpdateHeroLevel();
        UpdateHeroState();
        UpdateSelectedState();
        UpdateSortProperty();
        UpdateHeroSkill();
    }

    /// <summary>
    /// Plays the press sound, then runs the handler installed by RenewSortType; until that runs,
    /// the handler is the empty delegate and a tap only makes a sound.
    /// </summary>
    public void TokenOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        this.tokenOnClickAction();
    }

    void HandlerTokenOnClickForMultiSelection()
    {
        DoAnimation();

        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);

        // Asks the choosing UI to set the opposite of the current selection; when it returns
        // false, nothing further happens.
        if (UISystem.Instance.heroChoosingUI.TrySelectOneMoreHero(this.HeroChoosingIntermediate, !this.HeroChoosingIntermediate.IsSelected))
        {
            // IsSelected is read after the call, so it reflects whatever the call left. The
            // tutorial advances only when the hero ends up selected while the tutorial is on its
            // choose-hero step.
            if (this.HeroChoosingIntermediate.IsSelected && TutorialManager.CurrentIndex == TutorialManager.Index_ChooseHero)
            {
                TutorialManager.NextStep();
            }
        }
    }

    private void HandlerTokenOnClickForTrainingSelection()
    {
        // Heroes below HERO_START_TRAIN_LEVEL get a dialog whose confirm button calls
        // JumpToHeroDetail. Heroes held by a family team get a dialog with no button. Every other
        // hero goes to SelectHeroForTraining.
        if (this.HeroChoosingIntermediate.Hero.Level < Constant.HERO_START_TRAIN_LEVEL)
        {
            UISystem.ShowDialog(LocalizationTool.GetText("hero_level_not_enough"), null, ConfirmStyle.Yes, XiaoChanStyle.naughty, JumpToHeroDetail, null, LocalizationTool.GetText("go_to_level_up"), string.Empty, true);
        }
        else if (this.HeroChoosingIntermediate.Hero.IHeroStorage != null && this.HeroChoosingIntermediate.Hero.IHeroStorage.HeroStorageType == HeroStorageType.familyTeam)
        {
            UISystem.ShowDialog(LocalizationTool.GetText("hero_in_team_not_train"), null, ConfirmStyle.NoButton, XiaoChanStyle.normal, null, null, string.Empty, string.Empty, true);
        }
        else
        {
            UISystem.Instance.heroChoosingUI.SelectHeroForTraining(this.HeroChoosingIntermediate.Hero);
        }
    }

    private void HandlerTokenOnClickForAltarSelection()
    {
        // Quality 1 and 2 are refused; quality 3 and up can be picked for the altar unless the
        // hero is held by a family team.
        if (this.HeroChoosingIntermediate.Hero.HeroData.Quality < 3)
        {
            UISystem.ShowDialog(LocalizationTool.GetText("hero_quality_not_enough"), null, ConfirmStyle.NoButton, XiaoChanStyle.naughty, null, null, string.Empty, string.Empty, true);
        }
        else if (this.HeroChoosingIntermediate.Hero.IHeroStorage != null && this.HeroChoosingIntermediate.Hero.IHeroStorage.HeroStorageType == HeroStorageType.familyTeam)
        {
            UISystem.ShowDialog(LocalizationTool.GetText("hero_in_team_not_train"), null, ConfirmStyle.NoButton, XiaoChanStyle.normal, null, null, string.Empty, string.Empty, true);
        }
        else
        {
            UISystem.Instance.heroChoosingUI.SelectHeroForAltar(this.HeroChoosingIntermediate.Hero);
        }
    }

    private void HandlerTokenOnClickForFamilyTeamSelection()
    {
        // Free heroes are always forwarded. Among busy heroes, those attack-city-prepared,
        // team-idle, in an army or in a building are also forwarded. Heroes with a team in process
        // or finished get a refusal dialog, and any other state is ignored without feedback.
        if (this.HeroChoosingIntermediate.Hero.State != HeroState.Free)
        {
            if (this.HeroChoosingIntermediate.Hero.State == HeroState.Free ||
                this.HeroChoosingIntermediate.Hero.State == HeroState.AttackCityPrepared ||
                this.HeroChoosingIntermediate.Hero.State == HeroState.FamilyTeamIdle ||
                this.HeroChoosingIntermediate.Hero.State == HeroState.InArmy ||
                this.HeroChoosingIntermediate.Hero.State == HeroState.InBuilding)
            {
                UISystem.Instance.heroChoosingUI.SelectHeroForFamilyTeam(this.HeroChoosingIntermediate);
            }
            else
            {
                if (this.HeroChoosingIntermediate.Hero.State == HeroState.FamilyTeamProcess)
                {
                    UISystem.ShowDialog(LocalizationTool.GetText("hero_in_team_process_not_select"), null, ConfirmStyle.NoButton, XiaoChanStyle.normal, null, null, string.Empty, string.Empty, true);
                    return;
                }
                else if (this.HeroChoosingIntermediate.Hero.State == HeroState.FamilyTeamFinished)
                {
                    UISystem.ShowDialog(LocalizationTool.GetText("hero_in_team_finished_not_select"), null, ConfirmStyle.NoButton, XiaoChanStyle.normal, null, null, string.Empty, string.Empty, true);
                    return;
                }
            }
        }
        else
        {
            UISystem.Instance.heroChoosingUI.SelectHeroForFamilyTeam(this.HeroChoosingIntermediate);
        }
    }

    private void JumpToHeroDetail(bool flag)
    {
        // flag is the dialog's answer, and only a confirm acts. It opens the hero screen, then
        // calls the heroUI button method matching the hero's quality (1 to ButtonOnClick_C, 2 to
        // _B, 3 to _A, 4 to _S); any other quality calls none of them.
        if (flag)
        {
            UISystem.Instance.mainUI.ButtonHeroOnClick();
            switch (this.HeroChoosingIntermediate.Hero.HeroData.Quality)
            {
                case 1:
                    UISystem.Instance.heroUI.ButtonOnClick_C();
                    break;

                case 2:
                    UISystem.Instance.heroUI.ButtonOnClick_B();
                    break;

                case 3:
                    UISystem.Instance.heroUI.ButtonOnClick_A();
                    break;

                case 4:
                    UISystem.Instance.heroUI.ButtonOnClick_S();
                    break;
            }
            // HeroList is read after that button call, so the detail page gets the list as the
            // call left it.
            UISystem.Instance.heroDetailUI.SetContent(UISystem.Instance.heroUI.HeroList, this.HeroChoosingIntermediate.Hero);
            UISystem.Instance.heroDetailUI.SetPageVisible(true, 0, 0);
        }
    }

    /// <summary>
    /// 播放按下武將 Icon 左上角之小方格動畫
    /// </summary>
    private void DoAnimation()
    {
        // Plays the TweenScale on this object forward from its start; if the object has no
        // TweenScale, GetComponent returns null and this throws.
        TweenScale tween = GetComponent<TweenScale>();
        tween.ResetToBeginning();
        tween.PlayForward();
    }

    /// <summary>
    /// 武將選擇列表每次開啟均重跑一次動畫
    /// </summary>
    private void ResetAnimation(IHeroStorage whichStorage)
    {
        // Unlike DoAnimation, this only rewinds and re-enables the tween, so it replays from its
        // start on following frames; it runs on each storage change.
        TweenScale tween = GetComponent<TweenScale>();
        tween.ResetToBeginning();
        tween.enabled = true;
    }

    public void RenewSortType(IHeroStorage whichStorage)
    {
        // A null storage changes only SortType and leaves both delegates as they were.
        if (whichStorage != null)
        {
            // Three soldier-style types and heroGroup share the leadership panel with
            // multi-selection, building uses the wisdom panel with multi-selection, and training,
            // altar and familyTeam each get their own panel and handler.
            switch (whichStorage.HeroStorageType)
            {
                case HeroStorageType.invadeSoldier:
                case HeroStorageType.attackCityPreparedSoldier:
                case HeroStorageType.familyFightTeam:
                    updateSortPropertyAction = UpdateSortPropertyByLeadership;
                    tokenOnClickAction = HandlerTokenOnClickForMultiSelection;
                    this.SortType = SortType.ByLeadership;
                    break;

                case HeroStorageType.building:
                    updateSortPropertyAction = UpdateSortPropertyByWisdom;
                    tokenOnClickAction = HandlerTokenOnClickForMultiSelection;
                    this.SortType = SortType.ByWisdom;
                    break;

                case HeroStorageType.training:
                    updateSortPropertyAction = UpdateSortPropertyByAll;
                    tokenOnClickAction = HandlerTokenOnClickForTrainingSelection;
                    this.SortType = SortType.ByAll;
                    break;

                case HeroStorageType.altar:
                    updateSortPropertyAction = UpdateSortPropertyByAltar;
                    tokenOnClickAction = HandlerTokenOnClickForAltarSelection;
                    this.SortType = SortType.ByAll;
                    break;

                case HeroStorageType.familyTeam:
                    updateSortPropertyAction = UpdateSortPropertyByFamily;
                    tokenOnClickAction = HandlerTokenOnClickForFamilyTeamSelection;
                    this.SortType = SortType.ByAll;
                    break;

                case HeroStorageType.heroGroup:
                    updateSortPropertyAction = UpdateSortPropertyByLeadership;
                    tokenOnClickAction = HandlerTokenOnClickForMultiSelection;
                    this.SortType = SortType.ByLeadership;
                    break;

                // Storage types not listed get the placeholder panel and a token handler that does
                // nothing.
                default:
                    updateSortPropertyAction = UpdateSortPropertyByNull;
                    tokenOnClickAction = delegate { };
                    this.SortType = SortType.ByForce;
                    break;
            }
        }
        else
        {
            this.SortType = SortType.ByForce;
        }
    }

    private SortType sortType;

    public SortType SortType { get { return sortType; } set { sortType = value; } }

    /// <summary>
    /// Opens the hero description dialog; this is separate from the token tap handled by
    /// TokenOnClick.
    /// </summary>
    public void HeroIconOnClick()
    {
        UISystem.ShowHeroDescDialog(this.HeroChoosingIntermediate.Hero);
    }

    /// <summary>
    /// Shows force alone in the first panel; the second label pair keeps whatever visibility an
    /// earlier panel gave it.
    /// </summary>
    private void UpdateSortPropertyByForce()
    {
        content1.SetActive(true);
        content2.SetActive(false);
        content3.SetActive(false);
        propertyNameLabel1.text = LocalizationTool.GetText("force");
        propertyValueLabel1.text = this.HeroChoosingIntermediate.Hero.FinalForce.ToString();

    }

    private void UpdateSortPropertyByLeadership()
    {
        content1.SetActive(true);
        content2.SetActive(false);
        content3.SetActive(false);
        // The wisdom and placeholder panels hide the second pair, so it is switched back on here
        // for force.
        propertyNameLabel2.gameObject.SetActive(true);
        propertyValueLabel2.gameObject.SetActive(true);
        propertyNameLabel1.text = LocalizationTool.GetText("leadership");
        propertyValueLabel1.text = this.HeroChoosingIntermediate.Hero.FinalLeadership.ToString();
        propertyNameLabel2.text = LocalizationTool.GetText("force");
        propertyValueLabel2.text = this.HeroChoosingIntermediate.Hero.FinalForce.ToString();
    }

    private void UpdateSortPropertyByWisdom()
    {
        content1.SetActive(true);
        content2.SetActive(false);
        content3.SetActive(false);
        propertyNameLabel2.gameObject.SetActive(false);
        propertyValueLabel2.gameObject.SetActive(false);
        propertyNameLabel1.text = LocalizationTool.GetText("wisdom");
        propertyValueLabel1.text = this.HeroChoosingIntermediate.Hero.FinalWisdom.ToString();
    }

    private void UpdateSortPropertyByAll()
    {
        content1.SetActive(false);
        content2.SetActive(true);
        content3.SetActive(false);
        content2NameLabel1.text = LocalizationTool.GetText("force");
        // The base value shows in red and the training bonus in green with a plus. With base 80
        // and bonus 5 the text is [aa0000]80[-][00aa00]+5[-]; a bonus of 0 or less leaves the
        // green part empty.
        content2ValueLabel1.text = string.Format("[aa0000]{0}[-][00aa00]{1}[-]", this.HeroChoosingIntermediate.Hero.BaseForce, this.HeroChoosingIntermediate.Hero.TrainForce <= 0 ? string.Empty : "+" + this.HeroChoosingIntermediate.Hero.TrainForce);
        content2NameLabel2.text = LocalizationTool.GetText("wisdom");
        content2ValueLabel2.text = string.Format("[aa0000]{0}[-][00aa00]{1}[-]", this.HeroChoosingIntermediate.Hero.BaseWisdom, this.HeroChoosingIntermediate.Hero.TrainWisdom <= 0 ? string.Empty : "+" + this.HeroChoosingIntermediate.Hero.TrainWisdom);
        content2NameLabel3.text = LocalizationTool.GetText("leadership");
        content2ValueLabel3.text = string.Format("[aa0000]{0}[-][00aa00]{1}[-]", this.HeroChoosingIntermediate.Hero.BaseLeadership, this.HeroChoosingIntermediate.Hero.TrainLeadership <= 0 ? string.Empty : "+" + this.HeroChoosingIntermediate.Hero.TrainLeadership);

        // The cover sits over the panel for heroes below the training level, matching the level
        // check in HandlerTokenOnClickForTrainingSelection.
        if (this.HeroChoosingIntermediate.Hero.Level < Constant.HERO_START_TRAIN_LEVEL)
        {
            content2Cover.SetActive(true);
        }
        else
        {
            content2Cover.SetActive(false);
        }
    }

    private void UpdateSortPropertyByAltar()
    {
        content1.SetActive(false);
        content2.SetActive(false);
        // Only the third panel is shown here, although the second panel's labels are filled as
        // well.
        content3.SetActive(true);
        Hero hero = this.HeroChoosingIntermediate.Hero;
        content2NameLabel1.text = LocalizationTool.GetText("force");
        content2ValueLabel1.text = string.Format("[aa0000]{0}[-][00aa00]{1}[-]", hero.BaseForce, hero.TrainForce <= 0 ? string.Empty : "+" + hero.TrainForce);
        content2NameLabel2.text = LocalizationTool.GetText("wisdom");
        content2ValueLabel2.text = string.Format("[aa0000]{0}[-][00aa00]{1}[-]", hero.BaseWisdom, hero.TrainWisdom <= 0 ? string.Empty : "+" + hero.TrainWisdom);
        content2NameLabel3.text = LocalizationTool.GetText("leadership");
        content2ValueLabel3.text = string.Format("[aa0000]{0}[-][00aa00]{1}[-]", hero.BaseLeadership, hero.TrainLeadership <= 0 ? string.Empty : "+" + hero.TrainLeadership);
        content3HeroSoulCountLabel.text = string.Format(LocalizationTool.GetText("hero_soul_count_"), this.HeroChoosingIntermediate.Hero.HeroSoul.Count);
        // With a sacrifice buff, the time-left, name and background are shown and the no-buff
        // label is hidden; without one, only the no-buff label is shown.
        if (this.HeroChoosingIntermediate.Hero.HasSacrificeBuff)
        {
            content3LeftTimeLabel.gameObject.SetActive(true);
            content3SacrificeNameLabel.gameObject.SetActive(true);
            content3SacrificeBackgroundSprite.gameObject.SetActive(true);
            content3NoBuffLabel.gameObject.SetActive(false);
            // Time left is the buff end time minus the current server time, in milliseconds. For
            // example, 90,000,000 ms gives 1 day, 1 hour and 0 minutes, and only days, hours and
            // minutes are printed.
            TimeSpan timeSpan = TimeSpan.FromMilliseconds(hero.SacrifyBuffEndTime - GameSystem.GetCurrentServerTimeLong());
            content3LeftTimeLabel.text = string.Format(LocalizationTool.GetText("sacrifice_buff_left_time_"), string.Format(LocalizationTool.GetText("time_style_ddhhmm_"), timeSpan.Days, timeSpan.Hours, timeSpan.Minutes));
        }
        else
        {
            content3LeftTimeLabel.gameObject.SetActive(false);
            content3SacrificeNameLabel.gameObject.SetActive(false);
            content3SacrificeBackgroundSprite.gameObject.SetActive(false);
            content3NoBuffLabel.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Writes the same stat texts as UpdateSortPropertyByAll, but the cover is always hidden, so no
    /// level gate is drawn on the family team screen.
    /// </summary>
    private void UpdateSortPropertyByFamily()
    {
        content1.SetActive(false);
        content2.SetActive(true);
        content3.SetActive(false);
        propertyNameLabel2.gameObject.SetActive(false);
        propertyValueLabel2.gameObject.SetActive(false);
        content2Cover.SetActive(false);
        content2NameLabel1.text = LocalizationTool.GetText("force");
        content2ValueLabel1.text = string.Format("[aa0000]{0}[-][00aa00]{1}[-]", this.HeroChoosingIntermediate.Hero.BaseForce, this.HeroChoosingIntermediate.Hero.TrainForce <= 0 ? string.Empty : "+" + this.HeroChoosingIntermediate.Hero.TrainForce);
        content2NameLabel2.text = LocalizationTool.GetText("wisdom");
        content2ValueLabel2.text = string.Format("[aa0000]{0}[-][00aa00]{1}[-]", this.HeroChoosingIntermediate.Hero.BaseWisdom, this.HeroChoosingIntermediate.Hero.TrainWisdom <= 0 ? string.Empty : "+" + this.HeroChoosingIntermediate.Hero.TrainWisdom);
        content2NameLabel3.text = LocalizationTool.GetText("leadership");
        content2ValueLabel3.text = string.Format("[aa0000]{0}[-][00aa00]{1}[-]", this.HeroChoosingIntermediate.Hero.BaseLeadership, this.HeroChoosingIntermediate.Hero.TrainLeadership <= 0 ? string.Empty : "+" + this.HeroChoosingIntermediate.Hero.TrainLeadership);
    }

    /// <summary>
    /// Placeholder panel showing the fixed text "Null" and a dash, with the second label pair
    /// hidden.
    /// </summary>
    private void UpdateSortPropertyByNull()
    {
        content1.SetActive(true);
        content2.SetActive(false);
        content3.SetActive(false);
        propertyNameLabel2.gameObject.SetActive(false);
        propertyValueLabel2.gameObject.SetActive(false);
        propertyNameLabel1.text = "Null";
        propertyValueLabel1.text = "-";
    }
}

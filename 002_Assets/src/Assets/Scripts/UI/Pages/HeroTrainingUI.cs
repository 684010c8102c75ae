/*
 * Drives the hero training page. The player picks a hero through the hero-choosing page, picks one
 * of three stats, and pays resources for a chance to add one trained point to that stat. Setting
 * CurrentHero or SelectedProterty re-runs the refresh methods. Those methods share
 * selectedPropertyChangedValue, the cached trained amount of the selected stat, so
 * RenewSelectedProperty must run before UpdateResources and UpdateButtonStyle read it. The chosen
 * hero's events keep the labels current and play the success or failure feedback after a training
 * attempt.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using GOLib.LocalTime.HandlerAbout;
using GOLib.LocalTime.AlarmAbout;
using GOLib.LocalTime;
using System;
using GOLib.Tool;
using SLGSanGuo.DataClass;

public class HeroTrainingUI : BaseUI
{
    #region 字段
    public static HeroTrainingUI instance;

    /// <summary>
    /// Cost slots filled by UpdateResources. It needs at least as many entries as the largest
    /// consume list, because it indexes this list by the consume entry's position.
    /// </summary>
    public List<RequiredResourceItem> requiredResourceItemList = new List<RequiredResourceItem>();

    /// <summary>
    /// Objects shown once a hero is chosen (TogglePage(true)) and hidden in the choose-hero layout.
    /// </summary>
    public List<GameObject> toggleObjectList = new List<GameObject>();
    /// <summary>
    /// Objects shown only in the choose-hero layout; TogglePage always sets them to the opposite of
    /// toggleObjectList.
    /// </summary>
    public List<GameObject> s_toggleObjectList = new List<GameObject>();
    public UILabel titleLabel;// 训练场升级后UI上方显示的文字

    public UISprite heroImageSprite;// 英雄的像素图片
    public UITexture heroImageTexture;// 英雄的全尺寸图片
    public UILabel heroNameLabel;// 英雄的姓名
    public UILabel heroNameShadowLabel;
    public UILabel heroLevelLabel;// 英雄等级,格式"Lv xxx"
    public UILabel tipLabel1;// 提示1，从"tip_1.csv"中随机抽取
    public UILabel tipLabel2;// 提示2，文字“当前最高出战等级为xx”
    public UITexture tipTexture; // 小蝉的图片
    public UISprite tipSprite;// 小蝉的对话框

    public UILabel baseForceLabel;//基础属性-武力
    public UILabel changeForceLabel;//训练增量-武力
    public UILabel rateForceLabel; //训练成功率-武力
    public UISprite selectForceSprite;//选择按钮-武力
    public UILabel warningForceLabel;//警告提示-武力

    public UILabel baseWisdomLabel;//基础属性-智力
    public UILabel changeWisdomLabel;//训练增量-智力
    public UILabel rateWisdomLabel;//训练成功率-智力
    public UISprite selectWisdomSprite;//选择按钮-智力
    public UILabel warningWisdomLabel;//警告提示-智力

    public UILabel baseLeadershipLabel;//基础属性-统率
    public UILabel changeLeadershipLabel;//训练增量-统率
    public UILabel rateLeadershipLabel;//训练成功率-统率
    public UISprite selectLeadershipSprite;//选择按钮-统率
    public UILabel warningLeadershipLabel;//警告提示-统率

    public GameObject resourceContent; // 资源堆
    public UILabel buttonTrainLabel; // 训练按钮的文字
    public UILabel buttonTrainGreyLabel; // 不可训练情况的按钮文字
    public UISprite buttonBackgroundSprite; //按钮
    public UISprite buttonBackgroundGreySprite; // 元宝按钮
    public UISprite xiaoChanNaughtyFaceSprite;//孙小蝉调皮表情

    public TextRiseUpVFX textRiseUpVFX;

    public TweenScale forceTween;
    public TweenScale leadershipTween;
    public TweenScale wisdomTween;

    public Transform helpTransform;

    public GameObject goAltarButtonObject;//祭坛入口
    public UILabel sacrificeTipLabel;//“祭坛”

    private bool isFirstOpen = true;
    private Hero currentHero;       //  当前选择的英雄
    private PropertyType selectedProterty;
    /// <summary>
    /// Trained amount of the selected stat, cached by RenewSelectedProperty; the next training step
    /// is this value + 1.
    /// </summary>
    private int selectedPropertyChangedValue;
    private List<string> tipTextForNormalList = new List<string>();
    private List<string> tipTextForInitialList = new List<string>();
    /// <summary>
    /// Becomes true the first time a hero is set and never goes back to false, so the normal layout
    /// is built only once.
    /// </summary>
    private bool isPageNormal = false;
    private TrainingStorage mTrainingStorage = new TrainingStorage();

    /// <summary>
    /// Storage handed to the hero-choosing page so it knows the choice is for training: it reports
    /// HeroStorageType.training, zero capacity and a null hero list, and its add, remove and sort
    /// members change nothing.
    /// </summary>
    private class TrainingStorage : IHeroStorage
    {

        public int MaxHeroCount
        {
            get { return 0; }
        }

        public IList<Hero> Heros
        {
            get { return null; }
        }

        public HeroStorageType HeroStorageType
        {
            get { return HeroStorageType.training; }
        }

        public int Id
        {
            get { return 0; }
        }

        public void AddHero(Hero whichHero)
        {
        }

        public void RemoveHero(Hero whichHero)
        {
        }

        public void SetHerosToList(List<Hero> whichList)
        {
        }

        public int Sort(Hero a, Hero b)
        {
            return 0;
        }
    }

    #endregion
    /// <summary>
    /// Stat the player is training; each assignment also refreshes the cached value, costs, labels
    /// and button.
    /// </summary>
    public PropertyType SelectedProterty
    {
        get
        {
            return selectedProterty;
        }
        set
        {
            selectedProterty = value;
            // Runs first so the cost and button updates below see the trained amount of the newly
            // selected stat.
            RenewSelectedProperty();
            UpdateResources();
            UpdateProperty();
            UpdateButtonStyle();
        }
    }//记录玩家选中的英雄属性
    /// <summary>
    /// Assigning a hero moves the event subscriptions to it and redraws the whole page; assigning
    /// null keeps the current layout but shows empty placeholders.
    /// </summary>
    public Hero CurrentHero
    {
        get
        {
            return currentHero;
        }
        set
        {
            // The previous hero is unsubscribed first so its stat or level changes no longer
            // redraw this page after another hero is chosen.
            if (currentHero != null)
            {
                currentHero.Event_FinalPropertyChanged -= OnHeroFinalPropertyChange;
                currentHero.Event_LevelChanged -= OnHeroLevelChange;
                currentHero.Event_FinalPropertyUpgraded -= PlayPropertyUpgradedAnimation;
            }
            currentHero = value;
            if (currentHero != null)
            {
                currentHero.Event_FinalPropertyChanged += OnHeroFinalPropertyChange;
                currentHero.Event_LevelChanged += OnHeroLevelChange;
                currentHero.Event_FinalPropertyUpgraded += PlayPropertyUpgradedAnimation;
                TogglePage(true);
            }
            UpdateAll();//刷新英雄、资源、属性显示
        }
    }

    #region 其他函数

    /// <summary>
    /// Registers this page with UISystem and starts hidden, with Xiao Chan's dialog bubble off.
    /// </summary>
    void Start()
    {
        UISystem.Instance.heroTrainingUI = this;
        pageGameObject.SetActive(false);

        tipSprite.gameObject.SetActive(false);

    }

    /// <summary>
    /// Loads tips from numbered localization keys, starting at 1 and stopping at the first missing
    /// key (at most 665 per list), then hooks the events that change the tip text and the
    /// discounted costs.
    /// </summary>
    public void Init()
    {
        for (int i = 1; i < 666; ++i)
        {
            if (LocalizationTool.HasKey("hero_train_tip_" + i))
            {
                tipTextForNormalList.Add(LocalizationTool.GetText("hero_train_tip_" + i));
            }
            else
            {
                break;
            }
        }
        for (int i = 1; i < 666; ++i)
        {
            if (LocalizationTool.HasKey("hero_train_tip_initial_" + i))
            {
                tipTextForInitialList.Add(LocalizationTool.GetText("hero_train_tip_initial_" + i));
            }
            else
            {
                break;
            }
        }


        // The static event fires when the training-house data changes, which can change the stat
        // cap shown in tipLabel2.
        Hero.Event_CurrentHeroTrainData_Changed += UpdateTips;
        ArtResManager.LoadHeroImage(DataManager.GetHeroDatas().dict[3004].Image, tipTexture, true, 1);
        // HeroImpact of the training house drives the cost discount in UpdateResources, so costs
        // are recomputed when it changes.
        GameSystem.Buildings[BuildingId.HeroTrainHouse].Event_ProduceImpact_Changed += UpdateResources;
    }

    // 套界面页面改变状态
    public override void SetPageVisible(bool visible, int popStackCount = 0, int changeVisibleCount = 0)
    {
        // Every time the page is shown, the help tip, layout and altar entry are checked before a
        // full redraw.
        base.SetPageVisible(visible,popStackCount,changeVisibleCount);
        if (visible)
        {
            // The saved flag makes this help dialog appear only the first time the page is ever
            // opened, across sessions.
            if (!OnceHelpTipRecorder.LoadShowState(OnceHelpTipKey.heroTrain))
            {
                OnceHelpTipRecorder.SaveShowState(OnceHelpTipKey.heroTrain, true);
                UISystem.ShowHelpTipOnceDialog(LocalizationTool.GetText("once_help_tip_heroTrain"),
                                               LocalizationTool.GetText("once_help_title_heroTrain"), helpTransform);
            }


            // The first time the page opens in a session, it starts in the choose-hero layout with
            // force selected. ButtonForceOnClick also sets the select sprites and refreshes
            // through SelectedProterty.
            if (isFirstOpen)
            {
                TogglePage(false);
                ButtonForceOnClick();
                isFirstOpen = false;
            }

            UpdateAll();
            // The altar button and the "Altar" hint are exclusive: the button appears once the
            // altar has a level above zero, otherwise the hint label is shown.
            goAltarButtonObject.SetActive(GameSystem.Buildings[BuildingId.Altar].Level > 0);

            sacrificeTipLabel.gameObject.SetActive(GameSystem.Buildings[BuildingId.Altar].Level <= 0);
        }
    }

    /// <summary>
    /// Switches between the choose-hero layout (false) and the normal layout (true). Once the
    /// normal layout is active, further true calls return at once, but false calls still run.
    /// </summary>
    private void TogglePage(bool flag)
    {
        if ((flag == true) && (isPageNormal == true))
        {
            return;
        }
        for (int i = 0; i < toggleObjectList.Count; i++)
        {
            toggleObjectList[i].SetActive(flag);
        }
        for (int i = 0; i < s_toggleObjectList.Count; i++)
        {
            s_toggleObjectList[i].SetActive(!flag);
        }

        if (!flag)
        {
            heroNameLabel.text = LocalizationTool.GetText("choose_hero");
            heroNameShadowLabel.text = LocalizationTool.GetText("choose_hero");
            // Each call with false flips the naughty-face sprite, so repeated calls make it
            // alternate between shown and hidden.
            xiaoChanNaughtyFaceSprite.gameObject.SetActive(!xiaoChanNaughtyFaceSprite.gameObject.activeSelf);
        }
        else
        {
            isPageNormal = true;
        }
    }

    /// <summary>
    /// RenewSelectedProperty comes first so the property, resource and button updates that follow
    /// use the current hero's value.
    /// </summary>
    public void UpdateAll()
    {
        RenewSelectedProperty();
        UpdateTitle();
        UpdateHeroImage();
        UpdateHeroName();
        UpdateTips();
        UpdateHeroLevel();
        UpdateProperty();
        UpdateResources();
        UpdateButtonStyle();
    }

    private void UpdateTitle()
    {
        titleLabel.text = string.Format(LocalizationTool.GetText("hero_train_title_"), GameSystem.Buildings[BuildingId.HeroTrainHouse].Level);
    }

    private void UpdateHeroImage()
    {
        if (currentHero != null)
        {
            heroImageTexture.gameObject.SetActive(true);
            ArtResManager.LoadHeroImage(currentHero.SpriteNameText, heroImageTexture, true, 1);
        }
        else
        {
            heroImageTexture.gameObject.SetActive(false);
        }
    }

    private void UpdateHeroName()
    {
        if (currentHero != null)
        {
            heroNameLabel.text = currentHero.NameText;
            heroNameShadowLabel.text = currentHero.NameText;
        }
    }

    private void UpdateHeroLevel()
    {
        if (currentHero != null)
        {
            heroLevelLabel.text = string.Format(LocalizationTool.GetText("level_"), currentHero.Level);
        }
        else
        {
            heroLevelLabel.text = string.Empty;
        }
    }

    /// <summary>
    /// Tip 1 comes from the normal list once a hero has been chosen and from the initial list
    /// before that. Tip 2 keeps its old text while Hero.currentHeroTrainData is null.
    /// </summary>
    private void UpdateTips()
    {

        // 随机抽取tip1
        if (isPageNormal) // 如果是正常界面
        {
            // Draws a 1-based number and converts it to a list index with number - 1.
            int number = RandomTool.IntRange(1, tipTextForNormalList.Count);
            tipLabel1.text = tipTextForNormalList[number - 1];
        }
        else
        {
            int number = RandomTool.IntRange(1, tipTextForInitialList.Count);
            tipLabel1.text = tipTextForInitialList[number - 1];
        }
        // 计算训练上限tip2
        if (Hero.currentHeroTrainData != null)
        {
            tipLabel2.text = string.Format(LocalizationTool.GetText("current_property_max_is_"), Hero.currentHeroTrainData.limit);
        }
    }

    /// <summary>
    /// Success rate is Hero.MaxTrainProperty - maxProperty + 1, capped at 100. For example, with a
    /// cap of 150 and a highest trained stat of 30 the result is 121, so 100; with 80 it is 71. A
    /// stat equal to MaxTrainProperty gives 1, and there is no lower clamp.
    /// </summary>
    private int GetTrainRate(int maxProperty)
    {
        int rate = Hero.MaxTrainProperty - maxProperty + 1;
        return rate <= 100 ? rate : 100;
    }

    /// <summary>
    /// 获取某项属性当前能否训练
    /// </summary>
    /// <param name="currentAdditiveProperty"></param>
    /// <returns>只返回一个错误类型值，0=没错误，1=不满足训练场等级或者英雄等级，2=未达到属性限制</returns> 
    private int CanTrain(int currentAdditiveProperty)
    {
        // Looks up the data row for the next point (current + 1). For example, with 9 trained
        // points it checks the row for 10, and if that row's limit is 9 it returns 2. Both
        // currentHero and Hero.currentHeroTrainData must be non-null. The level check runs first,
        // so 1 wins when both conditions fail.
        HeroTrainData data = Hero.GetHeroTrainDataForAdditiveProperty(currentAdditiveProperty + 1);
        if ((Hero.currentHeroTrainData.Level < data.Level) || (currentHero.Level < data.HeroLevel))
        {
            return 1;
        }
        if (data.limit < (currentAdditiveProperty + 1))
        {
            return 2;
        }

        return 0;
    }

    /// <summary>
    /// The success rate depends on the highest of the three trained stats, so all three rate labels
    /// show the same value. A warning or rate label appears only for the selected stat; the other
    /// two stats' labels stay hidden.
    /// </summary>
    private void UpdateProperty()
    {
        if (currentHero != null)
        {

            // 把所有的属性成功率都提示出来
            int maxTrainProperty = currentHero.TrainForce <= currentHero.TrainLeadership ? currentHero.TrainLeadership : currentHero.TrainForce;
            maxTrainProperty = maxTrainProperty <= currentHero.TrainWisdom ? currentHero.TrainWisdom : maxTrainProperty;
            int trainRate = GetTrainRate(maxTrainProperty);

            // 武力部分，文字提示
            int trainCanForce = CanTrain(currentHero.TrainForce);
            if (trainCanForce != 0)//将求属性的可训练性封装成一个方法
            {
                warningForceLabel.gameObject.SetActive((selectedProterty == PropertyType.force));
                rateForceLabel.gameObject.SetActive(false);
                if (trainCanForce == 1)
                {
                    warningForceLabel.text = (LocalizationTool.GetText("hero_building_level_not_enough"));
                }
                else
                {
                    warningForceLabel.text = (LocalizationTool.GetText("reach_current_max_level"));
                }
            }
            else
            {
                warningForceLabel.gameObject.SetActive(false);
                rateForceLabel.gameObject.SetActive((selectedProterty == PropertyType.force));
                rateForceLabel.text = string.Format(LocalizationTool.GetText("hero_train_rate_is_"), trainRate);
            }

            // 智力部分，文字提示
            int trainCanWisdom = CanTrain(currentHero.TrainWisdom);
            if (trainCanWisdom != 0)//将求属性的可训练性封装成一个方法
            {
                warningWisdomLabel.gameObject.SetActive((selectedProterty == PropertyType.wisdom));
                rateWisdomLabel.gameObject.SetActive(false);
                if (trainCanWisdom == 1)
                {
                    warningWisdomLabel.text = (LocalizationTool.GetText("hero_building_level_not_enough"));
                }
                else
                {
                    warningWisdomLabel.text = (LocalizationTool.GetText("reach_current_max_level"));
                }
            }
            else
            {
                warningWisdomLabel.gameObject.SetActive(false);
                rateWisdomLabel.gameObject.SetActive((selectedProterty == PropertyType.wisdom));
                rateWisdomLabel.text = string.Format(LocalizationTool.GetText("hero_train_rate_is_"), trainRate);
            }

            // 统率部分，文字提示
            int trainCanLeadership = CanTrain(currentHero.TrainLeadership);
            if (trainCanLeadership != 0)//将求属性的可训练性封装成一个方法
            {
                warningLeadershipLabel.gameObject.SetActive((selectedProterty == PropertyType.leader));
                rateLeadershipLabel.gameObject.SetActive(false);
                if (trainCanLeadership == 1)
                {
                    warningLeadershipLabel.text = (LocalizationTool.GetText("hero_building_level_not_enough"));
                }
                else
                {
                    warningLeadershipLabel.text = (LocalizationTool.GetText("reach_current_max_level"));
                }
            }
            else
            {
                warningLeadershipLabel.gameObject.SetActive(false);
                rateLeadershipLabel.gameObject.SetActive((selectedProterty == PropertyType.leader));
                rateLeadershipLabel.text = string.Format(LocalizationTool.GetText("hero_train_rate_is_"), trainRate);
            }



            baseWisdomLabel.text = currentHero.BaseWisdom.ToString();
            changeWisdomLabel.text = "+" + currentHero.TrainWisdom.ToString();

            baseLeadershipLabel.text = currentHero.BaseLeadership.ToString();
            changeLeadershipLabel.text = "+" + currentHero.TrainLeadership.ToString();

            baseForceLabel.text = currentHero.BaseForce.ToString();
            changeForceLabel.text = "+" + currentHero.TrainForce.ToString();

        }
        else
        {

            // With no hero chosen, every warning and rate label is hidden and base values show
            // "--".
            warningForceLabel.gameObject.SetActive(false);
            warningLeadershipLabel.gameObject.SetActive(false);
            warningWisdomLabel.gameObject.SetActive(false);
            rateForceLabel.gameObject.SetActive(false);
            rateLeadershipLabel.gameObject.SetActive(false);
            rateWisdomLabel.gameObject.SetActive(false);
            baseWisdomLabel.text = "--";
            baseForceLabel.text = "--";
            baseLeadershipLabel.text = "--";
            changeWisdomLabel.text = string.Empty;
            changeLeadershipLabel.text = string.Empty;
            changeForceLabel.text = string.Empty;
        }
    }

    // 更新资源消耗
    private void UpdateResources()
    {
        // Cost of the next point of the selected stat. Each entry's d1 is cast to a ResourceId and
        // d2 is the base amount, reduced by HeroImpact per mille and rounded up.
        if (currentHero != null)
        {
            resourceContent.SetActive(true);
            
            int currentAdditiveProperty = selectedPropertyChangedValue;
            int targetAdditiveProperty = currentAdditiveProperty + 1;
            HeroTrainData heroTrainData = Hero.GetHeroTrainDataForAdditiveProperty(targetAdditiveProperty);
            for (int i = 0; i < heroTrainData.ConsumeResourceList.Count; i++)
            {
                requiredResourceItemList[i].Resource = GameSystem.Resources[(ResourceId)heroTrainData.ConsumeResourceList[i].d1];
                // Example: a base amount of 333 with HeroImpact 150 gives 333 × 0.85 = 283.05,
                // which rounds up to 284. HeroImpact above 1000 makes the product negative, which
                // the next check clamps to 0.
                int number = Mathf.CeilToInt(heroTrainData.ConsumeResourceList[i].d2 * (1 - GameSystem.Buildings[BuildingId.HeroTrainHouse].HeroImpact / 1000.0f));
                if(number < 0)
                {
                    number = 0;
                }
                requiredResourceItemList[i].RequiredAmount = number;
            }
            // Slots past the consume list are cleared with a null Resource so costs from a
            // previous stat or hero do not remain.
            for (int i = heroTrainData.ConsumeResourceList.Count; i < requiredResourceItemList.Count; i++)
            {
                requiredResourceItemList[i].Resource = null;
            }
        }
        else
        {
            resourceContent.SetActive(false);
        }
    }

    // 根据是否可训练来显示不同的按钮
    private void UpdateButtonStyle()
    {
        // The grey button is shown when no hero is chosen or when CanTrain reports any blocking
        // reason for the selected stat.
        if (currentHero != null)
        {
            if (CanTrain(selectedPropertyChangedValue) != 0)
            {
                buttonBackgroundGreySprite.gameObject.SetActive(true);
                buttonTrainGreyLabel.gameObject.SetActive(true);
                buttonBackgroundSprite.gameObject.SetActive(false);
                buttonTrainLabel.gameObject.SetActive(false);
            }
            else
            {
                buttonBackgroundGreySprite.gameObject.SetActive(false);
                buttonTrainGreyLabel.gameObject.SetActive(false);
                buttonBackgroundSprite.gameObject.SetActive(true);
                buttonTrainLabel.gameObject.SetActive(true);
            }
        }
        else // 当界面还没有选择英雄时
        {
            buttonBackgroundGreySprite.gameObject.SetActive(true);
            buttonTrainGreyLabel.gameObject.SetActive(true);
            buttonBackgroundSprite.gameObject.SetActive(false);
            buttonTrainLabel.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Caches the trained amount of the selected stat. With no hero the cached value is left
    /// unchanged.
    /// </summary>
    void RenewSelectedProperty()
    {
        if (currentHero != null)
        {
            switch (selectedProterty)
            {
                case PropertyType.force:
                    selectedPropertyChangedValue = currentHero.TrainForce;
                    break;
                case PropertyType.wisdom:
                    selectedPropertyChangedValue = currentHero.TrainWisdom;
                    break;
                case PropertyType.leader:
                    selectedPropertyChangedValue = currentHero.TrainLeadership;
                    break;
                default:
                    break;
            }
        }
    }

    // 英雄属性发生变化时
    private void OnHeroFinalPropertyChange(Hero whichHero)
    {
        UpdateProperty();
        RenewSelectedProperty();
        UpdateResources();
        UpdateButtonStyle();
    }

    // 英雄等级发生变化时
    private void OnHeroLevelChange(Hero whichHero)
    {
        UpdateHeroLevel();
        UpdateButtonStyle();
    }

    #endregion

    #region 按钮事件

    /// <summary>
    /// Blocked attempts return without a sound. Affordability is checked with the same discounted
    /// cost as UpdateResources, and nothing is deducted here. Any result shown on this page arrives
    /// through the hero events subscribed in CurrentHero, not from this method.
    /// </summary>
    public void ButtonUpgradeOnClick()
    {
        if (currentHero != null)
        {
            int currentAdditiveProperty = selectedPropertyChangedValue;
            int targetAdditiveProperty = currentAdditiveProperty + 1;
            HeroTrainData heroTrainData = Hero.GetHeroTrainDataForAdditiveProperty(targetAdditiveProperty);
            if (CanTrain(selectedPropertyChangedValue) != 0)
            {
                return;
            }
            SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
            for (int i = 0; i < heroTrainData.ConsumeResourceList.Count; i++)
            {
                // This cost is not clamped at zero, unlike the one in UpdateResources.
                int number = Mathf.CeilToInt(heroTrainData.ConsumeResourceList[i].d2 * (1 - GameSystem.Buildings[BuildingId.HeroTrainHouse].HeroImpact / 1000.0f));
                
                if (GameSystem.Resources[(ResourceId)heroTrainData.ConsumeResourceList[i].d1].ResourceCount < number)
                {
                    return;
                }
            }
            currentHero.Train(selectedProterty);
        }
    }


    /// <summary>
    /// The three stat buttons set their own select sprite, then assign SelectedProterty, whose
    /// setter refreshes the page.
    /// </summary>
    public void ButtonForceOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        selectForceSprite.gameObject.SetActive(true);
        selectLeadershipSprite.gameObject.SetActive(false);
        selectWisdomSprite.gameObject.SetActive(false);
        SelectedProterty = PropertyType.force;
    }

    public void ButtonWisdomOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        selectForceSprite.gameObject.SetActive(false);
        selectLeadershipSprite.gameObject.SetActive(false);
        selectWisdomSprite.gameObject.SetActive(true);
        SelectedProterty = PropertyType.wisdom;
    }

    public void ButtonLeadershipOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        selectForceSprite.gameObject.SetActive(false);
        selectLeadershipSprite.gameObject.SetActive(true);
        selectWisdomSprite.gameObject.SetActive(false);
        SelectedProterty = PropertyType.leader;
    }


    /// <summary>
    /// Opens the hero-choosing page with the training storage; the chosen hero is expected to come
    /// back through CurrentHero.
    /// </summary>
    public void HeroImageOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        UISystem.Instance.heroChoosingUI.EnterMeWithStorage(mTrainingStorage);
    }

    public void ButtonCloseOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        SetPageVisible(false);
    }

    /// <summary>
    /// Opens the altar only when it has a level and is not under construction. The construction
    /// message is checked before the level, so it also shows for an altar at level 0 that is being
    /// built.
    /// </summary>
    public void ButtonGoAltarOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        if (GameSystem.Buildings[BuildingId.Altar].Level > 0 && GameSystem.Buildings[BuildingId.Altar].BuildState != BuildingState.building)
        {
            SetPageVisible(false);
            UISystem.Instance.altarUI.SetPageVisible(true);
        }
        else if (GameSystem.Buildings[BuildingId.Altar].BuildState == BuildingState.building)
        {
            UISystem.ShowDialog(LocalizationTool.GetText("altar_in_construction"));
        }
        else
        {
            UISystem.ShowDialog(LocalizationTool.GetText("altar_in_unavailable"));
        }
    }
    /// <summary>
    /// 播放训练完毕的文字上行动画
    /// </summary>
    private void PlayPropertyUpgradedAnimation(bool success)
    {
        PlayTextAnimation(success);

        if (success)
        {
            switch (selectedProterty)
            {
                case PropertyType.force:
                    LabelAnimation(forceTween);
                    break;
                case PropertyType.leader:
                    LabelAnimation(leadershipTween);
                    break;
                case PropertyType.wisdom:
                    LabelAnimation(wisdomTween);
                    break;
                default:
                    break;
            }

            SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_gain_hero);
        }
        else
        {
            SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_gain_nothing);
        }
    }

    private void PlayTextAnimation(bool success)
    {
        if (success)
        {
            textRiseUpVFX.PlayTextAnimation(LocalizationTool.GetText("hero_train_success"), TextRiseUpVFX.PositiveColor);
        }
        else
        {
            textRiseUpVFX.PlayTextAnimation(LocalizationTool.GetText("hero_train_fail"), TextRiseUpVFX.NegativeColor);
        }
    }

    /// <summary>
    /// Resets the tween before changing its settings, then scales the label from 1.3 down to 1 over
    /// 0.4 seconds with an overshoot ease.
    /// </summary>
    private void LabelAnimation(TweenScale ts)
    {
        ts.ResetToBeginning();
        ts.from = new Vector3(1.3f, 1.3f, 1.0f);
        ts.to = new Vector3(1, 1, 1);
        ts.duration = 0.4f;
        ts.method = UITweener.Method.EaseOutBack;
        ts.PlayForward();
    }


    public void HeroTrainHelpOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        UISystem.ShowHelpTipDialog(LocalizationTool.GetText
            ("help_tip_hero_train"), LocalizationTool.GetText("help_title_hero_train"));
    }
    #endregion
}

/*
 * Displays one hero's detail panel: portrait, name, quality, stats, level, state, skills,
 * sacrifice buff, story, soul progress, and the upgrade and evolve buttons. Setting Hero is the
 * entry point. It detaches the handlers from the previous hero and from the GouYu and Gold
 * resources, calls Refresh to redraw everything, and then attaches handlers; which handlers
 * depends on whether the hero is gained. Each handler afterwards repaints only the part of the
 * panel it affects. Skill rows are pooled between refreshes through a queue and a hidden
 * transform. The skill scroll view reset is deferred to Update through a flag.
 */
using UnityEngine;
using System;

using System.Collections;
using System.Collections.Generic;

public class HeroDetailItem : MonoBehaviour
{
    public UITexture heroTexture;
    public UILabel heroNameLabel;
    public UISprite qualitySprite; //品阶
    public UILabel heroStateLabel;

    public UILabel forceLabel;
    public UILabel leadershipLabel;
    public UILabel wisdomLabel;
    public UILabel levelLabel;
    public UILabel hpLabel;
    public UILabel attackLabel;
    public UILabel defenceLabel;

    public GameObject upgradeRegion;
    public UISprite consumeResourceSprite;
    public UILabel consumeResourceCountLabel;
    public UILabel resNotEnoughText;
    public UIScale upgradeButtonScale;

    public UITable scrollRegionTable;
    public UISprite skillRegionBackground;
    public UITable skillTable;
    public UIScrollView skillScrollView;

    public GameObject sacrificeBuffContent;
    public UITable sacrificeBuffTable;
    public UISprite sacrificeBuffBackgroundSprite;

    public UILabel heroStoryLabel;

    public UILabel gouyuSumLabel;  //当前库存的狗玉总和
    public Transform recycle;  //用来替换的隐藏树

    public UISprite sliderHighlightSprite;
    public UISprite sliderForgroundSprite;

    public GameObject evolutionButton;              //进化按钮
    public UILabel soulSummaryLabel;                //武魂数量统计，形如"1520/3498" 或者 “8888/进化完成”
    public UISlider soulSldier;                     //武魂进度条
    public UISprite soulSliderBg;
    public UISprite soulSliderFg;
    public UILabel evolveResNotEnoughText;				//进化时候资源不足显示文字
    public UILabel evolveButtonLabel;
    public UIScale evolveButtonScale;


    /// <summary>
    /// Chooses which owner plays the level-up animation after a successful upgrade: the hero
    /// description dialog when true, the hero detail UI otherwise.
    /// </summary>
    [HideInInspector]
    public bool usedByDialog;  // 该UI作为武将信息的弹出框使用，不是武将信息中的一部分
    
    public GameObject eyeAnimationContent;
    
    private Hero hero;
    private GameObject skillItemPrefab;
    private GameObject sacrificeBuffPrefab;
    /// <summary>
    /// Set by Refresh after the skill rows are rebuilt, and cleared by the next Update once the
    /// scroll view has been reset.
    /// </summary>
    private bool needResetPosition;
    /// <summary>
    /// Skill rows currently shown, in skill order. Refresh moves every one of them into
    /// recycledItemQueue before building the list again.
    /// </summary>
    private List<HeroSkillItem> heroSkillItemList = new List<HeroSkillItem>(3);
    private Queue<HeroSkillItem> recycledItemQueue = new Queue<HeroSkillItem>(3);     //将回收的格子放入队列中，生成新格放时候优先生成队列中的格子
    private List<SacrificeBuffItem> sacrificeBuffItemList = new List<SacrificeBuffItem>(3);
    /// <summary>
    /// A value of zero or below means no countdown is running. Update decrements it only while it
    /// is positive.
    /// </summary>
    private float resNotEnoughTimer = -1f;

    public Hero Hero
    {
        get
        {
            return this.hero;
        }
        set
        {
            // Assigning the hero already shown does nothing, so handlers are never attached twice.
            // To redraw the same hero, call Refresh directly.
            if (this.hero != value)
            {
                if (this.hero != null)  // 撤除事件
                {
                    // All of these handlers are removed even if the previous hero was never
                    // gained. Removing a delegate that was never added leaves a C# event
                    // unchanged.
                    this.hero.Event_LevelChanged -= LevelChanged;
                    this.hero.Event_ELevelChanged -= ELevelChanged;
                    this.hero.Event_StateChanged -= StateChanged;
                    this.hero.Event_Gain -= HeroGained;
                    this.hero.Event_FinalPropertyChanged -= FinalPropertyChanged;

                    // HeroSoul can be null, so it is checked both when detaching and when
                    // attaching.
                    if(this.hero.HeroSoul != null){
                    	this.hero.HeroSoul.Event_Count_Changed -= HeroSoulChanged;
                    }
                    
                    //去掉资源变更后执行的事件
                    Resource gouyu = GameSystem.Resources[ResourceId.GouYu];
                    gouyu.Event_CountChanged -= ResourceChanged;
                    
                    //去掉资源变更后执行事件
                    Resource gold = GameSystem.Resources[ResourceId.Gold];
                    gold.Event_Unlocked -= ResourceChanged;
                }

                this.hero = value;
                // Refresh runs after the new hero is stored and before its handlers are attached.
                // When value is null, Refresh draws nothing and handlers are only removed.
                this.Refresh();
                
                if (this.hero != null)    //增加事件
                {
                	if(this.hero.HeroSoul != null){
                    	this.hero.HeroSoul.Event_Count_Changed += HeroSoulChanged;
                    }
                    
                    this.hero.Event_LevelChanged += LevelChanged;
                	
                    // A gained hero gets the evolve, state, property and resource handlers and a
                    // visible upgrade region. A hero not yet gained listens only for Event_Gain,
                    // and its evolve button reads as summon.
                    if(this.hero .Gained)
                    {
                        evolveButtonLabel.text = TextManager.GetText ("evolve");
                        
                        this.hero .Event_ELevelChanged += ELevelChanged;
                        this.hero.Event_StateChanged += StateChanged;
                        this.hero .Event_FinalPropertyChanged += FinalPropertyChanged;
                        
                        //添加资源变更后执行的事件
                        Resource gouyu = GameSystem.Resources[ResourceId.GouYu];
                        gouyu.Event_CountChanged += ResourceChanged;
                        
                        //添加资源变更后执行事件
                        Resource gold = GameSystem.Resources[ResourceId.Gold];
                        gold.Event_Unlocked += ResourceChanged;

                        upgradeRegion.SetActive(true);
                    }
                    else
                    {
                        //武将碎片集齐后，碎片对象会直接被替换成对应的武将对象，所以武将对象中不会有碎片集齐的事件
                        this.hero.Event_Gain += HeroGained;
                        evolveButtonLabel.text = TextManager.GetText ("summon");
                        upgradeRegion.SetActive(false);
                    }

                }
            }
        }
    }

    private void Start()
    {
        resNotEnoughText.gameObject.SetActive(false);
    }
    
	protected void Update()
    {
        // Counts the timer down by frame time and hides the text on the frame it drops below zero.
        // For example, 0.1 minus a 0.2 delta gives -0.1, which hides the text and stops the
        // countdown.
        if(this.resNotEnoughTimer > 0f)
        {
            this.resNotEnoughTimer -= Time.deltaTime;
            if (this.resNotEnoughTimer < 0f)
                this.resNotEnoughText.gameObject.SetActive(false);
        }

        // The reset runs one frame after Refresh, so the scroll view works from the skill table's
        // new layout.
        if (this.needResetPosition)
        {
            this.skillScrollView.ResetPosition();
            this.needResetPosition = false;
        }
    }
	
    #region UI刷新
    public void Refresh()
    {
        if (this.hero != null)
        {
            //升级按钮
            this.upgradeButtonScale.gameObject.SetActive(!this.hero.IsLevelMax);
            //进化按钮
            this.evolveButtonScale.gameObject.SetActive(!this.hero.IsELevelMax);

            //大图
            ArtResManager.LoadHeroImage(this.hero.SpriteNameText, this.heroTexture, false, 1.0f);

            //姓名
            this.heroNameLabel.text = this.hero.NameText;

            this.RefreshBaseParams();

            #region 武将技能
            // Both prefabs are loaded from Resources only the first time they are needed and then
            // cached in the fields.
            if (this.skillItemPrefab == null)
                this.skillItemPrefab = Resources.Load("Prefab/HeroSkillItem") as GameObject;

            if(this.sacrificeBuffPrefab == null)
                this.sacrificeBuffPrefab = Resources.Load("Prefab/SacrifyBuffItem") as GameObject;

            //移动格子到隐藏树
            foreach (HeroSkillItem item in this.heroSkillItemList)
            {
                this.recycledItemQueue.Enqueue(item);
                item.transform.parent = this.recycle;
            }

            //情况缓存的格子
            this.heroSkillItemList.Clear();

            int level = this.hero.ELevel >= 0 ? this.hero.ELevel : 0;    //武将技能表技能描述是从 0 阶开始计算的，没有收集过的武将进化等阶为-1时按0阶取，防止调用报错
            // The skill list for the clamped evolution level decides how many rows are built. Row
            // i shows Hero.heroSkillList[i], so that list needs at least as many entries.
            List<int> heroSkills = this.hero.HeroData.SkillList[level];
            for (int i = 0; i < heroSkills.Count; i++)
            {
                HeroSkillItem castItem = null;
                // Pooled rows are reused before new ones are instantiated. For example, with three
                // rows before and two skills now, two rows are dequeued and one stays in the queue
                // under recycle.
                if (this.recycledItemQueue.Count > 0)
                {
                    castItem = this.recycledItemQueue.Dequeue();
                    castItem.transform.parent = this.skillTable.transform;
                }
                else
                {
                    GameObject itemObj = NGUITools.AddChild(this.skillTable.gameObject, this.skillItemPrefab);
                    castItem = itemObj.GetComponent<HeroSkillItem>();
                }
                // Rows are renamed "1.HeroSkillItem", "2.HeroSkillItem" and so on, in skill order.
                castItem.name = string.Format("{0}.HeroSkillItem", i + 1);

                castItem.HeroSkill = this.Hero.heroSkillList[i];

                this.heroSkillItemList.Add(castItem);
            }

            // Reposition lays the table out immediately, so the bounds measured below include the
            // new rows. repositionNow also asks the table to lay out again on its next update.
            this.skillTable.Reposition();
            this.skillTable.repositionNow = true;

            this.needResetPosition = true;
            Bounds bound = NGUIMath.CalculateRelativeWidgetBounds(skillTable.transform, true);

            // The background follows the table height plus 40 units of padding. For example,
            // bounds of 260.7 truncate to 260 and give a height of 300.
            this.skillRegionBackground.height = (int)bound.size.y + 40;
            #endregion

            #region 祭品量表
            // Only one SacrificeBuffItem is ever created. Later refreshes reset that first item
            // instead of adding another.
            if (this.hero.HasSacrificeBuff)
            {
                this.sacrificeBuffContent.SetActive(true);
                if (this.sacrificeBuffItemList.Count > 0)
                {
                    this.sacrificeBuffItemList[0].Reset(this.hero);
                }
                else
                {
                    GameObject itemObj = NGUITools.AddChild(this.sacrificeBuffTable.gameObject, this.sacrificeBuffPrefab);
                    SacrificeBuffItem castItem = itemObj.GetComponent<SacrificeBuffItem>();

                    this.sacrificeBuffItemList.Add(castItem);

                    castItem.Reset(this.hero);
                }

                this.sacrificeBuffTable.Reposition();

                Bounds bound1 = NGUIMath.CalculateRelativeWidgetBounds(sacrificeBuffTable.transform, true);

                // Uses the same bounds plus 40 padding rule as the skill background.
                this.sacrificeBuffBackgroundSprite.height = (int)bound1.size.y + 40;
            }
            else
            {
                this.sacrificeBuffContent.SetActive(false);
            }
            #endregion

            this.heroStoryLabel.text = this.hero.StoryText;
            
            //触发滚动条表重新计算位置
            this.scrollRegionTable.Reposition();
            this.scrollRegionTable.repositionNow = true;

            // The remaining steps repaint state, button pulsing, cost color, GouYu stock, soul
            // progress and the eye animation, using the hero set above.
            this.RefreshHeroState();
            
            this.CheckUpgradeButtonScale();

            this.CheckEvolveButtonScale();

            this.RefreshConsumeResourceCountLabelColor();
            this.RefreshGouYUCount();

            this.RefreshSoul();
            
            this.RefreshEyeAnimation();
        }
    }
    
    public void RefreshBaseParams()
    {
        this.qualitySprite.spriteName = this.hero.QualitySpriteNameText;
        // Uses NGUI color markup: the base value in one color, then the training bonus in another.
        // BaseForce 80 with TrainForce 5 renders "80+5"; a bonus of 0 or less renders only "80".
        this.forceLabel.text = string.Format(
            "[bb2424]{0}[-][009900]{1}[-]",
            this.Hero.BaseForce,
            this.Hero.TrainForce <= 0 ? string.Empty : "+" + this.Hero.TrainForce.ToString()
        );
        this.leadershipLabel.text = string.Format(
            "[bb2424]{0}[-][009900]{1}[-]",
            this.Hero.BaseLeadership,
            this.Hero.TrainLeadership <= 0 ? string.Empty : "+" + this.Hero.TrainLeadership.ToString()
        );
        this.wisdomLabel.text = string.Format(
            "[bb2424]{0}[-][009900]{1}[-]",
            this.Hero.BaseWisdom,
            this.Hero.TrainWisdom <= 0 ? string.Empty : "+" + this.Hero.TrainWisdom.ToString()
        );

        // The level is shown for a gained hero or for one that has a non-empty Owner; otherwise
        // the label is blanked.
        if ( hero.Gained || !string.IsNullOrEmpty(hero.Owner) )
        {
            this.levelLabel.text = string.Format(LocalizationTool.GetText("level_"), this.hero.Level);
        }
        else
        {
            this.levelLabel.text = string.Empty;
        }
        
        this.hpLabel.text = hero.HP.ToString();
        this.attackLabel.text = hero.Attack.ToString();
        this.defenceLabel.text = hero.Defence.ToString();

        // The cost icon and count are refreshed only for gained heroes, because only they have a
        // visible upgrade region.
        if (this.hero.Gained)
        {
            Resource upgradeRes = GameSystem.Resources[this.hero.UpgradeConsumeResourceId];

            this.consumeResourceSprite.spriteName = upgradeRes.SpriteNameText;
            this.consumeResourceCountLabel.text = this.hero.UpgradeConsumeResourceCount.ToString();
        }
    }
    
    public void RefreshConsumeResourceCountLabelColor()
    {
        // Compares the GouYu stock with the upgrade cost. For example, 90 against 100 turns the
        // count red, while exactly 100 turns it white.
        if (GameSystem.Resources[ResourceId.GouYu].ResourceCount < this.hero.UpgradeConsumeResourceCount)
            this.consumeResourceCountLabel.color = Color.red;
        else
            this.consumeResourceCountLabel.color = Color.white;
    }
    
    public void RefreshHeroState()
    {
        // Sets the default color first, because the label is reused across heroes and only the
        // free-state branch below applies a different color.
        this.heroStateLabel.color = Constant.ColorByteToFloat(156, 88, 26, 255);
        // A storage name is shown only when the hero is gained and has a storage with a nonzero
        // Id; otherwise the owner or the plain state is used.
        if (this.hero.IHeroStorage != null && this.hero.IHeroStorage.Id != 0 && this.hero.Gained)
        {
            switch (this.hero.IHeroStorage.HeroStorageType)
            {
                case HeroStorageType.building:
                    // The storage Id is cast to a BuildingId or SoldierId according to the storage
                    // type, then looked up in the matching game table for its name.
                    this.heroStateLabel.text = GameSystem.Buildings[(BuildingId)this.hero.IHeroStorage.Id].NameText;
                    break;
                case HeroStorageType.invadeSoldier:
                    this.heroStateLabel.text = GameSystem.Soldiers[(SoldierId)this.hero.IHeroStorage.Id].NameText;
                    break;
                case HeroStorageType.attackCityPreparedSoldier:
                    // Prepared attack-city soldiers show the hero's state text followed by a space
                    // and the soldier's name.
                    this.heroStateLabel.text = this.Hero.StateText 
                        + " " + GameSystem.Soldiers[(SoldierId)this.hero.IHeroStorage.Id].NameText;
                    break;
                default:
                    this.heroStateLabel.text = this.Hero.StateText;
                    break;
            }
        }
        else
        {
            if (!string.IsNullOrEmpty(this.hero.Owner))
            {
                // A hero with an owner shows the localized "belongs to" text with that owner's
                // name, whatever its state.
                this.heroStateLabel.text = string.Format(LocalizationTool.GetText("hero_belong_to_"), this.hero.Owner);
            }
            else 
            {
                if (hero.State == HeroState.Free)
                {
                    heroStateLabel.color = Constant.ColorByteToFloat(31, 203, 35, 255);
                }

                this.heroStateLabel.text = this.Hero.StateText;
            }
        }
    }
    #endregion

    #region 触发更新
    private void LevelChanged(Hero _hero)
    {
        this.RefreshBaseParams();
        
        // After a level change, the base stats are redrawn, the upgrade button is hidden at max
        // level and its pulsing is re-evaluated.
        this.upgradeButtonScale.gameObject.SetActive(!_hero.IsLevelMax);

        this.CheckUpgradeButtonScale();
    }

    private void ELevelChanged(Hero _hero)
    {
        // The name is redrawn because the displayed name text can depend on evolution level.
        this.heroNameLabel.text = this.hero.NameText;

        this.RefreshSoul();
        
        this.evolveButtonScale.gameObject.SetActive(!_hero.IsELevelMax);
        
        this.CheckEvolveButtonScale();
    }
    
    private void StateChanged(Hero whichHero)
    {
        this.RefreshHeroState();
    }
    
    private void HeroGained(Hero whichHero)
    {
        // Once the hero is gained, the button switches from summon to evolve and the upgrade
        // region is shown. Only the evolution-level handler is attached here.
        evolveButtonLabel.text = TextManager.GetText ("evolve");
        this.upgradeRegion.SetActive(whichHero.Gained);
        whichHero.Event_ELevelChanged += ELevelChanged;
        
        // Uses the same rule as RefreshBaseParams: the level is shown for a gained or owned hero,
        // and blank otherwise.
        if ( hero.Gained || !string.IsNullOrEmpty(hero.Owner) )
        {
            this.levelLabel.text = string.Format(LocalizationTool.GetText("level_"), this.hero.Level);
        }
        else
        {
            this.levelLabel.text = string.Empty;
        }
    }
    
    private void FinalPropertyChanged(Hero whichHero)
    {
        this.RefreshBaseParams();
    }
    
    private void HeroSoulChanged(HeroSoul heroSoul)
    {
        this.RefreshSoul();
        this.CheckEvolveButtonScale();
    }

    public void ResourceChanged(Resource whichResource)
    {
        // A GouYu count change recolors the cost and updates the stock label. Any other resource,
        // here the Gold unlock event, refreshes the soul progress instead.
        if (whichResource.Id == ResourceId.GouYu)
        {
            RefreshConsumeResourceCountLabelColor();
            RefreshGouYUCount();
        }else{
            RefreshSoul();
        }

    }


    #endregion
    #region 按钮按钮
    public void ButtonUpgradeOnClick()
    {
        // Upgrade reports whether the level-up happened. On failure, the market-jump dialog
        // appears only after the tutorial is finished.
        if(!this.hero.Upgrade())
        {
            // 资源不足
            // 等级最大的情况下无任何提示  
            if(TutorialManager.TutorialFinish)
            {
                string dialogTips = string.Format(LocalizationTool.GetText("resource_not_enough"),
                    GameSystem.Resources[ResourceId.GouYu].NameText);

                // Shows a single-button dialog naming GouYu as the missing resource; confirming it
                // calls MarketUI.JumpToMarket.
                UISystem.ShowDialog(
                        dialogTips,
                        null,
                        ConfirmStyle.Yes,
                        XiaoChanStyle.naughty,
                        MarketUI.JumpToMarket,
                        null,
                        LocalizationTool.GetText("jump_to"),
                        string.Empty,
                        true
                    );
            }
        }
        else
        {
            // On success, the owning UI plays its level-up animation and this panel scales its HP,
            // attack and defence labels.
            if (usedByDialog)
                UISystem.Instance.heroDescDialog.playLevelUpAnimation();
            else
                UISystem.Instance.heroDetailUI.HeroLevelUpAnimation();
            
            this.HeroLevelUpAnimation();
        }
    }
    
    public void ButtonEvolveOnClick()
    {
        // When evolution is possible, a gold-cost confirmation for the evolution money appears,
        // and confirming it calls ConfirmEvolveHero. Otherwise, after the tutorial, a buttonless
        // dialog lists the required soul count and money.
        if(this.Hero.CanEvolve())
        {
            UISystem.ShowGoldCostDialog(
                    TextManager.GetText("confirm_evolve_hero"),
                    null,
                    hero.HeroEvolutionData.Money,
                    ConfirmStyle.Yes,
                    ConfirmEvolveHero,
                    null,
                    TextManager.GetText ("evolve"),
                    string.Empty
                );
           
        }else if(TutorialManager.TutorialFinish){
            string dialogTips = string.Format(LocalizationTool.GetText("evolution_require_"), 
                hero.HeroEvolutionData.ConsumeCount, 
                hero.HeroEvolutionData.Money
            );
            
             UISystem.ShowDialog(
                    dialogTips,
                    null,
                    ConfirmStyle.NoButton,
                    XiaoChanStyle.naughty,
                    null,
                    null,
                    string.Empty,
                    string.Empty,
                    true
                );
         }
    }
    
    private void ConfirmEvolveHero(bool result)
    {
        // Evolution itself happens only here, after the player has confirmed the gold-cost dialog.
        hero.Evolve();
    }
    #endregion 

    #region 按钮动画
    private void CheckUpgradeButtonScale()
    {
        // The upgrade button pulses only while the hero is gained and CanUpgrade holds.
        if (this.hero.Gained && this.hero.CanUpgrade())
            upgradeButtonScale.StartScale();
        else
            upgradeButtonScale.StopScale();
    }


    private void CheckEvolveButtonScale()
    {
        // The evolve button pulses when a gained hero can evolve, or when the hero can be gained,
        // since the button then reads as summon. Otherwise the pulsing stops.
        if (this.hero.Gained && this.hero.CanEvolve())
        {
            evolveButtonScale.StartScale();
        }
        else if (hero.CanGain())
        {
            evolveButtonScale.StartScale();
        }
        else
        {
            evolveButtonScale.StopScale();
        }
    }
    #endregion
    #region 动画
    public void HeroLevelUpAnimation()
    {
        LabelAnimation(hpLabel.gameObject);
        LabelAnimation(attackLabel.gameObject);
        LabelAnimation(defenceLabel.gameObject);
   }
   
    private void LabelAnimation(GameObject go)
    {
        // Each label needs a TweenScale component. The tween restarts from the beginning and
        // shrinks the label from 1.3 to 1.0 scale over 0.4 seconds, overshooting slightly with
        // EaseOutBack.
        TweenScale tweenScale = go.GetComponent<TweenScale>();
        tweenScale.ResetToBeginning();
        tweenScale.from = new Vector3(1.3f, 1.3f, 1.0f);
        tweenScale.to = new Vector3(1.0f, 1.0f, 1.0f);
        tweenScale.duration = 0.4f;
        tweenScale.method = UITweener.Method.EaseOutBack;
        tweenScale.PlayForward();
    }
    #endregion

    #region 库存狗玉
    private void RefreshGouYUCount()
    {
        // Renders the localized stock word, a colon and the current GouYu count, for example
        // "Stock: 1234".
        gouyuSumLabel.text = string.Format("{0}: {1}", LocalizationTool.GetText("stock"), GameSystem.GetResourceCount(ResourceId.GouYu));
    }
    #endregion
    #region 武魂系统
	/// <summary>
	/// 刷新武魂相关 包括数量、进度、描述
	/// </summary>
    private void RefreshSoul()
    {
    	// A hero without a HeroSoul leaves the soul summary and slider as they were.
    	if(hero.HeroSoul == null){
    		return ;
    	}
    	
        if(hero.IsELevelMax)
        {

            //等级最大
            soulSldier.value = 1.0f;

            // The highlight keeps its own left, bottom and top edges, but takes its right edge
            // from the foreground sprite so that both end at the same point.
            this.sliderHighlightSprite.drawRegion = new Vector4(
                sliderHighlightSprite.drawRegion.x, 
                sliderHighlightSprite.drawRegion.y, 
                sliderForgroundSprite.drawRegion.z, 
                sliderHighlightSprite.drawRegion.w);

            soulSummaryLabel.text = TextManager.GetText("hero_evolve_level_max");
        }
        else
        {

            //非最大等级
            soulSummaryLabel.text = string.Format("{0}/{1}", 
                hero.HeroSoul.Count, 
                hero.HeroEvolutionData.ConsumeCount
            );

            // The float cast makes this a fractional division. For example, 1520 / 3498 gives
            // about 0.43, whereas integer division would give 0.
            soulSldier.value = (float)hero.HeroSoul.Count / hero.HeroEvolutionData.ConsumeCount;

            this.sliderHighlightSprite.drawRegion = new Vector4(
                sliderHighlightSprite.drawRegion.x, 
                sliderHighlightSprite.drawRegion.y, 
                sliderForgroundSprite.drawRegion.z, 
                sliderHighlightSprite.drawRegion.w);
        }

       
    }
    #endregion
    
    private void RefreshEyeAnimation()
    {
        // The eye animation is shown only for the hero whose Id is HeroId.EYE.
        eyeAnimationContent.SetActive(this.Hero != null && this.Hero.Id == HeroId.EYE);
    }
}

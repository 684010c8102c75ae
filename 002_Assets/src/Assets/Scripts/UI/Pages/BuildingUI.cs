/*
 * Drives a building page with two synchronised scrolling strips: a large item per unlocked
 * building and a small quick-select item for the same building. Centering a large item makes it
 * the current building, which fills the bottom panel with costs, the remaining time, a
 * prerequisite, hero slots and the build or speed-up button. Building events then keep that panel,
 * the main UI progress slider, a pool of level-up effects and a row of builder animations in step.
 * Start must run before Init, because Init's first RefreshBuildingList instantiates the prefabs
 * that Start loads. At most BUILDING_COUNT_MAX buildings may be under construction at once, and
 * underConstructionBuilding tracks the one the page knows about.
 */
using System.Collections.Generic;
using SLGSanGuo.DataClass;
using UnityEngine;
using System;

public class BuildingUI : BaseUI
{
    #region Variable

    /// <summary>
    /// Number of hero slots and builder animations; the hero slot arrays and the worker loops are
    /// all sized by it.
    /// </summary>
    public const int WORKER_COUNT_MAX = 5;
    /// <summary>
    /// Used, negated, as the builder animations' run speed in EnableAnimScript.
    /// </summary>
    public const float ARMY_MOVE_SPEED = 150;

    public static BuildingUI instance;

    /// <summary>
    /// Limit on simultaneous constructions that UpgradeBuildingOnClick checks; it is static and not
    /// const, so other code can change it at run time.
    /// </summary>
    public static int BUILDING_COUNT_MAX = 1;

    public GameObject topScene;

    public List<BuildingItem> BuildingItemList { get { return buildingItemList; } }

    public Building InConstructionBuilding { get { return underConstructionBuilding; } }

    public UIGrid buildingGrid;
    public ResourceItem[] requiredResourceItems;
    public GameObject requiredResourceInfo;
    public GameObject buildTimeInfo;
    public GameObject buttom;
    public UIScale buildButtonScale;
    public UILabel buildButtonLabel;
    public GameObject buildSpeedUpContent;
    public UILabel buildSpeedUpPriceLabel;
    public UISlider slider;
    public UILabel leftTimeLabel;
    public UILabel requiredBuildingLabel;
    /// <summary>
    /// Indexed by hero slot position in UpdateHeroSlot, so a building's hero count and HeroMaxCount
    /// must stay below the length of this array.
    /// </summary>
    public UITexture[] heroImageTexture = new UITexture[WORKER_COUNT_MAX];
    public UISprite[] heroSlotSprite = new UISprite[WORKER_COUNT_MAX];
    public UIGrid heroGrid;
    public UILabel productionImpactNumberLabel;
    public UILabel productionImpactLabel;
    public ArrowIndicatorItem arrowIndicatorItem;
    public GameObject effect;
    public UIGrid quickBuildingGrid;
    /// <summary>
    /// Marker that UpdateHeroSlot moves onto the first empty hero slot of a Type 1 building and
    /// hides otherwise.
    /// </summary>
    public GameObject liuguangObject;

    private GameObject buildingPrefab;
    private GameObject quickBuildingPrefab;
    private GameObject buildingPrefab_Altar;
    /// <summary>
    /// Building item currently centered in buildingGrid; set only by OnCenterBuildingStarted and
    /// null until the first center event.
    /// </summary>
    private BuildingItem currentBuildingItem;
    /// <summary>
    /// Building this page believes is being built; set by Init and OnBuildingBuildStart, and
    /// cleared by OnBuildingBuildFinish when that same building finishes.
    /// </summary>
    private Building underConstructionBuilding;
    private List<BuildingItem> buildingItemList;
    private List<QuickBuildingItem> quickBuildingItemList;
    private UICenterOnChild buildingCenterOnChild;
    private UICenterOnChild quickBuildingCenterOnChild;
    /// <summary>
    /// Remembers the last centered object so repeated onCenter calls for the same item do not
    /// rebind resource events again.
    /// </summary>
    private GameObject lastCenteredObject;

    private GameObject buildingLevelUpVFX;
    /// <summary>
    /// Fixed pool of ten level-up effects, filled in Start and reused round-robin by
    /// BuildingLevelUpAnimation.
    /// </summary>
    private List<LevelUpVFX> buildingLevelUpVFXList = new List<LevelUpVFX>();
    /// <summary>
    /// Index of the pool entry most recently started from an idle slot; it decides which entry
    /// restarts when all ten are busy.
    /// </summary>
    private int lastPlayedVFXId;
    private Building buildingForJump;
    /// <summary>
    /// Set by UpdateRequiredBuildingLabel only while the prerequisite link is shown;
    /// JumpToNeedBuilding does nothing while it is false.
    /// </summary>
    private bool enableJumpToNeedBuilding;
    /// <summary>
    /// Set by ConfirmSpeedUpBuilding so that the next level change of the rushed building starts
    /// the centered building; BuildingLevelChanged always clears it.
    /// </summary>
    private bool enableAutoStartBuild;

    #region Worker

    private GameObject workerAnimPrefab;
    private List<GameObject> workerAnims = new List<GameObject>(WORKER_COUNT_MAX);
    /// <summary>
    /// Start positions of the builders, sorted by descending y after creation so that
    /// WorkerStartRun can assign depth by index.
    /// </summary>
    private List<Vector3> workerPos = new List<Vector3>(WORKER_COUNT_MAX);
    /// <summary>
    /// True while the builders are running; Update polls their positions only while it is set.
    /// </summary>
    private bool running = false;

    #endregion

    #endregion

    #region MonoBehaviour

    private void Start()
    {
        // Three templates: a general building item, a quick-select item, and a separate item used
        // only for the Altar building.
        buildingPrefab = Resources.Load("Prefab/BuildingItem") as GameObject;
        quickBuildingPrefab = Resources.Load("Prefab/QuickBuildingItem") as GameObject;
        buildingPrefab_Altar = Resources.Load("Prefab/BuildingItem_1402") as GameObject;
        UISystem.Instance.buildingUI = this;

        buildingCenterOnChild = buildingGrid.GetComponent<UICenterOnChild>();
        buildingCenterOnChild.Recenter();

        quickBuildingCenterOnChild = quickBuildingGrid.GetComponent<UICenterOnChild>();
        quickBuildingCenterOnChild.Recenter();
        // Dragging the quick strip turns off its auto-centering so it can scroll freely;
        // CenterOnQuickBuildingItem turns it back on.
        quickBuildingCenterOnChild.GetComponentInParent<UIScrollView>().onDragStarted += delegate
        {
            quickBuildingCenterOnChild.enabled = false;
        };

        pageGameObject.SetActive(false);

        // Handlers run in the order they are added: OnCenterBuildingStarted first, then
        // UpdateArrowIndicator, which is added below.
        buildingCenterOnChild.onCenter += OnCenterBuildingStarted;

        foreach (var requiredResourceItem in requiredResourceItems)
        {
            // Custom number type lets UpdateRequiredResource write the required amount into
            // NumberText instead of a count coming from the resource.
            requiredResourceItem.ResourceNumberType = ResourceNumberType.Custom;
        }

        buildingCenterOnChild.onCenter += UpdateArrowIndicator;

        buildingLevelUpVFX = Resources.Load("FX/fx_hero_level_up") as GameObject;
        // Pre-instantiates ten effect copies under the effect container so that level-ups never
        // instantiate at run time.
        for (int i = 0; i < 10; i++)
        {
            GameObject vfx = NGUITools.AddChild(this.effect, buildingLevelUpVFX);
            LevelUpVFX levelUpVfx = vfx.GetComponent<LevelUpVFX>();
            buildingLevelUpVFXList.Add(levelUpVfx);
        }

        // Clicking the prerequisite label centers the required building, when the label is showing
        // one.
        EventDelegate.Add(requiredBuildingLabel.GetComponent<UIEventTrigger>().onClick, JumpToNeedBuilding);
    }

    public void Init()
    {
        // Capacity is the total building count, since each building gets at most one item in each
        // strip.
        buildingItemList = new List<BuildingItem>(GameSystem.Buildings.Count);
        quickBuildingItemList = new List<QuickBuildingItem>(GameSystem.Buildings.Count);
        // A city level change can unlock buildings, and RefreshBuildingList adds only the missing
        // ones, so calling it again is incremental.
        City.Instance.Event_LevelChanged += delegate
        {
            RefreshBuildingList();
        };
        InitWorkerAnim();
        RefreshBuildingList();

        // Takes the first building found in construction as the tracked one and restarts the main
        // UI slider, which reads BuildingCompleteRate through the given delegate.
        for (int i = 0; i < buildingItemList.Count; i++)
        {
            if (buildingItemList[i].Building.BuildState == BuildState.InConstruction)
            {
                underConstructionBuilding = buildingItemList[i].Building;
                UISystem.Instance.mainUI.buildingSliderItem.StartSlider(underConstructionBuilding, delegate(object obj)
                {
                    return (obj as Building).BuildingCompleteRate;
                });
                break;
            }
        }
    }

    public override void SetPageVisible(bool visible, int popStackCount = 0, int changeVisibleCount = 0)
    {
        // Showing the page refreshes every bottom-panel part, because building and resource state
        // may have changed while it was hidden.
        base.SetPageVisible(visible, popStackCount, changeVisibleCount);
        if (visible)
        {
            UISystem.Instance.mainUI.CheckHomeButtonShake();
            UpdateAllBottomInfo();
        }
    }

    #endregion

    #region Building

    /// <summary>
    /// Adds one large item and one quick item for each unlocked building that has no item yet, so
    /// both lists grow in the same order as the dictionary enumeration.
    /// </summary>
    public void RefreshBuildingList()
    {
        Dictionary<BuildingId, Building> buildings = GameSystem.Buildings;
        int count = 0;
        foreach (var building in buildings.Values)
        {
            if (building.Unlocked)
            {
                // The existence check also keeps the event subscriptions below from being added a
                // second time when the list is refreshed again.
                if (!CheckBuildingExist(building))
                {
                    building.Event_BuildStart += OnBuildingBuildStart;
                    building.Event_BuildFinish += OnBuildingBuildFinish;
                    building.Event_LevelChanged += BuildingLevelChanged;
                    building.Event_Heros_Changed += UpdateHeroSlot;
                    building.Event_ProduceImpact_Changed += UpdateHeroProductionImpactNumber;
                    // Besides this page's handlers, each building starts the main UI slider on
                    // build start and stops it on build finish, whether or not the page is
                    // visible.
                    building.Event_BuildStart +=
                        (whichBuilding) =>
                        {
                            UISystem.Instance.mainUI.buildingSliderItem.StartSlider(whichBuilding,
                                (obj) => {
                                    return (obj as Building).BuildingCompleteRate;
                                }
                                );
                        };
                    building.Event_BuildFinish += (whichBuilding) =>
                    {
                        UISystem.Instance.mainUI.buildingSliderItem.StopSlider();
                    };
                    GameObject newGameObject = null;
                    if (building.Id != BuildingId.Altar)
                    {
                        newGameObject = NGUITools.AddChild(buildingGrid.gameObject, buildingPrefab);
                    }
                    else
                    {
                        newGameObject = NGUITools.AddChild(buildingGrid.gameObject, buildingPrefab_Altar);
                    }
                    // Names carry the numeric building id, for example BuildingItem_7 for id 7, so
                    // the items can be told apart.
                    newGameObject.name = string.Format("BuildingItem_{0}", (int) building.Id);
                    BuildingItem newBuildingItem = newGameObject.GetComponent<BuildingItem>();
                    newBuildingItem.Building = building;
                    buildingItemList.Add(newBuildingItem);

                    GameObject quickBuildingGameObject = NGUITools.AddChild(quickBuildingGrid.gameObject, quickBuildingPrefab);
                    quickBuildingGameObject.name = string.Format("QuickBuildingItem_{0}", (int) building.Id);
                    QuickBuildingItem newQuickBuildingItem = quickBuildingGameObject.GetComponent<QuickBuildingItem>();
                    newQuickBuildingItem.Building = building;
                    quickBuildingItemList.Add(newQuickBuildingItem);

                    count++;
                }
            }
        }
        // Both grids must be laid out again after children are added so that centering lands on
        // the right positions.
        buildingGrid.Reposition();
        quickBuildingGrid.Reposition();
    }

    /// <summary>
    /// Linear search by reference over the large items only; it is correct because both strips are
    /// filled together.
    /// </summary>
    public bool CheckBuildingExist(Building building)
    {
        foreach (var buildingItem in buildingItemList)
        {
            if (buildingItem.Building == building)
            {
                return true;
            }
        }
        return false;
    }

    #endregion

    #region Update

    public void Update()
    {
        // Hidden pages skip the per-frame work; SetPageVisible does a full refresh when the page
        // is shown again.
        if (IsVisible)
        {
            // Redraws the remaining time every frame while the centered building is under
            // construction, which also overwrites any price MakeSpeedUpFree set.
            if (currentBuildingItem != null)
            {
                if (currentBuildingItem.Building.BuildState == BuildState.InConstruction)
                {
                    UpdateBuildingSlider();
                }
            }
            //Update Worker
            if (running)
            {
                UpdateWorkerPos();
            }
        }
    }

    #endregion

    #region UpdateInfo

    /// <summary>
    /// The build button has three roles: offering a paid rush of another building when the
    /// construction limit is reached, rushing the centered building if it is the one being built,
    /// or starting a build.
    /// </summary>
    public void UpgradeBuildingOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        int notNormalCount = 0;
        string buildingNameText = string.Empty;
        // Counts buildings under construction, stopping once the limit is reached;
        // buildingNameText ends up as the last one counted, which names the blocking building in
        // the dialog.
        foreach (var building in GameSystem.Buildings.Values)
        {
            if (building.BuildState == BuildState.InConstruction)
            {
                buildingNameText = building.NameText;
                notNormalCount++;
                if (notNormalCount >= BUILDING_COUNT_MAX)
                {
                    break;
                }
            }
        }
        if (notNormalCount >= BUILDING_COUNT_MAX && underConstructionBuilding != null)
        {
            // The centered building is a different one, so a dialog offers paying diamonds, priced
            // from the blocking building's remaining time, to finish it; confirming goes through
            // ConfirmSpeedUpBuilding.
            if (underConstructionBuilding != currentBuildingItem.Building)
            {
                int cost = Constant.TimeToDiamondCost(underConstructionBuilding.BuildingRemainingTime);
                UISystem.ShowDiamondCostDialog(string.Format(LocalizationTool.GetText("building_limit"), buildingNameText), null, cost, ConfirmStyle.Yes, ConfirmSpeedUpBuilding, null, LocalizationTool.GetText("speed_up"));
            }
            else
            {
                // The centered building is the one being built, so the button acts as speed-up:
                // with too few diamonds a recharge dialog is shown, otherwise it finishes at once.
                if (underConstructionBuilding.SpeedUpDiamondCost > GameSystem.Resources[ResourceId.Diamond].ResourceCount)
                {
                    UISystem.ShowDialog(LocalizationTool.GetText("diamond_not_enough"), null, ConfirmStyle.Yes, XiaoChanStyle.naughty, RechargeUI.JumpToRechargeUI, null, LocalizationTool.GetText("jump_to"));
                }
                else
                {
                    underConstructionBuilding.UpgradeImmediately();
                }
            }
        }
        else
        {
            // The cost panel is active only when UpdateRequiredResource found the building
            // buildable, so its visibility serves as the gate for starting a build.
            if (requiredResourceInfo.activeSelf)
            {
                // BuildStart reports success; only then is the button pulse recomputed, since the
                // new state is in construction.
                if (currentBuildingItem.Building.BuildStart())
                {
                    CheckBuildButtonScale();
                }
            }
        }
    }

    /// <summary>
    /// Returns false only when the centered building is built, its level data names a required
    /// building, and that building is at level 0 or below the required level; for example, needing
    /// level 3 while it is at level 2 gives false.
    /// </summary>
    public bool CheckRequiredBuildingInfo()
    {
        Building building = currentBuildingItem.Building;
        if (building.BuildState == BuildState.Built && building.BuildingLevelData != null && building.BuildingLevelData.NeedBuilding != 0)
        {
            if (GameSystem.Buildings[(BuildingId)building.BuildingLevelData.NeedBuilding].Level == 0
                || GameSystem.Buildings[(BuildingId)building.BuildingLevelData.NeedBuilding].Level < building.BuildingLevelData.NeedBuildingLevel)
            {
                return false;
            }
        }
        return true;
    }

    public void UpdateAllBottomInfo()
    {
        UpdateRequiredResource();
        UpdateBuildingSlider();
        UpdateRequiredBuildingLabel();
        UpdateHeroSlot();
        UpdateButton();
        UpdateHeroProductionImpactNumber();
    }

    public void UpdateRequiredResource()
    {
        // The panel is hidden when no item is centered, while building, when the prerequisite is
        // unmet, or at maximum level; otherwise the costs of the next level are shown.
        if (currentBuildingItem == null || currentBuildingItem.Building.BuildState == BuildState.InConstruction || !CheckRequiredBuildingInfo() || currentBuildingItem.Building.Level >= Constant.MAX_BUILDING_LEVEL)
        {
            requiredResourceInfo.SetActive(false);
        }
        else
        {
            requiredResourceInfo.SetActive(true);
            BuildingLevelData buildingLevelData = currentBuildingItem.Building.BuildingLevelData;
            //ResourceItem
            if (buildingLevelData.Level == 0)
            {
                buildButtonLabel.text = LocalizationTool.GetText("build");
            }
            else
            {
                buildButtonLabel.text = LocalizationTool.GetText("upgrade");
            }

            // Each cost row i is filled from ConsumeResourceList[i], where d1 is the resource id
            // and d2 the amount; rows beyond the list are hidden, and costs beyond the row count
            // are not shown.
            for (int i = 0; i < requiredResourceItems.Length; i++)
            {
                if (i < buildingLevelData.ConsumeResourceList.Count)
                {
                    requiredResourceItems[i].gameObject.SetActive(true);
                    requiredResourceItems[i].Resource = GameSystem.Resources[(ResourceId)buildingLevelData.ConsumeResourceList[i].d1];
                    requiredResourceItems[i].NumberText = buildingLevelData.ConsumeResourceList[i].d2.ToString();

                    // The amount turns red when the player holds less than required and a fixed
                    // green otherwise; OnBuildingRequiredResourceCountChanged repeats this when
                    // counts change.
                    if (requiredResourceItems[i].Resource.ResourceCount < buildingLevelData.ConsumeResourceList[i].d2)
                    {
                        requiredResourceItems[i].numberLabel.color = Color.red;
                    }
                    else
                    {
                        requiredResourceItems[i].numberLabel.color = new Color(0.2392f, 0.3922f, 0.0784f);
                    }
                }
                else
                {
                    requiredResourceItems[i].gameObject.SetActive(false);
                }
            }
        }
    }

    public void UpdateBuildingSlider()
    {
        // The time and speed-up panel shows only for a centered building that is under
        // construction and below maximum level.
        if (currentBuildingItem != null && currentBuildingItem.Building.BuildState == BuildState.InConstruction && currentBuildingItem.Building.Level < Constant.MAX_BUILDING_LEVEL)
        {
            buildTimeInfo.SetActive(true);
            buildSpeedUpPriceLabel.text = currentBuildingItem.Building.SpeedUpDiamondCost.ToString();

            float time = currentBuildingItem.Building.BuildingRemainingTime;

            // Splits the remaining seconds into fields; for example 3725 gives hour 1, then 125
            // left, minute 2, then 5 left, second 5, shown as 1:02:05.
            int hour = (int) time / 3600;
            time -= hour * 3600;
            int minute = (int) time / 60;
            time -= minute * 60;
            int second = (int) time % 60;
            // Negative remaining time would give negative fields, so each is clamped to zero,
            // showing 00:00.
            if (hour < 0)
            {
                hour = 0;
            }
            if (minute < 0)
            {
                minute = 0;
            }
            if (second < 0)
            {
                second = 0;
            }
            leftTimeLabel.text = string.Empty;
            // The hour field and its colon appear only when at least one hour is left, so 125
            // seconds shows as 02:05.
            if (hour > 0)
            {
                leftTimeLabel.text += hour + ":";
            }
            leftTimeLabel.text += string.Format("{0:00}:{1:00}", minute, second);

            float completeRate = (currentBuildingItem.Building).BuildingCompleteRate;
            // Maps the rate 0..1 onto 0.001..1, so the slider is never exactly empty; rate 0 gives
            // 0.001 and rate 1 gives 1.
            slider.value = 0.001f + completeRate * 0.999f;
        }
        else
        {
            buildTimeInfo.SetActive(false);
        }
    }

    /// <summary>
    /// Resets the label and the jump flag first, then shows either the unmet prerequisite as an
    /// underlined link or the max-level notice, and only for built buildings.
    /// </summary>
    private void UpdateRequiredBuildingLabel()
    {
        requiredBuildingLabel.gameObject.SetActive(false);
        enableJumpToNeedBuilding = false;
        if (currentBuildingItem != null)
        {
            if (currentBuildingItem.Building.BuildState == BuildState.Built)
            {
                if (!CheckRequiredBuildingInfo())
                {
                    requiredBuildingLabel.gameObject.SetActive(true);
                    Building buildingData = GameSystem.Buildings[(BuildingId)currentBuildingItem.Building.BuildingLevelData.NeedBuilding];
                    // The text uses NGUI color, underline and close tags around the localized need
                    // text, the required level, and the required building's name.
                    requiredBuildingLabel.text = "[d38800]" + LocalizationTool.GetText("need") + string.Format(LocalizationTool.GetText("level_"), currentBuildingItem.Building.BuildingLevelData.NeedBuildingLevel) + "[-]" + "[0c329e][u]" + buildingData.NameText + "[/u][-]";
                    enableJumpToNeedBuilding = true;
                }
                else if (currentBuildingItem.Building.Level >= Constant.MAX_BUILDING_LEVEL)
                {
                    requiredBuildingLabel.gameObject.SetActive(true);
                    requiredBuildingLabel.text = string.Format("[623602]{0}[-]", LocalizationTool.GetText("building_reach_max_level"));
                }
            }
            else
            {
                requiredBuildingLabel.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Three loops share index: assigned heroes get their image, remaining places up to
    /// HeroMaxCount show empty slots, and the rest up to WORKER_COUNT_MAX are hidden; for example 2
    /// heroes with a maximum of 4 fill slots 0 and 1, leave 2 and 3 empty, and hide 4.
    /// </summary>
    public void UpdateHeroSlot()
    {
        int index = 0;
        bool slotEnable = false;
        // Hero slots apply only to a built building whose data allows dispatching heroes;
        // otherwise index stays 0 and every slot is hidden.
        if (currentBuildingItem != null 
            && currentBuildingItem.Building != null 
            && currentBuildingItem.Building.Level > 0 
            && currentBuildingItem.Building.BuildingData.CanDispatchHero > 0)
        {
            for (; index < currentBuildingItem.Building.Heros.Count; index++)
            {
                ArtResManager.LoadHeroImage(currentBuildingItem.Building.Heros[index].SpriteNameText, heroImageTexture[index]);
                heroImageTexture[index].gameObject.SetActive(true);
                heroSlotSprite[index].gameObject.SetActive(true);
                heroSlotSprite[index].transform.parent.gameObject.SetActive(true);
            }
            for (; index < currentBuildingItem.Building.HeroMaxCount; index++)
            {
                heroImageTexture[index].gameObject.SetActive(false);
                heroSlotSprite[index].gameObject.SetActive(true);
                heroSlotSprite[index].transform.parent.gameObject.SetActive(true);
                // For Type 1 buildings the marker moves onto the first empty slot only; slotEnable
                // stops it from moving on later slots.
                if (slotEnable == false && currentBuildingItem.Building.BuildingData.Type == 1)
                {
                    liuguangObject.transform.position = heroSlotSprite[index].transform.parent.position;
                    slotEnable = true;
                }
            }
        }

        liuguangObject.SetActive(slotEnable);

        for (; index < WORKER_COUNT_MAX; index++)
        {
            heroImageTexture[index].gameObject.SetActive(false);
            heroSlotSprite[index].gameObject.SetActive(false);
            heroSlotSprite[index].transform.parent.gameObject.SetActive(false);
        }
        // Hidden slots drop out of the grid layout, so the visible ones are laid out again.
        heroGrid.Reposition();
    }

    /// <summary>
    /// For a built building the plain build or upgrade label shows while the prerequisite is met
    /// and the level is below max, otherwise the whole button is hidden; any other state shows the
    /// speed-up content.
    /// </summary>
    public void UpdateButton()
    {
        if (currentBuildingItem != null)
        {
            buildButtonScale.gameObject.SetActive(true);
            if (currentBuildingItem.Building.BuildState == BuildState.Built)
            {
                //Built Not Reach Building Require Level Max
                if (CheckRequiredBuildingInfo() && currentBuildingItem.Building.Level < Constant.MAX_BUILDING_LEVEL)
                {
                    buildButtonLabel.gameObject.SetActive(true);
                    buildSpeedUpContent.SetActive(false);
                }
                else
                {
                    buildButtonScale.gameObject.SetActive(false);
                    buildButtonLabel.gameObject.SetActive(false);
                    buildSpeedUpContent.SetActive(false);
                }
            }
            else
            {
                buildButtonLabel.gameObject.SetActive(false);
                buildSpeedUpContent.SetActive(true);
            }
        }
    }

    /// <summary>
    /// The impact number is in tenths of a percent: for example 125 is shown as 12.5%. It applies
    /// only to built Type 1 buildings that take heroes.
    /// </summary>
    public void UpdateHeroProductionImpactNumber()
    {
        int heroImpact = 0;
        if (currentBuildingItem != null 
            && currentBuildingItem.Building != null 
            && currentBuildingItem.Building.Level > 0
            && currentBuildingItem.Building.BuildingData.Type == 1
            && currentBuildingItem.Building.HeroMaxCount > 0)
        {
            heroImpact = currentBuildingItem.Building.HeroImpact;
            productionImpactNumberLabel.text = string.Format("{0:0.0}%", heroImpact / 10.0f);
            productionImpactNumberLabel.gameObject.SetActive(true);
            productionImpactLabel.gameObject.SetActive(true);

        }
        else
        {
            productionImpactNumberLabel.gameObject.SetActive(false);
            productionImpactLabel.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Handler for a building's hero-change event; which hero changed is ignored and the slots are
    /// redrawn whenever the centered building is built.
    /// </summary>
    public void UpdateHeroSlot(Hero whichHero)
    {
        if (currentBuildingItem != null && currentBuildingItem.Building != null && currentBuildingItem.Building.Level > 0)
        {
            UpdateHeroSlot();
        }
    }

    #endregion

    /// <summary>
    /// Hides the left arrow on the first grid child and the right arrow on the last, so with a
    /// single building both are hidden.
    /// </summary>
    public void UpdateArrowIndicator(GameObject currentCenteredObj)
    {
        List<Transform> buildingGridPanelChildList = buildingGrid.GetChildList();
        Transform centeredTransform = currentCenteredObj.transform;
        bool left = true;
        bool right = true;
        if (centeredTransform == buildingGridPanelChildList[0])
        {
            left = false;
        }
        if (centeredTransform == buildingGridPanelChildList[buildingGridPanelChildList.Count - 1])
        {
            right = false;
        }
        arrowIndicatorItem.UpdateArrow(left, right);
    }

    /// <summary>
    /// Changes only the label; the next UpdateBuildingSlider pass writes the real
    /// SpeedUpDiamondCost back.
    /// </summary>
    public void MakeSpeedUpFree()
    {
        buildSpeedUpPriceLabel.text = "0";
    }

    /// <summary>
    /// Moves the resource count subscriptions from the previously centered building's costs to the
    /// new one's, so only the shown costs trigger refreshes, then redraws the panel and syncs the
    /// quick strip.
    /// </summary>
    private void OnCenterBuildingStarted(GameObject centeredObject)
    {
        if (lastCenteredObject != centeredObject)
        {
            lastCenteredObject = centeredObject;
            if (currentBuildingItem != null)
            {
                BuildingLevelData lastBuildingLevelData = currentBuildingItem.Building.BuildingLevelData;
                for (int i = 0; i < lastBuildingLevelData.ConsumeResourceList.Count; i++)
                {
                    Resource resource = GameSystem.Resources[(ResourceId)lastBuildingLevelData.ConsumeResourceList[i].d1];
                    resource.Event_CountChanged -= OnBuildingRequiredResourceCountChanged;
                }
            }
            currentBuildingItem = centeredObject.GetComponent<BuildingItem>();

            if (currentBuildingItem != null)
            {
                BuildingLevelData buildingLevelData = currentBuildingItem.Building.BuildingLevelData;
                for (int i = 0; i < buildingLevelData.ConsumeResourceList.Count; i++)
                {
                    Resource resource = GameSystem.Resources[(ResourceId)buildingLevelData.ConsumeResourceList[i].d1];
                    resource.Event_CountChanged += OnBuildingRequiredResourceCountChanged;
                }
            }
            CheckBuildButtonScale();
            UpdateAllBottomInfo();

            // Moves the quick strip's selection and centering to match the large strip; this needs
            // the centered object to carry a BuildingItem with a quick item.
            CenterOnQuickBuildingItem(currentBuildingItem.Building);
        }
    }

    /// <summary>
    /// Any change in a required resource recolors the costs and recomputes whether the button
    /// pulses.
    /// </summary>
    private void OnBuildingRequiredResourceCountChanged(Resource resource)
    {
        UpdateRequiredResource();
        CheckBuildButtonScale();
    }

    /// <summary>
    /// Finds the quick item bound to a building by reference, or null when that building has no
    /// item.
    /// </summary>
    private QuickBuildingItem GetQuickBuildingItem(Building building)
    {
        foreach (var quickBuildingItem in quickBuildingItemList)
        {
            if (quickBuildingItem.Building == building)
            {
                return quickBuildingItem;
            }
        }
        return null;
    }

    /// <summary>
    /// Tracks the newly started building, refreshes the panel, and sends the builder animations
    /// running.
    /// </summary>
    private void OnBuildingBuildStart(Building building)
    {
        UISystem.Instance.mainUI.CheckHomeButtonShake();
        underConstructionBuilding = building;
        UpdateAllBottomInfo();
        WorkerStartRun();
    }

    /// <summary>
    /// After a rushed building levels up, and only while it is still the tracked one, starts the
    /// centered building when that is a different one; OnBuildingBuildFinish clears the tracked
    /// building, so the auto-start also depends on that not having happened yet.
    /// </summary>
    private void BuildingLevelChanged(Building building)
    {
        UpdateButton();
        if (underConstructionBuilding != null && underConstructionBuilding == building && enableAutoStartBuild)
        {
            if (underConstructionBuilding != currentBuildingItem.Building)
            {
                currentBuildingItem.Building.BuildStart();
            }
            CheckBuildButtonScale();
        }
        enableAutoStartBuild = false;
    }

    //Center And Find
    public bool CenterOnBuildingItem(Building building)
    {
        // Returns false when the building has no item, for example when it is still locked;
        // JumpToNeedBuilding relies on this result.
        bool isCenter = false;
        foreach (var buildingItem in buildingItemList)
        {
            if (buildingItem.Building == building)
            {
                buildingCenterOnChild.CenterOn(buildingItem.transform);
                isCenter = true;
                break;
            }
        }
        return isCenter;
    }


    public void CenterOnBuildingItem(BuildingItem buildingItem)
    {
        buildingCenterOnChild.CenterOn(buildingItem.transform);
    }

    /// <summary>
    /// Re-enables auto-centering that a drag may have turned off, marks the matching quick item as
    /// chosen, then centers on it.
    /// </summary>
    public void CenterOnQuickBuildingItem(Building building)
    {
        quickBuildingCenterOnChild.enabled = true;
        QuickBuildingItem quickBuildingItem = GetQuickBuildingItem(building);
        UpdateQuickBuildingItemChoosed(quickBuildingItem);
        quickBuildingCenterOnChild.CenterOn(quickBuildingItem.transform);
    }

    /// <summary>
    /// Centers on the first building in list order that is under construction and plays the
    /// building sound; returns false when none is.
    /// </summary>
    public bool CenterOnConstructionBuilding()
    {
        foreach (var buildingItem in buildingItemList)
        {
            if (buildingItem.Building.BuildState == BuildState.InConstruction)
            {
                CenterOnBuildingItem(buildingItem);
                SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_building);
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Picks the first building in list order at level 0 that can be built now.
    /// </summary>
    public bool CenterOnFirstBuildableBuilding()
    {
        foreach (var buildingItem in buildingItemList)
        {
            if (buildingItem.Building.Level < 1 && buildingItem.Building.CheckCanBuild())
            {
                CenterOnBuildingItem(buildingItem);
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Picks the first building in list order whose CheckBuildRequire passes.
    /// </summary>
    public bool CenterOnFirstUpgradableBuilding()
    {
        foreach (var buildingItem in buildingItemList)
        {
            if (buildingItem.Building.CheckBuildRequire())
            {
                CenterOnBuildingItem(buildingItem);
                return true;
            }
        }
        return false;
    }

    #region Button OnClick

    public void HeroSlotOnClock()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        if (currentBuildingItem != null && currentBuildingItem.Building != null)
        {
            UISystem.Instance.heroChoosingUI.EnterMeWithStorage(currentBuildingItem.Building);
        }
    }

    /// <summary>
    /// Runs when the rush dialog closes; it acts only on confirmation and only when the centered
    /// building is not the one being built.
    /// </summary>
    private void ConfirmSpeedUpBuilding(bool result)
    {
        if (result)
        {
            if (underConstructionBuilding != currentBuildingItem.Building)
            {
                if (underConstructionBuilding.SpeedUpDiamondCost > GameSystem.Resources[ResourceId.Diamond].ResourceCount)
                {
                    UISystem.ShowDialog(LocalizationTool.GetText("diamond_not_enough"), null, ConfirmStyle.Yes, XiaoChanStyle.naughty, RechargeUI.JumpToRechargeUI, null, LocalizationTool.GetText("jump_to"));
                }
                else
                {
                    // Set before the rush so that BuildingLevelChanged, raised by the rushed
                    // building, can start the centered building's build.
                    enableAutoStartBuild = true;
                    underConstructionBuilding.UpgradeImmediately();
                }
            }
        }
    }

    #endregion

    #region Button Scale

    /// <summary>
    /// Reads the building from lastCenteredObject, so an item must already have been centered. The
    /// button pulses when the building is in construction and YuanBao covers the tracked building's
    /// speed-up cost, or when it is ready to build or upgrade.
    /// </summary>
    private void CheckBuildButtonScale()
    {
        BuildingItem checkBuildingItem = lastCenteredObject.GetComponent<BuildingItem>();
        if (checkBuildingItem.Building.BuildState == BuildState.InConstruction)
        {
            if (Player.YuanBao >= underConstructionBuilding.SpeedUpDiamondCost)
            {
                buildButtonScale.StartScale();
            }
            else
            {
                buildButtonScale.StopScale();
            }
        }
        else if (checkBuildingItem.Building.CheckBuildRequire())
        {
            buildButtonScale.StartScale();
        }
        else
        {
            buildButtonScale.StopScale();
        }
    }

    #endregion   

    #region Worker Animation

    /// <summary>
    /// Creates WORKER_COUNT_MAX builders under topScene at random spots, x 400 plus a random 0 to
    /// 150 and y a random 5 to 25, each with a jump-run component at jump speed 20.
    /// </summary>
    public void InitWorkerAnim()
    {
        workerAnimPrefab = Resources.Load("Animation/Builder/Builder", typeof(GameObject)) as GameObject;
        //Anim add in top UIRoot
        for (int i = 0; i < WORKER_COUNT_MAX; i++)
        {
            workerAnims.Add(NGUITools.AddChild(topScene, workerAnimPrefab));
            workerPos.Add(new Vector3(400 + GOLib.Tool.RandomTool.IntRange(0, 150), GOLib.Tool.RandomTool.IntRange(5, 25), 0));
            workerAnims[i].transform.localPosition = workerPos[i];
            workerAnims[i].AddComponent<ActorJumpRun>();
            workerAnims[i].GetComponent<ActorJumpRun>().JumpSpeed = 20f;
        }
        //workerPos Sort
        workerPos.Sort(SortFunc);
    }

    //workerPos Sort Function
    public int SortFunc(Vector3 a, Vector3 b)
    {
        // Sorts by descending y; the difference is truncated to int, which is exact here because
        // the y values come from IntRange.
        return (int) (b.y - a.y);
    }

    /// <summary>
    /// Plays the level-up effects first, then stops tracking the finished building when it is the
    /// tracked one, and refreshes the panel.
    /// </summary>
    public void OnBuildingBuildFinish(Building build)
    {
        BuildingLevelUpAnimation(build);
        if (underConstructionBuilding == build)
        {
            underConstructionBuilding = null;
        }
        UpdateAllBottomInfo();
    }

    /// <summary>
    /// Worker Run Left
    /// </summary>
    public void WorkerStartRun()
    {
        // Resets every builder to its sorted start spot and sets its root depth to index times its
        // layer count, so for example with 3 layers the depths are 0, 3, 6, 9 and 12.
        running = true;
        for (int i = 0; i < WORKER_COUNT_MAX; i++)
        {
            workerAnims[i].transform.localPosition = workerPos[i];
            workerAnims[i].GetComponent<AnimDepth>().RootDepth = i * workerAnims[i].GetComponent<AnimDepth>().AnimLayerCount;
        }
        EnableAnimScript(true);
    }

    /// <summary>
    /// Anim Script Enable
    /// </summary>
    public void EnableAnimScript(bool enable)
    {
        foreach (var anim in workerAnims)
        {
            // Each builder is reset and given run speed -ARMY_MOVE_SPEED before the component is
            // turned on or off.
            anim.GetComponent<ActorJumpRun>().Reset();
            anim.GetComponent<ActorJumpRun>().RandomFactor(false);
            anim.GetComponent<ActorJumpRun>().RunSpeed = ARMY_MOVE_SPEED * -1;
            anim.GetComponent<ActorJumpRun>().enabled = enable;
        }
    }

    /// <summary>
    /// Ends the run once every builder's local x is below -450; a single builder at -450 or beyond
    /// keeps them all running.
    /// </summary>
    public void UpdateWorkerPos()
    {
        if (running)
        {
            bool check = true;
            foreach (var anim in workerAnims)
            {
                if (anim.transform.localPosition.x >= -450)
                {
                    check = false;
                    break;
                }
            }
            if (check)
            {
                running = false;
                EnableAnimScript(false);
            }
        }
    }

    #endregion

    #region Building Level Up Animation

    /// <summary>
    /// Finds the finished building's item, plays a pooled effect only when that item is the
    /// centered one, then plays the item's own level-up animation.
    /// </summary>
    public void BuildingLevelUpAnimation(Building whichBuilding)
    {
        BuildingItem finishBuildingItem = null;
        for (int i = 0; i < buildingItemList.Count; i++)
        {
            if (buildingItemList[i].Building == whichBuilding)
            {
                finishBuildingItem = buildingItemList[i];
                break;
            }
        }
        //Buiding LevelUp VFX
        if (finishBuildingItem == currentBuildingItem)
        {
            bool isVFXPlay = false;
            // Uses the first idle pool entry; when all ten are busy, restarts the entry after
            // lastPlayedVFXId, wrapping 9 to 0, for example 4 gives 5.
            for (var i = 0; i < 10; i++)
            {
                if (!buildingLevelUpVFXList[i].IsPlay)
                {
                    buildingLevelUpVFXList[i].PlayAnimation();
                    isVFXPlay = true;
                    lastPlayedVFXId = i;
                    break;
                }
            }
            if (!isVFXPlay)
            {
                int nextVFXId = lastPlayedVFXId < 9 ? lastPlayedVFXId + 1 : 0;
                buildingLevelUpVFXList[nextVFXId].PlayAnimation();
            }
        }
        //buildingItem VFX
        if (finishBuildingItem != null)
        {
            finishBuildingItem.LevelUpAnimation();
        }
    }

    #endregion

    #region Jump

    /// <summary>
    /// Centers the required building when the prerequisite link is active; a building that has no
    /// item yet gets a dialog instead.
    /// </summary>
    private void JumpToNeedBuilding()
    {
        if (currentBuildingItem != null)
        {
            if (enableJumpToNeedBuilding)
            {
                Building target = GameSystem.Buildings[(BuildingId)currentBuildingItem.Building.BuildingLevelData.NeedBuilding];
                bool isFind = CenterOnBuildingItem(target);
                if (!isFind)
                {
                    UISystem.ShowDialog(LocalizationTool.GetText("building_dependent_building_unlock"), string.Empty, ConfirmStyle.Yes, XiaoChanStyle.normal);
                }
            }
        }
    }

    #endregion

    #region QuickBuildingItem

    /// <summary>
    /// Selecting a quick item centers the large strip, whose onCenter handler then refreshes the
    /// panel and centers this quick item.
    /// </summary>
    public void QuickBuildingItemOnClick(QuickBuildingItem clickedItem)
    {
        UpdateQuickBuildingItemChoosed(clickedItem);
        CenterOnBuildingItem(clickedItem.Building);
    }

    /// <summary>
    /// Exactly one quick item is marked chosen, or none when targetItem is null or not in the list.
    /// </summary>
    private void UpdateQuickBuildingItemChoosed(QuickBuildingItem targetItem)
    {
        foreach (var quickBuildingItem in quickBuildingItemList)
        {
            quickBuildingItem.IsChoosed = quickBuildingItem == targetItem;
        }
    }

    #endregion

    public void HeroGroupOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        UISystem.Instance.heroGroupUI.EnterMeFromBuildingPage();
    }
}

/*
 * Acts as the scene-wide UI hub: a single MonoBehaviour holds Inspector references to every page
 * and dialog and exposes static helpers that reach them through the instance stored in Awake.
 * Pages are tracked in a static list used as a stack. Pushing or popping a page toggles its
 * GameObject and fires its BaseUI queue events, and the multi-page pops first ask each page
 * whether it may leave. The Show helpers refill one shared dialog component and show it.
 * PrepareInit registers numbered init steps with InitHelper and Init starts them. Update handles
 * the Escape key and releases queued resource-change popups one at a time, at least 0.4 seconds
 * apart.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using GOLib.ExtendType;
using GOLib.Tool;
using GOLib.Fsm;

/// <summary>
/// Awake stores the component in the static instance field, so every static helper below
/// dereferences whatever UISystem woke last, and none of them can be called before that Awake has
/// run.
/// </summary>
public class UISystem : MonoBehaviour
{
    /// <summary>
    /// Instance of UISystem object
    /// </summary>
    private static UISystem instance;

    /// <summary>
    /// The resource change item list.
    /// </summary>
    public List<ResourceChangeItem> resourceChangeItemList = null;

    /// <summary>
    /// The resource change interval timer.
    /// </summary>
    private float resourceChangedIntervalTimer = 0f;

    /// <summary>
    /// Holds resource and amount pairs that arrived while the popup interval timer was still
    /// running; Update dequeues one whenever the timer reaches zero. The 10 is only the initial
    /// capacity, and the queue grows past it.
    /// </summary>
    private Queue<Pair<Resource, int>> cachedChangedResource = new Queue<Pair<Resource, int>>(10);

    /// <summary>
    /// The resource change item prefab.
    /// </summary>
    private GameObject resourceChangeItemPrefab = null;

    /// <summary>
    /// The UI root gameObject, every other UI gameObjects are under this object
    /// </summary>
    public GameObject uiRoot;

    /// <summary>
    /// Used to prevent all inputs when loading
    /// </summary>
    public BoxCollider2D fullScreenBlock;

    /// <summary>
    /// Used to display broadcast message
    /// </summary>
    public GameObject broadcastBar;

    /// <summary>
    /// Broadcast message label
    /// </summary>
    public UILabel broadcastLabel;

    /// <summary>
    /// Main UI
    /// </summary>
    public ArmyInfoUI armyInfoUI;

    public ArmyGroupUI armyGroupUI;

    public ArmyTrainingUI armyTrainingUI;

    public ArmyTrainChoosingUI armyTrainChoosingUI;

    /// <summary>
    /// Sub UIs
    /// </summary>
    public ArmyAcademyUI armyAcademyUI;

    public AltarUI altarUI;

    public BattleUI battleUI;

    public BuildingUI buildingUI;

    public CityDetailUI cityDetailUI;

    public CityLevelUpUI cityLevelUpUI;

    public CityUI cityUI;

    public ExchangeUI exchangeUI;

    public ExclusiveShopUI exclusiveShopUI;

    public FamilyUI familyUI;

    public GuideTargetUI guideTargetUI;

    public HeroChoosingUI heroChoosingUI;

    public HeroUI heroUI;

    public HeroDetailUI heroDetailUI;

    public HeroGroupUI heroGroupUI;

    public HeadIconChoosingUI headIconChoosingUI;

    public HeroTrainingUI heroTrainingUI;

    public InitialUI initialUI;

    public InputNameUI inputNameUI;

    public InputFamilyIconStringUI inputFamilyIconStringUI;

    public MainUI mainUI;

    public PopulationUI populationUI;

    public PreBattleUI preBattleUI;

    public MarketUI marketUI;

    public TutorialUI tutorialUI;

    public VassalsUI vassalsUI;

    public VipUI vipUI;

    public WorkShopUI workshopUI;

    public WorldMapUI worldMapUI;

    public RankingUI rankingUI;

    public PlayerInfoUI playerInfoUI;

    public MailUI mailUI;

    public RechargeUI rechargeUI;

    public GiftBagUI giftBagUI;

    public TaskUI taskUI;

    public ActivityUI activityUI;

    public TournamentUI tournamentUI;

    public AttackCityUI attackCityUI;

    public WorldChatUI worldChatUI;

    public SecretShopUI secretShopUI;

    public NoticeUI noticeUI;

    public RechargeActivityUI rechargeActivityUI;

    public RechargeActivity2UI rechargeActivity2UI;

    public FactionBattleUI factionBattleUI;

    public FactionBattleShopUI factionBattleShopUI;

    /// <summary>
    /// Dialogs and Messages
    /// </summary>
    public AutoDialog commonDlg;

    public SaveDialog saveDialog;

    public SaveDialog5Btn saveDialog5Btn;

    public AutoDialog networkTimeOutDialog;

    public AutoDialog versionUpdateDialog;

    public ResourceCostDialog diamondCostDialog;

    public ResourceCostDialog goldCostDialog;

    public ProtectDialog protectDialog;

    public PetHaloDialog petHaloDialog;

    public DescDialog resourceDialog;

    public DescDialog workerDialog;

    public SoldierDescDialog soldierDescDialog;

    public HeroDescDialog heroDescDialog;

    public HelpTipDialog helpTipDialog;

    public HelpTipOnceDialog helpTipOnceDialog;

    public AutoDialog quitDialog;

    public DescDialog buildingDescDialog;

    public PropDialog propDialog;

    public SimplePlayerInfoDialog playerInfoDialog;

    public ThreeDaysDiscountDialog threeDaysDiscountDialog;

    public RewardDialog rewardDlg;

    public RewardHeroSoulDialog rewardHeroSoulDialog;

    public ProvicyDialog provicyDialog;

    public AutoDialog addTrickBagDialog;

    /// <summary>
    /// Becomes true only at the end of the InitLocalization step, after every UILabelLocalization
    /// under uiRoot has bound its text.
    /// </summary>
    public bool IsLocalLizationInited
    {
        get
        {
            return this.mIsLocalizationInited;
        }
    }

    private bool mIsLocalizationInited = false;

    /// <summary>
    /// Stays 0 until CheckExitBoxCallback stores the SDK's answer; Update reads it to choose
    /// between the in-game quit dialog and the SDK quit call.
    /// </summary>
    private int androidSDK_hasExitBox = 0;

    /// <summary>
    /// Kept only as the intermediate result of a successful download in GetWXIconTexture; the bytes
    /// in wxIconBytes are what the rest of the class reads.
    /// </summary>
    private Texture2D wxIconTexture = null;

    private byte[] wxIconBytes = null;

    /// <summary>
    /// Returns an empty string until GetWXIconTexture has filled wxIconBytes, either from the
    /// cached file or from a download, and after that the Base64 text of those bytes.
    /// </summary>
    public string WXIconBytes
    {
        get
        {
            string ret = string.Empty;
            if (wxIconBytes != null)
            {
                ret = System.Convert.ToBase64String(wxIconBytes);
            }
            return ret;
        }
    }

    #region UISystem partial for UIHelper

    #region Singleton

    /// <summary>
    /// Null until Awake runs; all static helpers go through this or the instance field with no null
    /// check.
    /// </summary>
    public static UISystem Instance
    {
        get
        {
            return instance;
        }
    }

    #endregion

    #region Block field

    /// <summary>
    /// Enabling the collider makes it catch every touch over the UI; the localization init step
    /// sets it back to false once label text is bound.
    /// </summary>
    public static bool BlockFullScreen
    {
        get
        {
            return instance.fullScreenBlock.enabled;
        }
        set
        {
            instance.fullScreenBlock.enabled = value;
        }
    }
    #endregion

    #region UI Page Stack

    /// <summary>
    /// Static and shared by the whole process, with the last element as the top page; 20 is only
    /// the starting capacity. Index 0 is the bottom page, as GetPageAt shows.
    /// </summary>
    private static List<BaseUI> PAGE_STACK = new List<BaseUI>(20);

    /// <summary>
    /// Current UI page
    /// </summary>
    public static BaseUI CurrentPage
    {
        get
        {
            // An empty stack yields null rather than an exception, so callers comparing
            // CurrentPage with a page get false.
            if (PAGE_STACK.Count <= 0)
                return null;
            else
                return PAGE_STACK[PAGE_STACK.Count - 1];
        }
    }

    /// <summary>
    /// Get the page count in stack
    /// </summary>
    public static int PageCount
    {
        get
        {
            return PAGE_STACK.Count;
        }
    }

    /// <summary>
    /// Push a new UI page
    /// </summary>
    /// <param name="newPage">New Page.</param>
    public static void PushPage(BaseUI newPage)
    {
        // A page already in the stack is moved to the top instead of being added twice; for
        // example [A, B, C] followed by PushPage(B) gives [A, C, B]. The activation and
        // enter-queue events fire even when the page was only moved.
        if (PAGE_STACK.Contains(newPage))
        {
            PAGE_STACK.Remove(newPage);
        }
        // The page is placed on top before its GameObject is activated and its events fire, so
        // handlers that read CurrentPage already see the new page.
        PAGE_STACK.Add(newPage);

        // Set active.
        newPage.pageGameObject.SetActive(true);

        // Component on enable.
        newPage.FireEvent(newPage.Event_BeActive);

        // Add to UI queue.
        newPage.FireEvent(newPage.Event_EnterQueue);
    }

    /// <summary>
    /// Pop the top UI page in stack
    /// </summary>
    public static BaseUI PopTopPage()
    {
        // An empty stack only logs a warning and returns null, so callers must handle a null
        // result.
        if (PAGE_STACK.Count > 0)
        {
            // Pop top.
            BaseUI popPage = PAGE_STACK[PAGE_STACK.Count - 1];
            PAGE_STACK.RemoveAt(PAGE_STACK.Count - 1);
            // The GameObject is deactivated before Event_BeActive and Event_QuitQueue fire, so
            // those handlers run with the page already hidden and already removed from the stack.
            popPage.pageGameObject.SetActive(false);

            // Component on disable.
            popPage.FireEvent(popPage.Event_BeActive);

            // Remove from UI queue.
            popPage.FireEvent(popPage.Event_QuitQueue);

            return popPage;
        }
        else
        {
            Debug.LogWarning("Nothing to Pop in UI page stack!");
            return null;
        }
    }

    /// <summary>
    /// Pop the certain page.
    /// </summary>
    /// <param name="popPage">The page to be pop.</param>
    public static BaseUI PopPage(BaseUI popPage)
    {
        // Unlike PopTopPage this removes the page from any depth, leaving the order of the others
        // unchanged. A page that is not in the stack is only hidden, with no events. When the
        // stack is empty nothing is hidden and null is returned; otherwise the argument itself is
        // returned.
        if (PAGE_STACK.Count > 0)
        {
            if (PAGE_STACK.Contains(popPage))
            {
                PAGE_STACK.Remove(popPage);
                popPage.pageGameObject.SetActive(false);
                popPage.FireEvent(popPage.Event_BeActive);
                popPage.FireEvent(popPage.Event_QuitQueue);
            }
            else
            {
                popPage.pageGameObject.SetActive(false);
            }

            return popPage;
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// Works in two passes. The first walks from the top downward until it meets stopPage or
    /// GetPageAt returns null below the bottom, and ANDs each page's Event_CanQuitQueue answer.
    /// Only if no page refused does the second pass pop from the top until stopPage is current.
    /// Example: with [A, B, C] and stopPage A, C and B are asked, and if both agree C and then B
    /// are popped, leaving A. If stopPage is not in the stack and no page refuses, the stack is
    /// emptied.
    /// </summary>
    public static bool PopPageStopAt(BaseUI stopPage)
    {
        bool canBePoped = true;
        int backIndex = 0;
        int pageIndex = (PageCount - backIndex) - 1;
        BaseUI backPage = GetPageAt(pageIndex);
        while (PAGE_STACK.Count > 0 && backPage != stopPage)
        {
            if (backPage == null)
            {
                break;
            }
            // The &= keeps asking the remaining pages after a refusal, so every page's can-quit
            // handler runs, but a single false vetoes the whole pop.
            canBePoped &= backPage.FireCanEvent(backPage.Event_CanQuitQueue);
            pageIndex = (PageCount - backIndex) - 1;
            backPage = GetPageAt(pageIndex);
            backIndex++;
        }
        if (canBePoped)
        {
            while (PAGE_STACK.Count > 0 && CurrentPage != stopPage)
            {
                PopTopPage();
            }
        }
        return canBePoped;
    }

    /// <summary>
    /// Pops until leftCount pages remain, after the same veto pass as PopPageStopAt. Example: with
    /// 5 pages and leftCount 2, the first loop asks indexes 4, 3 and 2 and stops when 5 - 3 = 2; if
    /// none refuses, three pages are popped. A leftCount at or above PageCount pops nothing and
    /// returns true, and a negative one pops everything.
    /// </summary>
    public static bool PopPage(int leftCount)
    {
        bool canBePoped = true;
        int backIndex = 0;
        int pageIndex = (PageCount - backIndex) - 1;
        BaseUI backPage = GetPageAt(pageIndex);
        while (PAGE_STACK.Count > 0 && (PageCount - backIndex) > leftCount)
        {
            if (backPage == null)
            {
                break;
            }
            canBePoped &= backPage.FireCanEvent(backPage.Event_CanQuitQueue);
            backIndex++;
            pageIndex = (PageCount - backIndex) - 1;
            backPage = GetPageAt(pageIndex);
        }
        if (canBePoped)
        {
            while (PAGE_STACK.Count > leftCount && PAGE_STACK.Count > 0)
            {
                PopTopPage();
            }
        }
        return canBePoped;
    }

    /// <summary>
    /// Index 0 is the bottom of the stack; any out-of-range index, including -1 from an empty
    /// stack, returns null instead of throwing.
    /// </summary>
    public static BaseUI GetPageAt(int index)
    {
        if (index >= 0 && index < PageCount)
        {
            return PAGE_STACK[index];
        }
        return null;
    }
    #endregion

    #region Show Dialog

    /// <summary>
    /// Show unknow dialog method
    /// </summary>
    /// <param name="code">Code.</param>
    /// <param name="errorMessage">Error message.</param>
    public static void ShowUnknowDialog(int code, string errorMessage)
    {
        // The numeric code is shown as the title and the message as the body, with no buttons.
        instance.commonDlg.SetContent(code.ToString(), errorMessage, ConfirmStyle.NoButton);
        instance.commonDlg.Show(true);
    }

    /// <summary>
    /// Show regular dialog.
    /// </summary>
    public static AutoDialog ShowDialog(
        string content, string title = "",
        ConfirmStyle confirmStyle = ConfirmStyle.Yes,
        XiaoChanStyle style = XiaoChanStyle.normal,
        System.Action<bool> confirmCallback = null,
        System.Action closeCallback = null, string yesText = "", string noText = "", bool anyTouchClose = true)
    {
        // Every caller shares the single commonDlg, so a second call while it is open replaces the
        // first call's text and callbacks.
        return ShowAutoDialog(instance.commonDlg, content, title, confirmStyle, style, confirmCallback, closeCallback, yesText, noText, anyTouchClose);
    }

    public static void CloseDialog()
    {
        // Closes through the dialog's own close-button handler, so it follows the same path as a
        // player tapping close.
        instance.commonDlg.CloseButtonOnClick();
    }

    public static AutoDialog ShowNetworkTimeOutDlg(
        string content, string title = "",
        ConfirmStyle confirmStyle = ConfirmStyle.Yes,
        XiaoChanStyle style = XiaoChanStyle.normal,
        System.Action<bool> confirmCallback = null,
        System.Action closeCallback = null, string yesText = "", string noText = "", bool anyTouchClose = true)
    {
        // Uses its own dialog object, so a timeout message neither overwrites nor is overwritten
        // by a commonDlg message shown at the same time.
        return ShowAutoDialog(instance.networkTimeOutDialog, content, title, confirmStyle, style, confirmCallback, closeCallback, yesText, noText, anyTouchClose);
    }

    public static void CloseNetworkTimeOutDialog()
    {
        // Closes only networkTimeOutDialog; commonDlg is left as it is.
        instance.networkTimeOutDialog.CloseButtonOnClick();
    }

    public static AutoDialog ShowVersionUpdateDlg(
        string content, string title = "",
        ConfirmStyle confirmStyle = ConfirmStyle.Yes,
        XiaoChanStyle style = XiaoChanStyle.normal,
        System.Action<bool> confirmCallback = null,
        System.Action closeCallback = null, string yesText = "", string noText = "", bool anyTouchClose = true)
    {
        // Also uses a separate dialog object, for the same reason as the network timeout dialog.
        return ShowAutoDialog(instance.versionUpdateDialog, content, title, confirmStyle, style, confirmCallback, closeCallback, yesText, noText, anyTouchClose);
    }

    public static void CloseVersionUpdateDialog()
    {
        // Closes only versionUpdateDialog; commonDlg and the timeout dialog are left as they are.
        instance.versionUpdateDialog.CloseButtonOnClick();
    }

    /// <summary>
    /// Show a dialog.
    /// </summary>
    /// <param name="autoDialog">Auto dialog.</param>
    /// <param name="content">Content.</param>
    /// <param name="title">Title.</param>
    /// <param name="confirmStyle">Confirm style.</param>
    /// <param name="style">Style.</param>
    /// <param name="confirmCallback">Confirm callback.</param>
    /// <param name="closeCallback">Close callback.</param>
    private static AutoDialog ShowAutoDialog(AutoDialog autoDialog, string content, string title = "", ConfirmStyle confirmStyle = ConfirmStyle.Yes, XiaoChanStyle style = XiaoChanStyle.normal, System.Action<bool> confirmCallback = null, System.Action closeCallback = null, string yesText = "", string noText = "", bool anyTouchClose = true)
    {
        // Content, both callbacks and the speaker style are applied on every call, so each call
        // fully replaces what the previous caller set. Button texts change only when a non-empty
        // string is passed, so the defaults leave whatever text the dialog showed last.
        autoDialog.SetContent(title, content, confirmStyle);
        autoDialog.SetConfirmCallback(confirmCallback);
        autoDialog.SetCloseCallback(closeCallback);
        autoDialog.SetSpeakerStyle(style);
        if (!string.IsNullOrEmpty(yesText))
        {
            autoDialog.SetYesButtonText(yesText);
        }
        if (!string.IsNullOrEmpty(noText))
        {
            autoDialog.SetNoButtonText(noText);
        }
        // Applied on each call, so a true left by an earlier caller does not carry over when false
        // is passed.
        autoDialog.anyTouchClose = anyTouchClose;
        autoDialog.Show(true);
        return autoDialog;
    }

    /// <summary>
    /// Show diamond confirm dialog
    /// </summary>
    public static AutoDialog ShowDiamondCostDialog(string content, string title = "", int cost = 0, ConfirmStyle confirmStyle = ConfirmStyle.Yes, System.Action<bool> confirmCallback = null, System.Action closeCallback = null, string yesText = "", string noText = "")
    {
        // Same pattern as ShowAutoDialog but with a cost value, and neither a speaker style nor
        // anyTouchClose is set, so those keep whatever state the dialog already had.
        instance.diamondCostDialog.SetContent(title, content, cost, confirmStyle);
        instance.diamondCostDialog.SetConfirmCallback(confirmCallback);
        instance.diamondCostDialog.SetCloseCallback(closeCallback);
        if (!string.IsNullOrEmpty(yesText))
        {
            instance.diamondCostDialog.SetYesButtonText(yesText);
        }
        if (!string.IsNullOrEmpty(noText))
        {
            instance.diamondCostDialog.SetNoButtonText(noText);
        }
        instance.diamondCostDialog.Show(true);
        return instance.diamondCostDialog;
    }

    /// <summary>
    /// Show gold confirm dialog
    /// </summary>
    public static AutoDialog ShowGoldCostDialog(string content, string title = "", int cost = 0, ConfirmStyle confirmStyle = ConfirmStyle.Yes, System.Action<bool> confirmCallback = null, System.Action closeCallback = null, string yesText = "", string noText = "")
    {
        // Same flow as ShowDiamondCostDialog, using the separate goldCostDialog object.
        instance.goldCostDialog.SetContent(title, content, cost, confirmStyle);
        instance.goldCostDialog.SetConfirmCallback(confirmCallback);
        instance.goldCostDialog.SetCloseCallback(closeCallback);
        if (!string.IsNullOrEmpty(yesText))
        {
            instance.goldCostDialog.SetYesButtonText(yesText);
        }
        if (!string.IsNullOrEmpty(noText))
        {
            instance.goldCostDialog.SetNoButtonText(noText);
        }
        instance.goldCostDialog.Show(true);
        return instance.goldCostDialog;
    }

    public static SaveDialog ShowSaveDialog(System.Action<bool> confirmCallback)
    {
        // The prompt and button texts are written only while the dialog is hidden. A repeat call
        // while it is open keeps the current text but still replaces the confirm callback below.
        if (!instance.saveDialog.IsVisible)
        {
            instance.saveDialog.SetContent(LocalizationTool.GetText("please_order"), null);
            instance.saveDialog.SetYesButtonText(LocalizationTool.GetText("order"));
            instance.saveDialog.SetNoButtonText(LocalizationTool.GetText("cancel"));
        }

        instance.saveDialog.SetConfirmCallback(confirmCallback);
        instance.saveDialog.Show(true);
        return instance.saveDialog;
    }

    public static void CloseSaveDialog()
    {
        // Closes through the No button handler; when the dialog is already hidden nothing happens.
        if (instance.saveDialog.IsVisible)
        {
            instance.saveDialog.NoButtonOnClick();
        }
    }

    public static void CloseRewardDialog()
    {
        // Closes only when the reward dialog is visible, through its close-button handler;
        // otherwise nothing happens.
        if (instance.rewardDlg.IsVisible)
        {
            instance.rewardDlg.CloseButtonOnClick();
        }
    }

    public static SaveDialog5Btn ShowSaveDialog5Btn(string content, string button1Text, string button2Text, string button3Text, string button4Text, string button5Text, System.Action<int> buttonCallback, int disableButtonIndex = 0)
    {
        // Everything, including the button callback, is set only when the dialog is hidden. A call
        // while it is open changes nothing and just returns the dialog already showing. A
        // disableButtonIndex of 0 or less disables no button.
        if (!instance.saveDialog5Btn.IsVisible)
        {
            instance.saveDialog5Btn.SetContent(content, null);
            instance.saveDialog5Btn.SetButtonCallback(buttonCallback);
            instance.saveDialog5Btn.SetButton1Text(button1Text);
            instance.saveDialog5Btn.SetButton2Text(button2Text);
            instance.saveDialog5Btn.SetButton3Text(button3Text);
            instance.saveDialog5Btn.SetButton4Text(button4Text);
            instance.saveDialog5Btn.SetButton5Text(button5Text);
            if (disableButtonIndex > 0)
            {
                instance.saveDialog5Btn.DisableButton(disableButtonIndex);
            }
            instance.saveDialog5Btn.Show(true);
        }
        return instance.saveDialog5Btn;
    }

    public static void CloseSaveDialog5Btn()
    {
        if (instance.saveDialog5Btn.IsVisible)
        {
            // Closes through the No button handler only when visible, the same way CloseSaveDialog
            // does.
            instance.saveDialog5Btn.NoButtonOnClick();
        }
    }

    public static InputNameUI ShowRenameDialog(RenameType type, PropId propId = PropId.RenamingProp)
    {
        // The page is made visible before RenameType and PropId are assigned, and for a city
        // rename a random name is requested right away, so the field starts filled in.
        instance.inputNameUI.SetPageVisible(true, 0, 0);
        instance.inputNameUI.RenameType = type;
        instance.inputNameUI.PropId = propId;
        if (type == RenameType.City)
        {
            instance.inputNameUI.ButtonRandomNameOnClick();
        }
        return instance.inputNameUI;
    }

    public static ProtectDialog ShowProtectDescDialog()
    {
        System.TimeSpan limitTime = Player.GetLeftOutPKTime();
        // The cast applies to TotalMinutes before dividing, so fractions of a minute are dropped.
        // Example: 125.7 minutes becomes 125, shown as hour 2 and minute 5.
        int limitHour = (int)limitTime.TotalMinutes / 60;
        int limitMinute = (int)limitTime.TotalMinutes % 60;
        string contentText = string.Format(LocalizationTool.GetText("you_are_protected"), limitHour, limitMinute);
        instance.protectDialog.SetContent(contentText, ConfirmStyle.NoButton);
        instance.protectDialog.Show(true);
        return instance.protectDialog;
    }

    public static PetHaloDialog ShowPetHaloDescDialog()
    {
        string contentText = LocalizationTool.GetText("you_are_in_halo");
        for (int i = 0; i < Player.PetHaloEffectList.Count; i++)
        {
            int petId = Player.PetHaloEffectList[i].petId;
            // The remaining time is in milliseconds: last activation time plus the halo duration
            // in hours times 3,600,000, minus the current server time. Example: a result of
            // 5,430,000 gives 5,430,000 / 3,600,000 = 1 hour and 5,430,000 / 60,000 % 60 = 30
            // minutes.
            long endTime = Player.PetHaloEffectList[i].lastActiveTime + Constant.FAMILY_PET_HALO_DURATION * 3600 * 1000 - GameSystem.GetCurrentServerTimeLong();
            int leftCount = Player.PetHaloEffectList[i].leftCount;
            // Effects whose time has run out (zero or negative) are left out, so the dialog may
            // show only the heading text.
            if (endTime > 0)
            {
                string perHaloText = string.Format("【{0}】\n  {1}\n  {2}",
                    LocalizationTool.GetText(string.Format("pet_halo_{0}", petId)),
                    string.Format(LocalizationTool.GetText("left_halo_time_"), string.Format(LocalizationTool.GetText("time_style_hhmm_"), endTime / 3600000L, endTime / 60000L % 60)),
                    string.Format(LocalizationTool.GetText("left_halo_ceffect_count_"), leftCount));
                contentText += "\n" + perHaloText;
            }
        }

        instance.petHaloDialog.SetContent(contentText, ConfirmStyle.NoButton);
        instance.petHaloDialog.Show(true);
        return instance.petHaloDialog;
    }


    public static DescDialog ShowResourceDescDialog(Resource resource)
    {
        // Shares resourceDialog with ShowPropDialog; this path shows no buttons and adds a line
        // with the current amount owned to the description.
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        instance.resourceDialog.SetContent(
            resource,
            resource.SpriteNameText,
            resource.NameText,
            resource.DescriptionText + string.Format("\n" + LocalizationTool.GetText("current_own_"), resource.ResourceCount),
            ConfirmStyle.NoButton
        );
        instance.resourceDialog.Show(true);
        return instance.resourceDialog;
    }

    public static DescDialog ShowPropDialog(Resource resource, System.Action<bool> confirmCallback = null, System.Action closeCallback = null, bool anyTouchClose = true, bool needShowAdjustcontent = false)
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        // ShowAdjustContent runs only when asked for, before the content is set; nothing here
        // undoes it on later calls.
        if (needShowAdjustcontent)
            instance.resourceDialog.ShowAdjustContent();

        instance.resourceDialog.SetContent(
            resource,
            resource.SpriteNameText,
            resource.NameText,
            resource.DescriptionText,
            ConfirmStyle.Yes
        );
        // Both callbacks are replaced on each call, so a later ShowPropDialog without callbacks
        // replaces the ones an earlier call set.
        instance.resourceDialog.SetConfirmCallback(confirmCallback);
        instance.resourceDialog.SetCloseCallback(closeCallback);
        instance.resourceDialog.SetYesButtonText(LocalizationTool.GetText("use_prop"));
        instance.resourceDialog.SetNoButtonText(LocalizationTool.GetText("cancel"));
        instance.resourceDialog.anyTouchClose = anyTouchClose;
        instance.resourceDialog.Show(true);
        return instance.resourceDialog;
    }

    public static DescDialog ShowWorkerDescDialog(Worker worker)
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        // Unlike the resource dialogs, no Resource object is passed; only the worker's sprite,
        // name and description are shown.
        instance.workerDialog.SetContent(
            worker.SpriteNameText,
            worker.NameText,
            worker.DescriptionText,
            ConfirmStyle.NoButton
        );
        instance.workerDialog.Show(true);
        return instance.workerDialog;
    }

    public static DescDialog ShowBuildingDescDialog(Building building)
    {
        // The description is treated as a format string with two placeholders, both filled with
        // empty strings so no placeholder text shows. This method plays no button sound, unlike
        // the other description dialogs.
        string descString = string.Format(building.DescriptionText, string.Empty, string.Empty);

        instance.buildingDescDialog.SetContent(
            building.BuildingData.Image,
            building.NameText,
            descString,
            ConfirmStyle.NoButton);
        instance.buildingDescDialog.Show(true);
        return instance.buildingDescDialog;
    }

    public static DescDialog ShowSoldierDescDialog(Soldier soldier)
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        // Shows the final HP, attack and defence values, the speed from the base data, and the
        // simple name joined with the localized level text.
        instance.soldierDescDialog.SetContent(
            soldier.SpriteNameText,
            soldier.FinalHP,
            soldier.FinalAttack,
            soldier.FinalDefence,
            soldier.SoldierData.Speed,
            soldier.SimpleNameText + string.Format(LocalizationTool.GetText("level_"), soldier.DisplayLevel),
            soldier.DescriptionText,
            ConfirmStyle.NoButton);
        instance.soldierDescDialog.Show(true);
        return instance.soldierDescDialog;
    }

    public static SimplePlayerInfoDialog ShowPlayerInfoDialog(PlayerInfo playerinfo)
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        // Plays the button sound, then passes the whole PlayerInfo to the dialog to fill and shows
        // it.
        instance.playerInfoDialog.SetContent(playerinfo);
        instance.playerInfoDialog.Show(true);
        return instance.playerInfoDialog;
    }

    public static void ShowHeroDescDialog(Hero whichHero)
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        // Only plays the button sound here; filling and showing the hero dialog is left to the
        // dialog's own ShowHeroDescDialog.
        instance.heroDescDialog.ShowHeroDescDialog(whichHero);
    }

    public static HelpTipDialog ShowHelpTipDialog(string content, string title)
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        // Note the argument order: the dialog receives the title first even though this method
        // takes the content first.
        instance.helpTipDialog.SetContent(title, content);
        instance.helpTipDialog.Show(true);
        return instance.helpTipDialog;
    }

    public static HelpTipOnceDialog ShowHelpTipOnceDialog(string content, string title, Transform toTransform)
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        // Also passes toTransform to the dialog together with the title and content.
        instance.helpTipOnceDialog.SetContent(title, content, toTransform);
        instance.helpTipOnceDialog.Show(true);
        return instance.helpTipOnceDialog;
    }

    public static void DisplayResourceChanged(Resource resource, int changeNumber)
    {
        // Changes reported outside the Menu game state are neither shown nor queued, so they are
        // simply dropped.
        if (GameSystem.GameState == GameState.Menu)
        {
            if (instance.resourceChangedIntervalTimer <= 0f)
            {
                // When the interval timer has run out the popup shows at once; otherwise the
                // change waits in the queue for Update.
                instance.ResourceChange(resource, changeNumber);
            }
            else
            {
                instance.cachedChangedResource.Enqueue(new Pair<Resource, int>(resource, changeNumber));
            }
        }
    }

    public static void ShowRewardDialog(string titleText, string buttonText, RewardDataObject rewardDatasObject, bool showStarVFX = false, string animText = "", System.Action pConfirmcallback = null, System.Action pCloseCallback = null)
    {
        // The reward dialog is shown by activating its GameObject directly, not through Show(true)
        // as the other dialogs are.
        instance.rewardDlg.SetContent(titleText, buttonText, rewardDatasObject, pConfirmcallback, pCloseCallback);
        instance.rewardDlg.pageGameObject.SetActive(true);
        if (showStarVFX)
        {
            instance.rewardDlg.PlayStartVFX();
        }
        // With the default empty animText no text animation plays.
        if (animText != string.Empty)
        {
            instance.rewardDlg.PlayTextAnimation(animText);
        }
    }

    public static void ShowProvicyDialog()
    {
        // Like the reward dialog, this one is shown by activating its GameObject directly.
        instance.provicyDialog.pageGameObject.SetActive(true);
    }

    public static ThreeDaysDiscountDialog ShowThreeDaysDiscountDialog(string content, string title = "", ConfirmStyle confirmStyle = ConfirmStyle.Yes, System.Action<bool> confirmCallback = null, System.Action closeCallback = null, string yesText = "", string noText = "")
    {
        // Shows the discount dialog with the given content and title.
        instance.threeDaysDiscountDialog.SetContent(content, title, ConfirmStyle.NoButton);
        instance.threeDaysDiscountDialog.Show(true);
        return instance.threeDaysDiscountDialog;
    }

    public static AutoDialog ShowAddTrickBagDialog(
        string content, string title = "",
        ConfirmStyle confirmStyle = ConfirmStyle.Yes,
        XiaoChanStyle style = XiaoChanStyle.normal,
        System.Action<bool> confirmCallback = null,
        System.Action closeCallback = null, string yesText = "", string noText = "", bool anyTouchClose = true)
    {
        // Uses its own dialog object through the shared ShowAutoDialog path, so it does not
        // disturb commonDlg.
        return ShowAutoDialog(instance.addTrickBagDialog, content, title, confirmStyle, style, confirmCallback, closeCallback, yesText, noText, anyTouchClose);
    }
    #endregion

    #region Jumping from one page to another

    public static void JumpToPage(UIPageIndex uiPageIndex, int localID)
    {
        // localID is used only for the Building case, where it is cast to BuildingId. Each other
        // case opens its page through the same click handler a player would use, and values
        // without a case do nothing.
        switch (uiPageIndex)
        {
            case UIPageIndex.None:
                break;
            case UIPageIndex.Building:
                Building tempbuilding = GameSystem.GetBuilding((BuildingId)localID);
                // The building page is opened first so that CenterOnBuildingItem works on the page
                // that is now showing.
                Instance.mainUI.ButtonBuildingOnClick();
                Instance.buildingUI.CenterOnBuildingItem(tempbuilding);
                break;
            case UIPageIndex.Hero:
                Instance.mainUI.ButtonHeroOnClick();
                break;
            case UIPageIndex.Training:
                Instance.cityUI.ButtonArmyTrainOnClick();
                break;
            case UIPageIndex.Workshop:
                Instance.mainUI.ButtonWorkshopOnClick();
                break;
            case UIPageIndex.Vassal:
                Instance.cityUI.ButtonVassalsOnClick();
                break;
            case UIPageIndex.CityDetail:
                Instance.cityUI.CityComponentHomeTownOnClick();
                break;
            case UIPageIndex.Family:
                Instance.cityUI.ButtonFamilyOnClick();
                break;
        }
    }
    #endregion
    #endregion

    #region Mono behaviour

    /// <summary>
    /// Awake stage.
    /// </summary>
    private void Awake()
    {
        // Sets the singleton before asking the SDK about the exit box, so a reply that arrives
        // later finds the instance in place.
        instance = this;
        RequestSDKHasQuitBox();
    }

    private void RequestSDKHasQuitBox()
    {
        // AndroidSDK_HasExitBox - 是否具有退出对话框 1:有 0:没有
        AndroidInterfaces.CallCheckHasExitBox();
    }

    #endregion

    #region Initialization
    /// <summary>
    /// Prepares the init.
    /// </summary>
    public static void PrepareInit()
    {
        // Clears whatever InitHelper held and registers every UI init step again with a stage
        // number from 0 to 10; several steps share stage 6 or stage 7. Each delegate is built only
        // once and kept in a static field, so later calls register the same delegate objects
        // again.
        InitHelper.Reset();

        //
        // Unlock the UI
        //
        if (InitActivationSystem == null)
        {
            // Calls SetActive(true) on every BaseUI that GetComponentsInChildren returns under
            // this object.
            InitActivationSystem = delegate()
            {
                BaseUI[] allUIs = Instance.GetComponentsInChildren<BaseUI>();
                foreach (BaseUI ui in allUIs)
                {
                    ui.gameObject.SetActive(true);
                }
            };
        }
        InitHelper.RegistInitialization(InitActivationSystem, 0, 1, string.Empty);


        //
        // Localization init
        //

        if (InitLocalization == null)
        {
            InitLocalization = delegate()
            {
                // Passing true includes inactive objects, so labels on pages that are hidden still
                // get their localized text bound.
                Transform[] allLabelTransforms = Instance.uiRoot.GetComponentsInChildren<Transform>(true);
                foreach (Transform tranform in allLabelTransforms)
                {
                    UILabelLocalization uilabelLoc = tranform.gameObject.GetComponent(typeof(UILabelLocalization)) as UILabelLocalization;
                    if (uilabelLoc)
                    {
                        uilabelLoc.BindText();
                    }
                }

                // Setting the flag and lifting the full-screen block at the end of this step means
                // touches stay blocked until the label text is in place.
                Instance.mIsLocalizationInited = true;
                BlockFullScreen = false;
            };
        }
        InitHelper.RegistInitialization(InitLocalization, 1, 1, string.Empty);


        //
        // Static Atlas Init
        //
        if (InitStaticAtlasStep == null)
        {
            // This step takes a progress callback and passes it to the static atlas loader;
            // ItemHelper and the once-only help tip record are set up in the same step.
            InitStaticAtlasStep = delegate (System.Action<float> cb)
            {
                Debug.LogWarning("11111111111111");
                UISystem.InitStaticAtlas(cb);

                ItemHelper.Init();

                OnceHelpTipRecorder.Init();
            };
        }
        InitHelper.RegistInitialization(InitStaticAtlasStep, 2, 12, string.Empty);


        //
        // Dynamic Atlas Init
        //
        if (InitDynamicAtlas == null)
        {
            // The completion callback is passed through to the building atlas load, so this step
            // reports finished only when that atlas has loaded and its sprites have been
            // refreshed.
            InitDynamicAtlas = delegate (System.Action cb)
            {
                DynamicAtlasProvider.Init();
                DynamicAtlasProvider.atlasLoaderDict[DynamicAtlasEnum.Building].ForceLoadAtlasAndRefreshSprites(
                    true,
                    cb
                );
            };
        }
        InitHelper.RegistInitialization(InitDynamicAtlas, 3, 1, string.Empty);
        
        //
        // pre init
        //
        if (InitMainUIArgs == null)
        {
            // The start event is raised before mainUI.Init, and only if something has subscribed.
            InitMainUIArgs = delegate ()
            {
                if (GameSystem.Event_UIInitialization_Start != null)
                {
                    GameSystem.Event_UIInitialization_Start();
                }
                Instance.mainUI.Init();
            };
        }
        InitHelper.RegistInitialization(InitMainUIArgs, 4, 1, string.Empty);

        //
        // Data Change Initialize
        //
        if (InitCityUIArgs == null)
        {
            // CityUI is set up on its own at stage 5; the city detail, building and workshop pages
            // follow at stage 6.
            InitCityUIArgs = delegate ()
            {
                Instance.cityUI.Init();
            };
        }
        InitHelper.RegistInitialization(InitCityUIArgs, 5, 1, string.Empty);

        if (InitCityDetailUIArgs == null)
        {
            InitCityDetailUIArgs = delegate ()
            {
                Instance.cityDetailUI.Init();
            };
        }
        InitHelper.RegistInitialization(InitCityDetailUIArgs, 6, 1, string.Empty);

        if (InitBuildingUIArgs == null)
        {
            InitBuildingUIArgs = delegate ()
            {
                Instance.buildingUI.Init();
            };
        }
        InitHelper.RegistInitialization(InitBuildingUIArgs, 6, 1, string.Empty);

        if (InitWorkShopUIArgs == null)
        {
            InitWorkShopUIArgs = delegate ()
            {
                Instance.workshopUI.Init();
            };
        }
        InitHelper.RegistInitialization(InitWorkShopUIArgs, 6, 1, string.Empty);

        if (InitIndependentUIArgs == null)
        {
            // Sets up the population, hero, head icon, hero group, army group and army info pages
            // in one step at stage 7.
            InitIndependentUIArgs = delegate ()
            {
                Instance.populationUI.Init();
                Instance.heroUI.Init();
                Instance.headIconChoosingUI.Init();
                Instance.heroGroupUI.Init();
                Instance.armyGroupUI.Init();
                Instance.armyInfoUI.Init();
            };
        }
        InitHelper.RegistInitialization(InitIndependentUIArgs, 7, 1, string.Empty);

        if (InitNormalUIArgs == null)
        {
            // Another stage 7 step for the hero choosing, hero training, pre-battle, market, mail,
            // vassal and world map pages.
            InitNormalUIArgs = delegate ()
            {
                Instance.heroChoosingUI.Init();
                Instance.heroTrainingUI.Init();
                Instance.preBattleUI.Init();
                Instance.marketUI.Init();
                Instance.mailUI.Init();
                Instance.vassalsUI.Init();
                Instance.worldMapUI.Init();
            };
        }
        InitHelper.RegistInitialization(InitNormalUIArgs, 7, 1, string.Empty);

        if (InitOtherUIArgs == null)
        {
            // Another stage 7 step, for the ranking, tutorial, recharge, gift bag, task and army
            // training pages.
            InitOtherUIArgs = delegate ()
            {
                Instance.rankingUI.Init();
                Instance.tutorialUI.Init();
                Instance.rechargeUI.Init();
                Instance.giftBagUI.Init();
                Instance.taskUI.Init();
                Instance.armyTrainingUI.Init();
            };
        }
        InitHelper.RegistInitialization(InitOtherUIArgs, 7, 1, string.Empty);

        if (InitOtherUIArgs2 == null)
        {
            // The last stage 7 step, for the army choosing, academy, family, player info,
            // tournament and activity pages.
            InitOtherUIArgs2 = delegate ()
            {

                Instance.armyTrainChoosingUI.Init();
                Instance.armyAcademyUI.Init();
                Instance.familyUI.Init();
                Instance.playerInfoUI.Init();
                Instance.tournamentUI.Init();
                Instance.activityUI.Init();
            };
        }
        InitHelper.RegistInitialization(InitOtherUIArgs2, 7, 1, string.Empty);

        if (InitOtherUIArgs3 == null)
        {
            // Stage 8 sets up the VIP, attack-city, world chat, exchange and shop pages.
            InitOtherUIArgs3 = delegate ()
            {
                Instance.vipUI.Init();
                Instance.attackCityUI.Init();
                Instance.worldChatUI.Init();
                Instance.exchangeUI.Init();

                Instance.exclusiveShopUI.Init();

                Instance.secretShopUI.Init();


            };
        }
        InitHelper.RegistInitialization(InitOtherUIArgs3, 8, 1, string.Empty);
        if (InitOtherUIArgs4 == null)
        {
            // Stage 9 sets up battle, notices, recharge activities, faction battle and its shop,
            // the altar and guide target pages.
            InitOtherUIArgs4 = delegate ()
            {
                Instance.battleUI.Init();
                Instance.noticeUI.Init();
                Instance.rechargeActivityUI.Init();
                Instance.rechargeActivity2UI.Init();
                Instance.factionBattleUI.Init();
                Instance.factionBattleShopUI.Init();
                Instance.altarUI.Init();
                Instance.guideTargetUI.Init();
            };
        }
        InitHelper.RegistInitialization(InitOtherUIArgs4, 9, 1, string.Empty);

        if (InitOtherUIArgs5 == null)
        {
            InitOtherUIArgs5 = delegate ()
            {
                Instance.rewardDlg.Init();

                // Level-up changes of the upper player are passed to PlayerUpperChanged from now
                // on; the handler is added each time this step runs.
                Player.Instance.Event_UpperChanged += Instance.PlayerUpperChanged;

                foreach (KeyValuePair<HeroId, Hero> newHero in GameSystem.Heros)
                {
                    // Both save dialogs subscribe to every hero's gain event and are also called
                    // once for each hero right away, so heroes that are already owned count before
                    // any new gain event fires.
                    newHero.Value.Event_Gain += Instance.saveDialog.UpdateMostIntelligentHero;
                    newHero.Value.Event_Gain += Instance.saveDialog5Btn.UpdateMostIntelligentHero;
                    Instance.saveDialog.UpdateMostIntelligentHero(newHero.Value);
                    Instance.saveDialog5Btn.UpdateMostIntelligentHero(newHero.Value);
                }
                Hero.InitSacrificeBuffChecking();

                // The finish event is raised last, after every page init, the hero subscriptions
                // and the sacrifice buff check.
                if (GameSystem.Event_UIInitialization_Finish != null)
                {
                    GameSystem.Event_UIInitialization_Finish();
                }

            };
        }
        InitHelper.RegistInitialization(InitOtherUIArgs5, 10, 1, string.Empty);
    }

    /// <summary>
    /// Init
    /// </summary>
    public void Init()
    {
        // Only starts the steps that PrepareInit registered, so PrepareInit must run first or
        // InitHelper has nothing to run.
        GameManager.Phase = GamePhase.InitUI;
        InitHelper.StartAllInitialization(null);
    }

    public void ShowFirstPage()
    {
        Instance.mainUI.SetPageVisible(true, 0, 0);
        // The random welcome dialog and NPC sound appear only after the tutorial is finished; a
        // number from RandomTool picks one of the numbered welcome text keys.
        if (TutorialManager.TutorialFinish)
        {
            int randomNumber = RandomTool.IntRange(1, Constant.LOC_WELCOME_MAX_NUMBER);
            string loginWelcomeMsg = LocalizationTool.GetText(string.Format("welcome_content_{0}", randomNumber));
            ShowDialog(loginWelcomeMsg, null, ConfirmStyle.NoButton);
            SoundSystem.Instance.PlayNPCSound(npcClipName.sound_npc_xiaochan_10);
        }
        // Clearing both background textures first removes the references, so the
        // UnloadUnusedAssets call after them can free those textures.
        GameManager.Instance.gameLoadUI.backgroundTexture.mainTexture = null;
        Instance.initialUI.backgroundTexture.mainTexture = null;
        Resources.UnloadUnusedAssets();
    }

    /// <summary>
    /// Update every frame
    /// </summary>
    private void Update()
    {
        // Get Android back button event.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            // If any of these holds, Escape counts as a wish to leave the game: the player has
            // never entered the game, the tutorial is unfinished, the city page is on top, a
            // battle is showing, the network wait mask is up, the timeout dialog is open, or init
            // is still running. Otherwise Escape backs out of the page that is open.
            if (NetworkManager.Instance.neverEnterGame || !TutorialManager.TutorialFinish || CurrentPage == Instance.cityUI || Instance.battleUI.IsVisible || NetworkWaitingMask.Instance.IsShowing() || instance.networkTimeOutDialog.IsVisible || !InitHelper.IsFinish)
            {
                // Click the android exit button.
                if (androidSDK_hasExitBox == 0 && AndroidInterfaces.CallGetChannel() != "a-uc")
                {
                    // The in-game quit dialog is used only when the SDK reported no exit box of
                    // its own and the channel is not the one excluded above.
                    instance.quitDialog.SetContent(LocalizationTool.GetText("quit_confirm_title"),
                        LocalizationTool.GetText("quit_confirm_content"),
                        ConfirmStyle.YesNo);
                    instance.quitDialog.SetYesButtonText(LocalizationTool.GetText("refuse_and_quit"));
                    instance.quitDialog.SetNoButtonText(LocalizationTool.GetText("stay_in_game"));
                    instance.quitDialog.SetConfirmCallback(ConfirmQuitGame);
                    // ToggleShow means a second Escape press while the quit dialog is open hides
                    // it again.
                    instance.quitDialog.ToggleShow();
                }
                else
                {
                    // Quit the game if no exit button.
                    if ("a-qihoo" == NetworkManager.GetChannelName())
                    {
                        // For this one channel the cached user info is submitted before the SDK
                        // quit call.
                        Player.SubmitCachedUserInfoToAgame(3);
                    }

                    // Used when the SDK reported its own exit box or the channel is the excluded
                    // one, so leaving the game is handled on the SDK side.
                    AndroidInterfaces.CallQuitGame();
                }
                if (GameManager.GameState != GameManager.State.EnterGame)
                {
                    // This report is sent whether the quit dialog or the SDK quit path was taken,
                    // unless the game state is already EnterGame.
                    GameStateReporter.ReportGameState(ReportedGameState.UserWantQuitGame);
                }
                SoundSystem.Instance.PlayNPCSound(npcClipName.sound_npc_xiaochan_11);
            }
            else if (CurrentPage == instance.worldChatUI)
            {
                // The world chat popup is closed directly, without going through the page stack
                // pop methods.
                instance.worldChatUI.SetPageVisible(false, 0, 0);
                //世界喊话弹出框按照安卓返回键的规则关闭
            }
            else if (instance.familyUI.IsVisible && instance.familyUI.IsTabContentActive)
            {
                // Pages above the family page are popped first, if none refuses, and then the open
                // tab content is closed, so Escape backs out of a family tab without leaving the
                // family page.
                PopPageStopAt(instance.familyUI);
                instance.familyUI.TabContentBlackOnClick();
            }
            else if (instance.factionBattleUI.IsVisible)
            {
                // Closing the faction battle page returns to the city and clears the map cell
                // items and the map atlas.
                instance.factionBattleUI.SetPageVisible(false, 0, 0);
                instance.mainUI.ButtonCityOnClick();

                if (Player.FactionBattleType == FactionBattleType.Normal)
                {
                    instance.factionBattleUI.FctBattleMap.RemoveAllFactionBattleMapCellItems();
                    instance.factionBattleUI.FctBattleMap.CancelMapAtlas();
                }
                else
                {
                    instance.factionBattleUI.FctBattleMap.RemoveAllFactionBattleMapCellItems();
                    instance.factionBattleUI.FctBattleMap.CancelMapAtlas();
                }
            }
            else
            {
                // In attack-city mode that page is closed first; in every case the player then
                // returns to the city page.
                if (GameSystem.AttackCityMode)
                {
                    instance.attackCityUI.CloseOnClick(null);
                }
                instance.mainUI.ButtonCityOnClick();
            }
        }

        // At most one queued change is shown per frame, and only once the timer has run out. Since
        // ResourceChange resets the timer to 0.4 seconds, three queued changes appear about 0, 0.4
        // and 0.8 seconds apart.
        if (cachedChangedResource.Count > 0
            && resourceChangedIntervalTimer <= 0f)
        {
            Pair<Resource, int> changedItem = this.cachedChangedResource.Dequeue();
            this.ResourceChange(changedItem.d1, changedItem.d2);
        }

        if (resourceChangedIntervalTimer > 0f)
        {
            // Counts down with the real-time delta rather than scaled game time, so the interval
            // does not depend on the game's time scale.
            resourceChangedIntervalTimer -= RealTime.deltaTime;
        }
    }

    /// <summary>
    /// Confirm for exitting the game.
    /// </summary>
    /// <param name="result">If set to <c>true</c> is yes.</param>
    public void ConfirmQuitGame(bool result)
    {
        // Nothing happens when the player declines. On yes the network is closed and notifications
        // are started before the game exits.
        if (result)
        {
            // Disconnect network.
            NetworkManager.Instance.Close();
            NotificationManager.StartNotification();
            ExitGame(result);
        }
    }

    private void CheckExitBoxCallback(string str)
    {
        // Convert.ToInt32 turns a null string into 0 and throws FormatException on text that is
        // not a number.
        androidSDK_hasExitBox = System.Convert.ToInt32(str);
    }

    public static void ExitGame(bool result = true)
    {
        // The user info is submitted before Application.Quit ends the app.
        Player.SubmitUserInfoToAGame(3);
        Application.Quit();
    }
    #endregion

    #region resource change
    private void ResourceChange(Resource resource, int changeNumber)
    {
        bool found = false;
        // Items are pooled: the first inactive item is reused for the new change.
        foreach (ResourceChangeItem item in resourceChangeItemList)
        {
            if (!item.gameObject.activeSelf)
            {
                item.SetChangeData(resource, changeNumber);
                item.gameObject.SetActive(true);
                found = true;
                break;
            }
        }
        if (!found)
        {
            // The prefab is loaded from Resources only the first time the pool runs out and kept
            // after that.
            if (resourceChangeItemPrefab == null)
            {
                resourceChangeItemPrefab = Resources.Load("Prefab/ResourceChangeItem") as GameObject;
            }
            // The new item is added next to the first pooled item, so resourceChangeItemList must
            // hold at least one item before the pool grows.
            GameObject newItemGameObject = NGUITools.AddChild(resourceChangeItemList[0].transform.parent.gameObject, this.resourceChangeItemPrefab);
            ResourceChangeItem newItem = newItemGameObject.GetComponent<ResourceChangeItem>();
            newItem.SetChangeData(resource, changeNumber);
            resourceChangeItemList.Add(newItem);
        }
        // Every popup shown, whether pooled or new, restarts the 0.4 second gap that Update and
        // DisplayResourceChanged check.
        resourceChangedIntervalTimer = 0.4f;
    }

    #endregion

    /// <summary>
    /// Players the upper changed.
    /// </summary>
    private void PlayerUpperChanged()
    {
        // The tip is not shown here; it waits until the city level-up page next closes.
        Instance.cityLevelUpUI.Event_Page_Close += ShowPlayerUpperChangedTip;
    }

    private void ShowPlayerUpperChangedTip()
    {
        // Compares the previous and current upper ids against 10000 and shows the dialog only when
        // the previous id is above and the current id below that value.
        if (Player.PreUpperId > 10000 && Player.UpperId < 10000)
        {
            ShowDialog(string.Format(LocalizationTool.GetText("leave_upper_rule"), Player.PreUpperPlayerNameText), null, ConfirmStyle.Yes, XiaoChanStyle.normal, null, null, LocalizationTool.GetText("out_of_upper_control_celebrate"), string.Empty);
        }
        // The handler removes itself, so each PlayerUpperChanged call leads to at most one tip.
        Instance.cityLevelUpUI.Event_Page_Close -= ShowPlayerUpperChangedTip;
    }

    #region Init UI replacement
    /// <summary>
    /// Maps each static atlas to the copy loaded from Resources; a loaded replacement can later be
    /// set on the entry's replacement field.
    /// </summary>
    public static Dictionary<StaticAtlasEnum, UIAtlas> staticAtlasDict = new Dictionary<StaticAtlasEnum, UIAtlas>();

    /// <summary>
    /// Holds the asset bundle path for each static atlas; this dictionary is what ArtResManager
    /// uses to load the replacements.
    /// </summary>
    public static Dictionary<StaticAtlasEnum, string> staticAtlasToPathDict = new Dictionary<StaticAtlasEnum, string>();

    /// <summary>
    /// Same mapping for fonts, each filled from Resources and later given a replacement by
    /// LoadReplacementFont.
    /// </summary>
    public static Dictionary<StaticFontEnum, UIFont> staticFontDict = new Dictionary<StaticFontEnum, UIFont>();

    /// <summary>
    /// Font bundle paths; the asset name inside each bundle is derived from this path.
    /// </summary>
    public static Dictionary<StaticFontEnum, string> staticFontToPathDict = new Dictionary<StaticFontEnum, string>();

    /// <summary>
    /// Init UI hot replacement
    /// </summary>
    public static void InitStaticAtlas(System.Action<float> finishCallback)
    {
        // The dictionaries must be filled first, because the loader reads the path dictionary.
        InitStaticAtlasDict();
        LoadReplacementAtlas(finishCallback);
    }

    /// <summary>
    /// Dictionary.Add throws on a key that is already present, so this may run only once per
    /// process; a second call would fail at the first entry.
    /// </summary>
    public static void InitStaticAtlasDict()
    {
        //Battle
        UIAtlas tmpInformationAtlas = Resources.Load<UIAtlas>("Atlas/Battle");
        staticAtlasDict.Add(StaticAtlasEnum.Battle, tmpInformationAtlas);
        staticAtlasToPathDict.Add(StaticAtlasEnum.Battle, ArtResManager.Battle_Res_Path);
        //Main
        UIAtlas tmpMainAtlas = Resources.Load<UIAtlas>("Atlas/Main");
        staticAtlasDict.Add(StaticAtlasEnum.Main, tmpMainAtlas);
        staticAtlasToPathDict.Add(StaticAtlasEnum.Main, ArtResManager.Main_Res_Path);
        //MainGray
        UIAtlas tmpMainGrayAtlas = Resources.Load<UIAtlas>("Atlas/MainGray");
        staticAtlasDict.Add(StaticAtlasEnum.MainGray, tmpMainGrayAtlas);
        staticAtlasToPathDict.Add(StaticAtlasEnum.MainGray, ArtResManager.MainGray_Res_Path);
        //Person
        UIAtlas tmpPersonAtlas = Resources.Load<UIAtlas>("Atlas/Person");
        staticAtlasDict.Add(StaticAtlasEnum.Person, tmpPersonAtlas);
        staticAtlasToPathDict.Add(StaticAtlasEnum.Person, ArtResManager.Person_Res_Path);
        //PersonAnimation
        UIAtlas tmpPersonAnimationAtlas = Resources.Load<UIAtlas>("Atlas/PersonAnimation");
        staticAtlasDict.Add(StaticAtlasEnum.PersonAnimation, tmpPersonAnimationAtlas);
        staticAtlasToPathDict.Add(StaticAtlasEnum.PersonAnimation, ArtResManager.PersonAnimation_Res_Path);
        //Resource
        UIAtlas tmpResourceAtlas = Resources.Load<UIAtlas>("Atlas/Resource");
        staticAtlasDict.Add(StaticAtlasEnum.Resource, tmpResourceAtlas);
        staticAtlasToPathDict.Add(StaticAtlasEnum.Resource, ArtResManager.Resource_Res_Path);
        //StableUse
        UIAtlas tmpStableUseAtlas = Resources.Load<UIAtlas>("Atlas/StableUse");
        staticAtlasDict.Add(StaticAtlasEnum.StableUse, tmpStableUseAtlas);
        staticAtlasToPathDict.Add(StaticAtlasEnum.StableUse, ArtResManager.StableUse_Res_Path);
        //Task
        UIAtlas tmpTaskAtlas = Resources.Load<UIAtlas>("Atlas/Task");
        staticAtlasDict.Add(StaticAtlasEnum.Task, tmpTaskAtlas);
        staticAtlasToPathDict.Add(StaticAtlasEnum.Task, ArtResManager.Task_Res_Path);
        //VIP
        UIAtlas tmpVipAtlas = Resources.Load<UIAtlas>("Atlas/VIP");
        staticAtlasDict.Add(StaticAtlasEnum.VIP, tmpVipAtlas);
        staticAtlasToPathDict.Add(StaticAtlasEnum.VIP, ArtResManager.VIP_Res_Path);
    }

    private static void LoadReplacementAtlas(System.Action<float> finishCallback)
    {
        // Hands the whole path dictionary and the progress callback to ArtResManager, which does
        // the asynchronous loading.
        ArtResManager.LoadStaticAtlasResAsync(staticAtlasToPathDict, finishCallback);
    }

    /// <summary>
    /// Loads the bundle asset named like the Resources atlas and sets it as that atlas's
    /// replacement. For MainGray it also sets the gray shader from Resources and the bundle's Main
    /// texture on the material, so the gray atlas draws the main texture through the gray shader.
    /// </summary>
    private static IEnumerator LoadAtlasResDelay(string error, AssetBundle bundle, StaticAtlasEnum pEnum)
    {
        AssetBundleRequest bundleAtlasLoad = bundle.LoadAsync(
                    staticAtlasDict[pEnum].name,
                    typeof(GameObject)
                    );
        // Waits for the asynchronous load to finish before reading the asset.
        yield return bundleAtlasLoad;

        UIAtlas tmpAtlas = (bundleAtlasLoad.asset as GameObject).GetComponent<UIAtlas>();
        if (tmpAtlas.name == "MainGray")
        {
            Shader tmpShader = Resources.Load<Shader>("Shader/Unlit - Transparent Colored Gray");
            tmpAtlas.spriteMaterial.shader = tmpShader;
            
            AssetBundleRequest bundleTextureLoad = bundle.LoadAsync(
                       "Main",
                       typeof(Texture)
                       );
            yield return bundleTextureLoad;

            Texture tx = bundleTextureLoad.asset as Texture;
            tmpAtlas.spriteMaterial.mainTexture = tx;
        }
        staticAtlasDict[pEnum].replacement = tmpAtlas;
    }

    /// <summary>
    /// Fills the font dictionaries the same way as InitStaticAtlasDict and, through Dictionary.Add,
    /// also may run only once.
    /// </summary>
    public static void InitStaticFontDict()
    {
        UIFont tmpFZL2JWFont = Resources.Load<UIFont>("Font/FZL2JW");
        staticFontDict.Add(StaticFontEnum.FZL2JW, tmpFZL2JWFont);
        staticFontToPathDict.Add(StaticFontEnum.FZL2JW, ArtResManager.FZL2JW_Res_Path);

        UIFont tmpLTCHJFont = Resources.Load<UIFont>("Font/LTCHJ");
        staticFontDict.Add(StaticFontEnum.LTCHJ, tmpLTCHJFont);
        staticFontToPathDict.Add(StaticFontEnum.LTCHJ, ArtResManager.LTHJ_Res_Path);

        UIFont tmpLTHJFont = Resources.Load<UIFont>("Font/LTHJ");
        staticFontDict.Add(StaticFontEnum.LTHJ, tmpLTHJFont);
        staticFontToPathDict.Add(StaticFontEnum.LTHJ, ArtResManager.LTHJ_Res_Path);
    }

    /// <summary>
    /// Set once every font bundle and the login background texture have loaded.
    /// </summary>
    public static bool isFontLoaded = false;

    /// <summary>
    /// Counts successful loads from both the font callbacks and the login background callback; the
    /// goal is font count + 1, so 3 fonts need 4 loads. A failed bundle returns early without
    /// counting, so isFontLoaded then stays false.
    /// </summary>
    public static int loadedFont = 0;

    public static void LoadReplacementFont()
    {
        foreach (KeyValuePair<StaticFontEnum, UIFont> pair in staticFontDict)
        {
            // Copied into a local so each callback keeps its own font key rather than sharing the
            // loop variable.
            StaticFontEnum tmpEnum = pair.Key;
            CoroutineTool.DoCoroutine(

            ArtResManager.LoadFirstRequiredData(
                staticFontToPathDict[tmpEnum],
                delegate(string error, string text, AssetBundle bundle)
                {
                    if (bundle == null)
                    {
                        Debug.LogWarning("BundleRequestFinished : Error : " + error + "  " + tmpEnum.ToString());
                        return;
                    }

                    // The asset name is the path with "Font/" and ".unity3d" removed; for example
                    // "Font/Name.unity3d" becomes "Name".
                    UIFont tmpFont = (bundle.Load(
                        staticFontToPathDict[tmpEnum].Replace("Font/", string.Empty).Replace(".unity3d", string.Empty),
                        typeof(GameObject)
                    ) as GameObject).GetComponent<UIFont>();
                    staticFontDict[tmpEnum].replacement = tmpFont;
                    loadedFont++;

                    // When this particular font arrives, the launch page's loading content is
                    // hidden, whether or not the other loads are done.
                    if (tmpEnum == StaticFontEnum.LTCHJ)
                    {
                        GameManager.Instance.gameLaunchUI.loadingContent.SetActive(false);
                    }
					// Only the callback that brings the count to the target does this. If the
					// initial page is already showing, the launch page is hidden and the initial
					// page takes the loaded background.
					if (loadedFont >= (staticFontDict.Count + 1))
                    {
                        isFontLoaded = true;

                        if (Instance.initialUI != null
                            && Instance.initialUI.IsVisible)
                        {
                            GameManager.Instance.gameLaunchUI.pageObject.gameObject.SetActive(false);
                            Instance.initialUI.backgroundTexture.mainTexture =
                                GameManager.Instance.gameLoadUI.backgroundTexture.mainTexture;
                        }
                    }
                }
                ), null
            );
        }

        string resPath = ArtResManager.loginMain_Res_Path;
        // Built once and kept in a static field, so later calls reuse the same handler.
        if (LoginMainFile == null)
        {
            LoginMainFile = delegate(string error, string text, AssetBundle bundle)
            {
                if (bundle == null)
                {
                    Debug.LogWarning("BundleRequestFinished : Error : " + error + "  " + ArtResManager.loginMain_Res_Path);
                    return;
                }

                Texture tempTexture = bundle.Load("login_main", typeof(Texture)) as Texture;
                GameManager.Instance.gameLoadUI.backgroundTexture.mainTexture = tempTexture;
                // The login background counts toward the same total as the fonts, so whichever
                // load finishes last marks loading complete.
                loadedFont++;
				if (loadedFont >= (staticFontDict.Count + 1))
                {
                    isFontLoaded = true;

                    if (Instance.initialUI != null
                        && Instance.initialUI.IsVisible)
                    {
                        GameManager.Instance.gameLaunchUI.pageObject.gameObject.SetActive(false);
                        Instance.initialUI.backgroundTexture.mainTexture =
                            GameManager.Instance.gameLoadUI.backgroundTexture.mainTexture;
                    }
                }
            };
        }

        CoroutineTool.DoCoroutine(

        ArtResManager.LoadFirstRequiredData(
            resPath,
            LoginMainFile
            ), null
        );
    }
    #endregion

    #region weixin
    public void ShareWXSuccess()
    {
        // Runs through CoroutineTool rather than this component's StartCoroutine.
        CoroutineTool.DoCoroutine(ShareWXSuccessDelay(), null);
    }

    private IEnumerator ShareWXSuccessDelay()
    {
        // The share reward is granted 0.4 seconds after the success callback, not at once.
        yield return new WaitForSeconds(0.4f);
        Player.GainShareWXReward();
    }

    private void InitWXShare()
    {
        // Starts the share icon download, or the disk cache lookup, in a coroutine.
        CoroutineTool.DoCoroutine(GetWXIconTexture("http://data1.example/images/share/share_1.png"), null);
    }

    /// <summary>
    /// The file in the temp folder is checked first and its bytes used if it is not empty, with no
    /// download. Otherwise the image is downloaded, encoded as PNG and written to that file. A
    /// download error leaves wxIconBytes as it was. A failed write is only logged, and the bytes
    /// stay in memory.
    /// </summary>
    private IEnumerator GetWXIconTexture(string url)
    {
        string shareIconPath = Application.persistentDataPath + "/temp/" + "share.png";
        string shareIconDir = Application.persistentDataPath + "/temp/";

        if (System.IO.File.Exists(shareIconPath))
        {
            wxIconBytes = System.IO.File.ReadAllBytes(shareIconPath);
        }

        if (wxIconBytes != null && wxIconBytes.Length > 0)
        {
            Debug.LogWarning(wxIconBytes.Length);
            yield break;
        }

        WWW www = new WWW(url);
        yield return www;
        if (www.isDone && www.error == null)
        {
            wxIconTexture = www.texture;
            Debug.Log(wxIconTexture.width + "  " + wxIconTexture.height);
            wxIconBytes = wxIconTexture.EncodeToPNG();

            try
            {
                // The folder is created first because File.Create fails when the temp folder does
                // not exist.
                System.IO.Directory.CreateDirectory(shareIconDir);
                using (System.IO.FileStream fs = System.IO.File.Create(shareIconPath))
                {
                    fs.Write(wxIconBytes, 0, wxIconBytes.Length);
                }

            }
            catch (System.Exception e)
            {
                Debug.LogWarning(e.ToString());
            }
        }
    }
    #endregion

    #region Initialization delegate
    /// <summary>
    /// Each init delegate is kept in a static field so PrepareInit creates it only once and
    /// registers the same object again after InitHelper.Reset.
    /// </summary>
    private static System.Action InitActivationSystem = null;

    private static System.Action InitLocalization = null;

    private static System.Action<System.Action<float>> InitStaticAtlasStep = null;

    private static System.Action<System.Action> InitDynamicAtlas = null;

    private static System.Action InitMainUIArgs = null;

    private static System.Action InitOtherUIArgs = null;
    private static System.Action InitOtherUIArgs2 = null;
    private static System.Action InitOtherUIArgs3 = null;
    private static System.Action InitOtherUIArgs4 = null;
    private static System.Action InitOtherUIArgs5 = null;


    private static System.Action InitIndependentUIArgs = null;

    private static System.Action InitNormalUIArgs = null;

    private static System.Action InitCityUIArgs = null;

    private static System.Action InitCityDetailUIArgs = null;

    private static System.Action InitBuildingUIArgs = null;

    private static System.Action InitWorkShopUIArgs = null;

    /// <summary>
    /// Handler for the login background bundle, created lazily in LoadReplacementFont.
    /// </summary>
    private static ArtResManager.LoadBandleFinishedHandler LoginMainFile = null;
    #endregion
}

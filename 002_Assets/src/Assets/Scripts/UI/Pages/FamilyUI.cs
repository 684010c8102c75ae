/*
 * Runs the family page: a browse, search and create view for players with no family, or an
 * in-family view with chat, check-in, member management and several tabbed panels. Init subscribes
 * to Player and team-storage events and fills the tab table. SetPageVisible(true) passes
 * AfterLoadAtlas to the family atlas provider, and AfterLoadAtlas then picks which of the two
 * views to show. Each NetworkManager reply is a JsonObject whose "code" is compared with CODE_OK
 * before local state changes. Chat, family, member and team rows are pooled by moving idle rows
 * under a recycle transform. Team data is regrouped by team id, and a pending hero and target team
 * let a quit request chain into a join request.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using SimpleJson;
using System.Text;
using System.Globalization;

/// <summary>
/// Its public widget fields are not assigned anywhere in this class, yet Init and the refresh
/// methods read them directly, so they must be set on the component before Init is called.
/// </summary>
public class FamilyUI : BaseUI
{
    public UISprite background1;
    public Transform recycle;
    public GameObject inFamilyContent;
    public GameObject goToHomeButton;
    public UISprite blueMaskSprite;

    public FamilyIconContent familyIconContent;
    public UILabel familyNameLabel;
    public bool ShowPkLog { get; set; }

    // tabContent
    public GameObject tabContent;

    // ManageContent
    public GameObject manageContent;

    // TeamContent
    public GameObject teamContent;

    // FightTeamContent
    public GameObject fightTeamContent;

    // SceneContent
    public UIScrollView sceneScrollView;
    public FamilyMapContent familyMapContent;
    public FamilyPetTowerContent familyPetTowerContent;

    // inFamilyContent
    public UILabel announcementLabel;
    public UILabel inFamilyContentTitleLabel;

    public GameObject changeFamilyAnnouncement;
    public GameObject emailAll;
    public GameObject joinRule;

    public UITable chatContentTable;
    public UIScrollView chatScrollView;
    public UIInput chatInput;

    /// <summary>
    /// Chat rows currently parented under chatContentTable. RefreshChatContent keeps their count
    /// equal to Player.Family.ChatList.Count and binds row i to message i.
    /// </summary>
    List<ChatAgentItem> chatContentItemList = new List<ChatAgentItem>(20);
    /// <summary>
    /// Idle chat rows parked under recycle. AddNewChatItemToUsedItemList takes from the front of
    /// this list before it instantiates anything new.
    /// </summary>
    List<ChatAgentItem> recycledChatContentItemList = new List<ChatAgentItem>(10);
    /// <summary>
    /// Loaded from Resources the first time a chat row is needed and the idle list is empty, then
    /// kept for later instantiations.
    /// </summary>
    GameObject chatContentPrefab;

    public GameObject unreadMessageDot;

    /// <summary>
    /// Every tab handler sets background1 to this same height, whichever tab it opens.
    /// </summary>
    int background_chat_height = 972;

    public UILabel dateLabel;
    public GameObject buttonCheckInCheckedContent;
    public GameObject buttonCheckInNotCheckedContent;
    /// <summary>
    /// One item per weekday, indexed from Monday as 0 to Sunday as 6 by RefreshCheckInContent. Each
    /// index also reads the same index of the signing data list for the family level, so that list
    /// needs at least as many entries as this one.
    /// </summary>
    public List<CheckInItem> checkItemList;
    public UILabel checkInLogLabel;
    public UIScrollView checkInLogScrollView;

    public UIProgressBar levelUpSlider;
    public UILabel levelUpSliderLabel;
    public UILabel levelUpInfoLabel;
    public GameObject levelUpButton;

    public GameObject uncheckInDot;

    public FamilyIconContent checkInFamilyIconContent;
    public UITable familyMemberItemTable;
    public UILabel familyIDLabel;
    public UILabel familyMemberCountLabel;
    public UILabel dismissLabel;

    /// <summary>
    /// Member rows in the member table. RefreshManageContent recycles all of them and rebuilds the
    /// list on every refresh.
    /// </summary>
    List<FamilyMemberItem> familyMemberItemList = new List<FamilyMemberItem>(20);
    List<FamilyMemberItem> recycledFamilyMemberItemList = new List<FamilyMemberItem>(20);
    GameObject familyMemberItemPrefab;

    public UIInput emailTitleInput;
    public UIInput emailContentInput;

    public UIInput familyAnnouncementInput; 
    public UIInput sloganInput;
    public FamilyJoinFilterContent familyJoinFilterContent;

    // notInFamilyContent
    public GameObject notInFamilyContent;
    public GameObject familyListObject;
    public GameObject createFamilyObject;
    public GameObject searchFamilyObject;

    public GameObject buttonJoinAvailableContent;
    public GameObject buttonJoinNotAvailableContent;

    public UITable familyItemTable;
    /// <summary>
    /// Rows of the family browse list. Both search callbacks recycle all rows before binding new
    /// results.
    /// </summary>
    List<FamilyItem> familyItemList = new List<FamilyItem>(10);
    List<FamilyItem> recycledFamilyItemList = new List<FamilyItem>(10);
    GameObject familyItemPrefab;
    /// <summary>
    /// Row the player last tapped in the browse list. When it is null the join button shows its
    /// disabled state, and both search callbacks reset it to null.
    /// </summary>
    FamilyItem selectedFamilyItem;

    public UILabel createFamilyTitleLabel;
    public UILabel createFamilyTipLabel;
    public UIInput familyNameInput;
    public UILabel enterNameLabel;
    public UILabel changeNameTipLabel;
    public FamilyIconContent selectedFamilyIconContent;
    public UILabel buttonConfirmLabel;

    public UIInput familyIDInput;

    /// <summary>
    /// Sub-panel inside tabContent. Several tab handlers compare against currentTab so that tapping
    /// the open tab a second time hides tabContent.
    /// </summary>
    enum Tab
    {
        Chat, 
        CheckIn, 
        Manage,
        FamilyTeam,
        Shop,
        Enemy,
        AttackCity,
        Rank, 
        Pet,
        FamilyFightTeam
    }

    /// <summary>
    /// Starts as Chat, the first enum member, until a tab handler assigns it.
    /// FamilyHasUnreadMessage reads it to decide whether the unread dot should show.
    /// </summary>
    Tab currentTab;

    /// <summary>
    /// Init adds handlers for eight tabs. Pet and FamilyFightTeam are not entered.
    /// </summary>
    Dictionary<Tab, Action> tabActionDict = new Dictionary<Tab, Action>(4);

    /// <summary>
    /// Created on the first log reply and emptied at the start of each GetFamilyLogFinish call, so
    /// the label is rebuilt from scratch every time.
    /// </summary>
    StringBuilder checkLogStringBuildier;
    int selectedFamilyIconId;
    int selectedFamilyIconOutlineId;
    string selectedFamilyIconString = string.Empty;

    public FamilyShopContent familyShopContent;
    public FamilyEnemyLogContent familyEnemyLogContent;
    public FamilyAttackCityContent familyAttackCityContent;
    public FamilyMoneyPacketContent familyMoneyPacketContent;
    public FamilyFightTeamContent familyFightTeamContent;
    /// <summary>
    /// Setting the id redraws the preview widget with all three current selections, so the three
    /// values can be assigned in any order. Each assignment causes one redraw.
    /// </summary>
    public int SelectedFamilyIconId
    {
        get
        {
            return selectedFamilyIconId;
        }
        set
        {
            selectedFamilyIconId = value;
            RefeshSelectedFamilyIcon();
        }
    }

    public int SelectedFamilyIconOutlineId
    {
        get
        {
            return selectedFamilyIconOutlineId;
        }
        set
        {
            selectedFamilyIconOutlineId = value;
            RefreshSelectedFamilyOutlineIcon();
        }
    }

    /// <summary>
    /// This setter calls the outline refresh as well. That refresh resets the same preview widget
    /// with the same three values.
    /// </summary>
    public string SelectedFamilyIconString
    {
        get
        {
            return selectedFamilyIconString;
        }
        set
        {
            selectedFamilyIconString = value;
            RefreshSelectedFamilyOutlineIcon();
        }
    }

    #region Family Team

    public UITable familyTeamTable;
    public Transform familyTeamRecycle;

    public UIScale buttonScale;
    public UISprite buttonNormalSprite;
    public UISprite buttonGraySprite;
    public UILabel buttonNormalLabel;
    public UILabel buttonGrayLabel;
    public UISprite teamRedDotSprite;
    public GameObject logTabObject;

    public FamilyTeamSummaryContent familyTeamSummaryContent;

    /// <summary>
    /// Team rows placed in familyTeamTable. RemoveAllFamilyTeamItemFromGrid moves them to
    /// familyTeamRecycle, and GetAvailableFamilyTeamItem takes rows from the front of the recycled
    /// list.
    /// </summary>
    List<FamilyTeamItem> familyTeamItemList = new List<FamilyTeamItem>();
    List<FamilyTeamItem> recycledFamilyTeamItemList = new List<FamilyTeamItem>();

    GameObject familyTeamPrefab;
    /// <summary>
    /// Assigned in JoinTeam when a quit succeeds while a hero is still waiting to join.
    /// JoinFamilyTeamCallback calls it after the chained join replies.
    /// </summary>
    Action<SimpleJson.JsonObject, bool> mFinishCallback;

    /// <summary>
    /// familyTeamMemberList holds the flat member records from the last team-data reply.
    /// RefreshFamilyTeamList groups them by teamId into familyTeamDict and copies each group into
    /// familyTeamList, where it may add one placeholder team.
    /// </summary>
    List<FamilyTeam> familyTeamList = new List<FamilyTeam>();
    Dictionary<long, FamilyTeam> familyTeamDict = new Dictionary<long, FamilyTeam>();
    List<FamilyTeamMember> familyTeamMemberList = new List<FamilyTeamMember>();

    /// <summary>
    /// Team id for the next join request. 0 means GetAvailableTeamId found no ready team with room.
    /// RefreshFamilyTeamList overwrites it on every refresh, and JoinTeamSuccess resets it to 0.
    /// </summary>
    private long mTargetTeamId = 0;
    /// <summary>
    /// Hero queued to join after any previous hero has left. QuitTeamSuccess sends the join when
    /// this is non-null, and JoinTeamSuccess clears it.
    /// </summary>
    private Hero heroWaitForJoin = null;
    /// <summary>
    /// Init reads this once and clears it. If it was set before Init ran, Init fetches the family
    /// team data immediately.
    /// </summary>
    private bool needGetFamilyTeamData = false;
    /// <summary>
    /// JoinFamilyTeamCallback clears it after a successful join and calls Rollback after a failed
    /// one. It is exposed through FamilyTeamRollback.
    /// </summary>
    private FamlyTeamHeroDispatchRollback mFamilyTeamRollback = new FamlyTeamHeroDispatchRollback();

    /// <summary>
    /// activeInHierarchy is false whenever the page or any parent is inactive, even if tabContent
    /// itself is active. The tab handlers test activeSelf instead.
    /// </summary>
    public bool IsTabContentActive
    {
        get
        {
            return tabContent.activeInHierarchy;
        }
    }

    public bool NeedGetFamilyTeamData
    {
        get
        {
            return needGetFamilyTeamData;
        }
        set
        {
            needGetFamilyTeamData = value;
        }
    }

    public FamlyTeamHeroDispatchRollback FamilyTeamRollback
    {
        get
        {
            return mFamilyTeamRollback;
        }
        set
        {
            mFamilyTeamRollback = value;
        }
    }

    #endregion

    #region FightTeam
    public ChooseFamilyTeamTypeDialog chooseFamilyTeamDialog;    
    #endregion

    public System.Action Event_FamilyAtlas_Loaded;
    public UIAtlas familyAtlas;
    /// <summary>
    /// Passed with pageGameObject to the dynamic atlas provider each time the page is shown.
    /// </summary>
    public UISprite[] dynamicSprites;

    public AssetBundle assetBundle;
    public UISprite familyMoneyPacketRedDotSprite;
    public Transform familyHelpTransform;

    public UITexture cityTexture;

    /// <summary>
    /// Registers this instance on UISystem and hides the page. Event subscriptions happen only in
    /// Init, which is a separate call.
    /// </summary>
    void Start()
    {
        if (UISystem.Instance != null)
        {
            UISystem.Instance.familyUI = this;           
        }
        pageGameObject.SetActive(false);        
    }

    /// <summary>
    /// One-time setup. It subscribes to Player, team-storage and input events, registers the tab
    /// handlers, initializes the child contents and, if the player already has a family, requests
    /// its info. Dictionary.Add throws on a duplicate key, so a second call would fail at the first
    /// tab entry after its event handlers had been added a second time.
    /// </summary>
    public void Init()
    {
        Player.Instance.Event_GetFamilyInfo += GetFamilyInfo;
        Player.Instance.Event_FamilyQuited += PlayerFamilyDismissedOrQuited;
        Player.Instance.Event_FamilyDismissed += PlayerFamilyDismissedOrQuited;
        Player.Instance.Event_FamilyLost += OnFamilyLost;
        
        // FamilyId 0 means no family. The delegate passed to RequestFamilyInfo picks the dismiss
        // or quit wording from the role, then asks the money packet content for its giver data.
        if (Player.FamilyId != 0)
        {
            Player.RequestFamilyInfo(-1, delegate()
            {
                if (Player.FamilyRole == FamilyRole.Owner)
                {
                    dismissLabel.text = TextManager.GetText("dismiss_family");
                }
                else
                {
                    dismissLabel.text = TextManager.GetText("quit_family");
                }
                familyMoneyPacketContent.RequestMoneyPacketGiverDatas();
            });
        }

        // selectedFamilyItem has not been assigned yet at this point, so this sets the disabled
        // join state.
        buttonJoinAvailableContent.SetActive(selectedFamilyItem != null);
        buttonJoinNotAvailableContent.SetActive(selectedFamilyItem == null);

        // With selectAllTextOnFocus off, focusing an input keeps its current text instead of
        // selecting all of it for replacement.
        chatInput.selectAllTextOnFocus = false;

        familyNameInput.selectAllTextOnFocus = false;
        familyAnnouncementInput.selectAllTextOnFocus = false;
        familyIDInput.selectAllTextOnFocus = false;

        tabActionDict.Add(Tab.Chat, ChatTabOnClick);
        tabActionDict.Add(Tab.CheckIn, CheckInTabOnClick);
        tabActionDict.Add(Tab.Manage, ManageTabOnClick);
        tabActionDict.Add(Tab.FamilyTeam, FamilyTeamTabOnClick);
        tabActionDict.Add(Tab.Shop, ShopTabOnClick);
        tabActionDict.Add(Tab.Enemy, EnemyOnClick);
        tabActionDict.Add(Tab.AttackCity, AttackCityOnClick);
        tabActionDict.Add(Tab.Rank, RankOnClick);

        // The button state and the reminder dot both follow Player.TodayCheckIn.
        // FamilyCheckInFinish updates them again after a successful check-in.
        buttonCheckInCheckedContent.SetActive(Player.TodayCheckIn);
        buttonCheckInNotCheckedContent.SetActive(! Player.TodayCheckIn);
        uncheckInDot.SetActive(! Player.TodayCheckIn);

        // Family Team
        familyTeamPrefab = Resources.Load("Prefab/FamilyTeamItem") as GameObject;

        // A team state change updates both the join button and the red dot. A fight-team state
        // change updates only the red dot, which combines the two states.
        Player.Instance.Event_FamilyTeamStateChanged += UpdateJoinButtonLabel;
        Player.Instance.Event_FamilyTeamStateChanged += UpdateTeamRedDot;
        Player.Instance.Event_FamilyFightTeamStateChanged += UpdateTeamRedDot;

        // This is an anonymous delegate, so it cannot be removed later with -=.
        GameSystem.MyFamilyTeamStorage.Event_Hero_Changed += delegate(Hero hero)
        {
            UpdateJoinButtonLabel();
        };        

        if (NeedGetFamilyTeamData)
        {
            NetworkManager.GetFamilyTeamData(Player.FamilyId, GetFamilyTeamDataCallback);
            NeedGetFamilyTeamData = false;
        }
        
        // family team log button
        if (Constant.ENABLE_FAMILY_TEAM != 0)
        {
        }
        else
        {
            // With family teams disabled by the constant, the log tab is hidden.
            // FamilyTeamTabOnClick also returns early in that case.
            logTabObject.SetActive(false);
        }

        // Each edit of the name field re-evaluates whether the cost tip should be visible.
        EventDelegate.Add(familyNameInput.onChange, UpdateChangeFamilyNameTip);                
        // Leaving the UI queue releases the family atlas, in the same way that
        // SetPageVisible(false) does.
        Event_QuitQueue += delegate(BaseUI obj)
        {
            DynamicAtlasProvider.Instance.CancelProvideAtlasForPage(DynamicAtlasEnum.Family, pageGameObject);
        };

        // Child contents are initialized after this page's own subscriptions. tabContent starts
        // hidden until a tab handler opens it.
        familyMoneyPacketContent.Init();
        familyJoinFilterContent.Init();
        familyMapContent.Init();
        familyPetTowerContent.Init();
        familyFightTeamContent.Init();

        tabContent.SetActive(false);

        // After every drag on the scene view, SpringPanelToCenter pulls it back.
        sceneScrollView.onDragFinished += SpringPanelToCenter;

        // force = true reloads the city texture even when one is already assigned. Below the entry
        // level, loading waits until LoadCityTexture is called with no texture set.
        if (City.CityLevel >= Constant.ENTER_FAMILY_LEVEL)
        {
            LoadCityTexture(true);
        }
    }

    /// <summary>
    /// Handles Player's family-info event. It subscribes to events on the Player.Family object
    /// current at that moment, copies the announcement, slogan and entry level into their editors
    /// so edits start from the server values, and updates the money packet dot.
    /// </summary>
    void GetFamilyInfo()
    {
        Player.Family.Event_LevelChanged += FamilyLevelChanged;
        Player.Family.Event_ActivenessChanged += FamilyActivenessChanged;
        Player.Family.Event_UnreadMessage += FamilyHasUnreadMessage;
        Player.Family.Event_HasNewMoneyPacket += UpdateFamilyMoneyPacketRedDot;

        familyAnnouncementInput.value = Player.Family.Announcement;
        sloganInput.value = Player.Family.Slogan;
        familyJoinFilterContent.RequiredCityLevel =  Player.Family.MinLevelToEnter;

        UpdateFamilyMoneyPacketRedDot();
    }

    /// <summary>
    /// Clears the chat rows whenever the family is left. Only while this page is visible does it
    /// pop back to cityUI, reopen playerInfoUI if it had been showing, close the tab panel and
    /// invoke the city button handler.
    /// </summary>
    void PlayerFamilyDismissedOrQuited()
    {
        RecycleAllFamilyChatContentItem();
        if (IsVisible)
        {
            if (UISystem.Instance.playerInfoUI.IsVisible)
            {
                UISystem.PopPageStopAt(UISystem.Instance.cityUI);
                UISystem.Instance.playerInfoUI.SetPageVisible(true);
            }
            else
            {
                UISystem.PopPageStopAt(UISystem.Instance.cityUI);
            }

            tabContent.SetActive(false);
            UISystem.Instance.mainUI.ButtonCityOnClick();
        }
    }

    /// <summary>
    /// Latest requested visibility. AfterLoadAtlas reads it when the atlas provider calls back, so
    /// it applies whichever request came last.
    /// </summary>
    bool mPageVisible;
    /// <summary>
    /// Showing happens in two steps: this requests the family atlas, and base.SetPageVisible(true)
    /// runs only in AfterLoadAtlas. Hiding calls the base at once, releases the atlas and shows
    /// cityUI. popStackCount and changeVisibleCount are not forwarded to the base call.
    /// </summary>
    public override void SetPageVisible(bool visible, int popStackCount = 0, int changeVisibleCount = 0)
    {
        mPageVisible = visible;
        if (visible)
        {
            // The flag is saved before the dialog opens, so the once-only tip appears on the first
            // visit and not again.
            if (!OnceHelpTipRecorder.LoadShowState(OnceHelpTipKey.family))
            {
                OnceHelpTipRecorder.SaveShowState(OnceHelpTipKey.family, true);
                UISystem.ShowHelpTipOnceDialog(LocalizationTool.GetText("once_help_tip_family"), LocalizationTool.GetText("once_help_title_family"), familyHelpTransform);
            }
            if (Player.FamilyId > 0 && Player.Family != null)
            {
                // When a family is already loaded, the pages stacked above mainUI are popped
                // before the atlas request.
                UISystem.PopPageStopAt(UISystem.Instance.mainUI);
            }
            DynamicAtlasProvider.Instance.ProvideAtlasForPage(DynamicAtlasEnum.Family, pageGameObject, dynamicSprites, AfterLoadAtlas);            
        }
        else
        {
            base.SetPageVisible(false);
            DynamicAtlasProvider.Instance.CancelProvideAtlasForPage(DynamicAtlasEnum.Family, pageGameObject);
            UISystem.Instance.cityUI.SetPageVisible(true);
        }
    }

    /// <summary>
    /// A level change alters the level data, so both the activeness bar and the weekly signing data
    /// for the new level are refreshed.
    /// </summary>
    void FamilyLevelChanged()
    {
        RefreshFamilyLevelUpInfo();
        RefreshCheckInContent();
    }

    void FamilyActivenessChanged()
    {
        RefreshFamilyLevelUpInfo();
    }

    /// <summary>
    /// While the page is visible, the dot shows only if a tab other than Chat is current, and new
    /// family info is requested. RequestFamilyInfo gets the time of the last chat entry in the
    /// list, or -1 when there is none. While the page is hidden, only the dot is turned on.
    /// </summary>
    void FamilyHasUnreadMessage()
    {
        if (IsVisible)
        {
            if (currentTab == Tab.Chat)
            {
                unreadMessageDot.SetActive(false);
                UISystem.Instance.cityUI.MarkAllFamilyMessagedRead();                
            }
            else
            {
                unreadMessageDot.SetActive(true);
            }
            Player.Family.ChatNeedUpdate = false;
            if (Player.Family.LastFamilyChatInList != null)
            {
                Player.RequestFamilyInfo(Player.Family.LastFamilyChatInList.time, RequestFamilyInfoFinish);
            }
            else
            {
                Player.RequestFamilyInfo(-1, RequestFamilyInfoFinish);
            }
        }
        else
        {
            unreadMessageDot.SetActive(true);
        }        
    }

    /// <summary>
    /// Fills the title, activeness bar and level-up hint. For example, Activeness 30 and
    /// ActiveValue 120 give a bar value of 0.25, the label "30/120" and needActiveValue 90, so the
    /// hint shows 90 and the next level and the level-up button stays hidden. Once Activeness
    /// reaches ActiveValue, needActiveValue is 0 or less, so the button shows and the hint hides.
    /// </summary>
    void RefreshFamilyLevelUpInfo()
    {
        inFamilyContentTitleLabel.text = string.Format("{0}  {1}",  string.Format(LocalizationTool.GetText("level_"), Player.Family.Level), Player.Family.Name);
        levelUpSlider.value = (float)Player.Family.Activeness / (float)Player.Family.LevelData.ActiveValue;
        levelUpSliderLabel.text = string.Format("{0}/{1}" , Player.Family.Activeness, Player.Family.LevelData.ActiveValue);

        int needActiveValue = Player.Family.LevelData.ActiveValue - Player.Family.Activeness;
        levelUpInfoLabel.text = string.Format(TextManager.GetText("family_level_up_info"), needActiveValue, Player.Family.Level + 1);
        levelUpButton.SetActive(needActiveValue <= 0);
        levelUpInfoLabel.gameObject.SetActive(needActiveValue > 0);
    }

    /// <summary>
    /// Switches to the in-family view and requests family info. RequestFamilyInfoFinish then
    /// redraws every panel. The announcement, email and join-rule popups are closed so each starts
    /// hidden.
    /// </summary>
    void ShowInFamilyContent()
    {
        notInFamilyContent.SetActive(false);
        inFamilyContent.SetActive(true);
        Player.Family.ChatNeedUpdate = false;

        if (Player.Family != null && Player.Family.LastFamilyChatInList != null)
        {
            Player.RequestFamilyInfo(Player.Family.LastFamilyChatInList.time, RequestFamilyInfoFinish);
        }
        else
        {
            Player.RequestFamilyInfo(-1, RequestFamilyInfoFinish);
        }


        changeFamilyAnnouncement.SetActive(false);
        emailAll.SetActive(false);
        joinRule.SetActive(false);
    }

    /// <summary>
    /// Switches to the browse view and requests the full family list. The join button is forced to
    /// its disabled state, and SearchAllFamilyFinish clears the selection once the list arrives.
    /// </summary>
    void ShowNotInFamilyContent()
    {
        notInFamilyContent.SetActive(true);
        inFamilyContent.SetActive(false);
        inFamilyContent.SetActive(false);
        familyListObject.SetActive(true);
        createFamilyObject.SetActive(false);
        searchFamilyObject.SetActive(false);

        NetworkManager.SearchAllFamily(SearchAllFamilyFinish);

        buttonJoinNotAvailableContent.SetActive(true);
        buttonJoinAvailableContent.SetActive(false);

    }

    /// <summary>
    /// Reads Player.Family without a null check, so callers must have loaded the family first. It
    /// redraws the title, announcement, activeness, chat, check-in and member panels from it.
    /// </summary>
    public void RefreshFamilyContent()
    {
        LoadCityTexture();
        inFamilyContentTitleLabel.text = string.Format("{0}  {1}", string.Format(LocalizationTool.GetText("level_"), Player.Family.Level), Player.Family.Name);
        announcementLabel.text = Player.Family.Announcement;
        RefreshFamilyLevelUpInfo();
        RefreshChatContent();
        RefreshCheckInContent();
        RefreshManageContent();
    }

    /// <summary>
    /// Resizes the pooled rows to match ChatList, then rebinds them by index. For example, 12 rows
    /// and 9 messages give delta 3, so three rows move to the idle list; 9 rows and 12 messages
    /// give delta -3, so three rows are added. Each row is named after its message time, with "-d"
    /// appended unless the entry is a time marker.
    /// </summary>
    void RefreshChatContent()
    {
        int delta = chatContentItemList.Count - Player.Family.ChatList.Count;
        if (delta > 0)
        {
            for (int i = 0; i < delta; i++)
            {
                RecycleChatItemFromUsedItemList();
            }
        }
        else if (delta < 0)
        {
            for (int i = 0; i < -delta; i++)
            {
                AddNewChatItemToUsedItemList();
            }
        }

        for (int i = 0; i < Player.Family.ChatList.Count; i++)
        {
            chatContentItemList[i].CommonChatData = Player.Family.ChatList[i];
            chatContentItemList[i].name = Player.Family.ChatList[i].time.ToString();
            if (Player.Family.ChatList[i].chatType != ChatType.chatTime)
            {
                chatContentItemList[i].name += "-d";
            }
        }

        chatContentTable.Reposition();

        // When the content is taller than the panel, the bottom of the content is pinned;
        // otherwise the top is pinned. ResetPosition then applies the pivot. The check is skipped
        // while the scroll view has no panel.
        if (chatScrollView.panel != null)
        {
            if (chatScrollView.shouldMoveVertically)
            {
                chatScrollView.contentPivot = UIWidget.Pivot.Bottom;
            }
            else
            {
                chatScrollView.contentPivot = UIWidget.Pivot.Top;
            }
            chatScrollView.ResetPosition();
        }

    }

    /// <summary>
    /// The date label uses Japanese formatting when the channel name contains "japan", and Chinese
    /// formatting otherwise.
    /// </summary>
    void RefreshCheckInContent()
    {
        if (NetworkManager.GetChannelName().Contains("japan"))
        {
            dateLabel.text = DateTime.Now.ToString("yyyy/MM/dd(ddd)", CultureInfo.CreateSpecificCulture("ja-JP"));
        }
        else
        {
            dateLabel.text = DateTime.Now.ToString("yyyy-MM-dd, dddd", CultureInfo.CreateSpecificCulture("zh-CN"));
        }

        

        System.DateTime serverDateTime = System.DateTime.Now;

        // DayOfWeek counts Sunday as 0, so subtracting 1 and wrapping negatives by adding 7 gives
        // Monday 0 through Sunday 6. On a Wednesday (3) the index is 2: items 0 and 1 become
        // history, item 2 is today and items 3 to 6 are future.
        int todayIndexInWeek = (int)serverDateTime.ToLocalTime().DayOfWeek - 1;
        if (todayIndexInWeek < 0)
        {
            todayIndexInWeek += 7;
        }

        int i = 0;
        List<SLGSanGuo.DataClass.FamilySigningData> dataList = DataManager.GetFamilySigningData(Player.Family.Level);
        foreach (CheckInItem item in checkItemList)
        {
            item.FamilySigningData = dataList[i];
            if (i < todayIndexInWeek)
            {
                // Past days always display as unchecked. Only today's item reflects
                // Player.TodayCheckIn.
                item.SetAsHistory();
                item.IsChecked = false;
            }
            else if (i == todayIndexInWeek)
            {
                item.SetAsToday();
                item.IsChecked = Player.TodayCheckIn;
            }
            else
            {
                item.SetAsFuture();
                item.IsChecked = false;
            }
            i++;
        }

        RefreshCheckInFamilyIconContent();
    }

    /// <summary>
    /// Returns without changes when there is no family. Otherwise it updates the member count
    /// against the level's limit and the family ID, then rebuilds every member row from MemberList.
    /// </summary>
    void RefreshManageContent()
    {
        if(Player.Family == null)
        {
            return;
        }

        familyMemberCountLabel.text = string.Format("{0} {1}/{2}", TextManager.GetText("family_member"), Player.Family.MemberNumber, Player.Family.LevelData.MemberLimit);
        familyIDLabel.text = string.Format("{0} ID\n{1}", TextManager.GetText("family"), Player.Family.ID);

        RecycleAllFamilyMemberItem();
        int index = 1;
        foreach (FamilyMember item in Player.Family.MemberList)
        {
            FamilyMemberItem familyMemberItem = GetAnFamilyMemberItem();
            if (item.role != FamilyRole.Owner)
            {
                // The owner is named "0" and everyone else "1" plus a four-digit counter, for
                // example "10003" for the third entry. In name order the owner therefore comes
                // first and the rest keep list order. The counter also advances for the owner.
                familyMemberItem.name = string.Format("1{0:0000}", index);
            }
            else
            {
                familyMemberItem.name = "0";
            }
            familyMemberItem.FamilyMember = item;
            index++;
        }
        familyMemberItemTable.Reposition();
    }

    /// <summary>
    /// Redraws the check-in icon and the page header icon and name from the family. Nothing happens
    /// when there is no family.
    /// </summary>
    void RefreshCheckInFamilyIconContent()
    {
        if (Player.Family == null)
        {
            return;
        }
        checkInFamilyIconContent.Reset(Player.Family.FamilyIconId, Player.Family.FamilyIconOutlineId, Player.Family.FamilyIconString);
        UpdateFamilyInfo();
    }

    void RefeshSelectedFamilyIcon()
    {
        selectedFamilyIconContent.Reset(SelectedFamilyIconId, SelectedFamilyIconOutlineId, SelectedFamilyIconString);
    }

    void RefreshSelectedFamilyOutlineIcon()
    {
        selectedFamilyIconContent.Reset(SelectedFamilyIconId, SelectedFamilyIconOutlineId, SelectedFamilyIconString);
    }

    /// <summary>
    /// Turns the shared name and icon dialog into the create form. Only the preview widget is reset
    /// to 0, 0 and empty; SelectedFamilyIconId and its siblings keep their previous values, and
    /// those fields are what CreateFamily and the later icon change send.
    /// </summary>
    public void ButtonCreateFamilyOnClick()
    {
        createFamilyObject.SetActive(true);
        buttonConfirmLabel.text = LocalizationTool.GetText("create");

        
        createFamilyTitleLabel.text = LocalizationTool.GetText("create_family");
        createFamilyTipLabel.text = string.Format(LocalizationTool.GetText("family_create_cost_tip_"), Constant.CREATE_FAMILY_COST);
        enterNameLabel.text = LocalizationTool.GetText("enter_family_name");

        selectedFamilyIconContent.Reset(0, 0, string.Empty);
        UpdateChangeFamilyNameTip();
    }

    public void ButtonSearchFamilyOnClick()
    {
        searchFamilyObject.SetActive(true);
    }

    /// <summary>
    /// Input that does not parse as an int is ignored, without any message.
    /// </summary>
    public void ButtonDoSearchFamilyOnClick()
    {
        int id;
        if (!int.TryParse(familyIDInput.value, out id))
        {
            return;
        }
        NetworkManager.SearchFamilyByID(id, SearchFamilyByIDFinish);
    }

    public void ButtonRefreshFamilyOnClick()
    {
        NetworkManager.SearchAllFamily(SearchAllFamilyFinish);
    }

    /// <summary>
    /// buttonJoinAvailableContent is active only while a row is selected, so it also guards the
    /// selectedFamilyItem dereference. The city level must be at least the family's
    /// MinLevelToEnter, otherwise a dialog is shown instead of the request.
    /// </summary>
    public void ButtonJoinFamilyOnClick()
    {
        if (buttonJoinAvailableContent.activeSelf)
        {
            if (City.CityLevel >= selectedFamilyItem.Family.MinLevelToEnter)
            {
                NetworkManager.JoinFamily(selectedFamilyItem.Family.ID, JoinFamilyFinish);
            }
            else
            {
                UISystem.ShowDialog(LocalizationTool.GetText("not_satisfy_family_entry_requirement"), null, ConfirmStyle.NoButton, XiaoChanStyle.naughty);
            }
        }
    }

    /// <summary>
    /// The "Black" handlers close the overlay whose backdrop was tapped. This one hides the whole
    /// page through SetPageVisible(false).
    /// </summary>
    public void BlackOnClick()
    {
        SetPageVisible(false);
    }

    public void CreateFamilyBlackOnClick()
    {
        createFamilyObject.SetActive(false);
    }

    public void SearchFamilyBlackOnClick()
    {
        searchFamilyObject.SetActive(false);
    }

    public void ChangeFamilyAnnouncementBlackOnClick()
    {
        changeFamilyAnnouncement.SetActive(false);
    }

    public void EmailAllBlackOnClick()
    {
        emailAll.SetActive(false);
    }

    public void JoinRuleBlackOnlick()
    {
        joinRule.SetActive(false);
    }

    /// <summary>
    /// The tapped row is found through UIEventTrigger.current, which GetAnFamilyItem wires to this
    /// handler. Selected is then true on that row only, and the join button follows whether a row
    /// was found.
    /// </summary>
    public void FamilyItemOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        selectedFamilyItem = UIEventTrigger.current.GetComponent<FamilyItem>();

        buttonJoinAvailableContent.SetActive(selectedFamilyItem != null);
        buttonJoinNotAvailableContent.SetActive(selectedFamilyItem == null);

        foreach (FamilyItem item in familyItemList)
        {
            item.Selected = (item == selectedFamilyItem);
        }
    }

    /// <summary>
    /// Opens the player info page, using the "mine" type when the tapped member is the current
    /// player and the family type otherwise.
    /// </summary>
    public void FamilyMemberItemOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        FamilyMemberItem item = UIEventTrigger.current.GetComponent<FamilyMemberItem>();
        if (item.FamilyMember.uid != Player.UID)
        {
            UISystem.Instance.playerInfoUI.EnterMeWithPlayerInfoTypeAndPlayerId(PlayerInfoType.family, item.FamilyMember.uid, PKType.FromFamily, null);
        }
        else
        {
            UISystem.Instance.playerInfoUI.EnterMeWithPlayerInfoTypeAndPlayerId(PlayerInfoType.mine, item.FamilyMember.uid, PKType.FromFamily, null);
        }
    }

    /// <summary>
    /// Sends a request only when the player has not checked in today. A second tap after success
    /// does nothing.
    /// </summary>
    public void ButtonCheckInOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        if (!Player.TodayCheckIn)
        {
            NetworkManager.FamilyCheckIn(FamilyCheckInFinish);
        }
    }

    /// <summary>
    /// Owner and vice owner pass the permission check. Even then, the upgrade request is sent only
    /// when Activeness has reached ActiveValue, and otherwise the tap has no effect.
    /// </summary>
    public void ButtonLevelUpOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        if (CheckHasPermission(FamilyPermission.levelUp))
        {
            if (Player.Family.Activeness >= Player.Family.LevelData.ActiveValue)
            {
                NetworkManager.FamilyUpgrade(FamilyUpgradeFinish);
            }
        }
        else
        {
            UISystem.ShowDialog(LocalizationTool.GetText("only_family_creator_can_levelup"), null, ConfirmStyle.NoButton, XiaoChanStyle.naughty);
        }
    }

    /// <summary>
    /// The owner is asked to confirm dismissal and everyone else to confirm quitting. Nothing
    /// happens unless the dialog returns true.
    /// </summary>
    public void ButtonDismissOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);

        if (Player.FamilyRole == FamilyRole.Owner)
        {
            UISystem.ShowDialog(TextManager.GetText("confirm_dismiss_family"), null, ConfirmStyle.YesNo, XiaoChanStyle.normal, delegate(bool result)
            {
                if (result)
                {
                    Player.DismissFamily();
                }
            });
        }
        else
        {
            UISystem.ShowDialog(LocalizationTool.GetText("confirm_quit_family"), null, ConfirmStyle.YesNo, XiaoChanStyle.normal, delegate(bool result)
            {
                if (result)
                {
                    Player.QuitFamily();
                }
            });
        }
    }

    /// <summary>
    /// Reuses the create dialog as the settings form for the owner. Assigning the three Selected
    /// properties redraws the preview three times and ends with the family's current icon.
    /// </summary>
    public void ButtonSettingsOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);

        if (Player.Family != null && CheckHasPermission(FamilyPermission.setting))
        {
            createFamilyObject.SetActive(true);
            buttonConfirmLabel.text = LocalizationTool.GetText("confirm");
            createFamilyTipLabel.text = string.Format(LocalizationTool.GetText("family_setting_cost_tip_"), Constant.CHANGE_FAMILY_NAME_COST);
            createFamilyTitleLabel.text = LocalizationTool.GetText("family_settings");

            enterNameLabel.text = LocalizationTool.GetText("change_family_name");

            familyNameInput.value = Player.Family.Name;
            SelectedFamilyIconId = Player.Family.FamilyIconId;
            SelectedFamilyIconOutlineId = Player.Family.FamilyIconOutlineId;
            SelectedFamilyIconString = Player.Family.FamilyIconString;

            UpdateChangeFamilyNameTip();
            
        }
        else
        {
            UISystem.ShowDialog(LocalizationTool.GetText("only_family_creator_can_modify"), null, ConfirmStyle.NoButton, XiaoChanStyle.naughty);
        }
    }

    public void ButtonAnnouncementOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        if (CheckHasPermission(FamilyPermission.announce))
        {
            changeFamilyAnnouncement.SetActive(true);
        }
        
    }

    /// <summary>
    /// An empty announcement is rejected locally. On success, ChangeFamilyAnnouncementFinish copies
    /// the text into the family and the label.
    /// </summary>
    public void ButtonChangeAnnouncementOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        if(string.IsNullOrEmpty(familyAnnouncementInput.value)){
            UISystem.ShowDialog(TextManager.GetText("family_announcement_cannot_be_empty"), null, ConfirmStyle.NoButton, XiaoChanStyle.naughty);
        }
        else
        {
            NetworkManager.ChangeFamilyAnnouncement(familyAnnouncementInput.value, ChangeFamilyAnnouncementFinish);		
        }
    
    }

    public void ButtonJoinRuleOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        if (CheckHasPermission(FamilyPermission.slogan))
        {
			joinRule.SetActive(true);
        }
    }

    /// <summary>
    /// The slogan and the filter's required city level are sent in one request. An empty slogan is
    /// rejected before any request is made.
    /// </summary>
    public void ButtonSaveJoinRuleOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        if (string.IsNullOrEmpty(sloganInput.value))
        {
            UISystem.ShowDialog(TextManager.GetText("family_slogan_cannot_be_empty"), null, ConfirmStyle.NoButton, XiaoChanStyle.naughty);
        }
        else
        {
            NetworkManager.ChangeFamilySlogan(sloganInput.value,
									familyJoinFilterContent.RequiredCityLevel,
                                    ChangeFamilySloganFinish);			
        }    
    }

    public void ButtonEmailAllOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        if (CheckHasPermission(FamilyPermission.mail))
        {
            emailAll.SetActive(true);
        }
    }

    /// <summary>
    /// The checks run in order: both fields required, title at most 12 characters, content at most
    /// 100. A 13-character title with a 150-character content therefore reports only the title
    /// error.
    /// </summary>
    public void ButtonSendEmailToAllMemberOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        if(string.IsNullOrEmpty(emailTitleInput.value) || string.IsNullOrEmpty(emailContentInput.value))
        {
            UISystem.ShowDialog(TextManager.GetText("family_email_cannot_be_empty"), null, ConfirmStyle.NoButton, XiaoChanStyle.naughty);
        }
        else if(emailTitleInput.value.Length > 12)
        {
            UISystem.ShowDialog(LocalizationTool.GetText("family_email_title_length_exceeded"), null, ConfirmStyle.NoButton, XiaoChanStyle.naughty);
        }
        else if(emailContentInput.value.Length > 100)
        {
            UISystem.ShowDialog(LocalizationTool.GetText("family_email_content_length_exceeded"), null, ConfirmStyle.NoButton, XiaoChanStyle.naughty);
        }
        else
        {
            NetworkManager.FamilyEmailAll(emailTitleInput.value, emailContentInput.value, FamilyEmailAllFinish);		
		}    
    }

    /// <summary>
    /// Shows a dialog as a side effect whenever it returns false.
    /// </summary>
    public bool CheckIsOwner()
    {
        
        if (Player.FamilyRole == FamilyRole.Owner)
        {
            return true;
        }
        else
        {
            UISystem.ShowDialog(TextManager.GetText("only_family_owner_can_modify"), null, ConfirmStyle.NoButton, XiaoChanStyle.naughty);
            return false;
        }
        
    }

    /// <summary>
    /// The owner holds every permission listed. The vice owner holds announce, slogan, mail,
    /// declareWar, levelUp and kickMember, but not setting, dismiss or appoint. Any other role, and
    /// any permission not listed, gets false.
    /// </summary>
    public bool CheckHasPermission(FamilyPermission whichPermission)
    {
        switch (whichPermission)
        {
            case FamilyPermission.setting:
                return (Player.FamilyRole == FamilyRole.Owner);
            case FamilyPermission.announce:
                return (Player.FamilyRole == FamilyRole.Owner) || (Player.FamilyRole == FamilyRole.ViceOwner);
            case FamilyPermission.slogan:
                return (Player.FamilyRole == FamilyRole.Owner) || (Player.FamilyRole == FamilyRole.ViceOwner);
            case FamilyPermission.mail:
                return (Player.FamilyRole == FamilyRole.Owner) || (Player.FamilyRole == FamilyRole.ViceOwner);
            case FamilyPermission.declareWar:
                return (Player.FamilyRole == FamilyRole.Owner) || (Player.FamilyRole == FamilyRole.ViceOwner);
            case FamilyPermission.levelUp:
                return (Player.FamilyRole == FamilyRole.Owner) || (Player.FamilyRole == FamilyRole.ViceOwner);
            case FamilyPermission.dismiss:
                return (Player.FamilyRole == FamilyRole.Owner);
            case FamilyPermission.kickMember:
                return (Player.FamilyRole == FamilyRole.Owner) || (Player.FamilyRole == FamilyRole.ViceOwner);
            case FamilyPermission.appoint:
                return (Player.FamilyRole == FamilyRole.Owner);
            default:
                return false;
        }

    }
    /// <summary>
    /// Empty input is not sent. FamilySpeakFinish reads chatInput again when the reply arrives, so
    /// the local copy of the message uses the field's text at that moment.
    /// </summary>
    public void ButtonSendChatMessageOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        if (!string.IsNullOrEmpty(chatInput.value))
        {
            NetworkManager.FamilySpeak(chatInput.value, FamilySpeakFinish);
        }
    }

    /// <summary>
    /// Tapping Chat while Chat is open hides tabContent. Otherwise it opens Chat, clears the unread
    /// dot and marks the family messages read in cityUI.
    /// </summary>
    public void ChatTabOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        if (currentTab == Tab.Chat && tabContent.activeSelf)
        {
            tabContent.SetActive(false);
        }
        else
        {
            tabContent.SetActive(true);
            unreadMessageDot.SetActive(false);
            currentTab = Tab.Chat;

            background1.height = background_chat_height;
            UISystem.Instance.cityUI.MarkAllFamilyMessagedRead();
        }
    }

    /// <summary>
    /// Toggles like Chat. Each opening fetches the family log again.
    /// </summary>
    public void CheckInTabOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        if (currentTab == Tab.CheckIn && tabContent.activeSelf)
        {
            tabContent.SetActive(false);
        }
        else
        {
            tabContent.SetActive(true);
            currentTab = Tab.CheckIn;

            background1.height = background_chat_height;
            NetworkManager.GetFamilyLog(GetFamilyLogFinish);
        }
    }

    /// <summary>
    /// Manage does not toggle: every tap opens it and rebuilds the member list.
    /// </summary>
    public void ManageTabOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        
        tabContent.SetActive(true);
        currentTab = Tab.Manage;

        background1.height = background_chat_height;
        manageContent.SetActive(true);
        RefreshManageContent();
    }

    /// <summary>
    /// Does nothing at all when family teams are disabled. Otherwise every tap fetches team data,
    /// and GetFamilyTeamDataCallback rebuilds the list.
    /// </summary>
    public void FamilyTeamTabOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        if (Constant.ENABLE_FAMILY_TEAM == 0)
        {
            return;
        }
        tabContent.SetActive(true);
        currentTab = Tab.FamilyTeam;

        background1.height = background_chat_height;

        NetworkManager.GetFamilyTeamData(Player.FamilyId, GetFamilyTeamDataCallback);
    }

    /// <summary>
    /// Does not toggle. It hands control to the fight team content's list page.
    /// </summary>
    public void FamilyFightTeamTabOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        tabContent.SetActive(true);
        currentTab = Tab.FamilyFightTeam;
        background1.height = background_chat_height;
        familyFightTeamContent.ShowTeamListPage();
    }

    public void ChooseTeamTypeOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        
        chooseFamilyTeamDialog.ShowDialog();
    }

    /// <summary>
    /// Toggles Shop with no refresh of its content.
    /// </summary>
    public void ShopTabOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        if (currentTab == Tab.Shop && tabContent.activeSelf)
        {
            tabContent.SetActive(false);
        }
        else
        {

            tabContent.SetActive(true);
            currentTab = Tab.Shop;

            background1.height = background_chat_height;
        }
    }

    /// <summary>
    /// Always opens Enemy with no toggle and no refresh.
    /// </summary>
    public void EnemyOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        
        tabContent.SetActive(true);
        currentTab = Tab.Enemy;

        background1.height = background_chat_height;        
    }

    /// <summary>
    /// Toggles, and refreshes the attack city content each time it opens.
    /// </summary>
    public void AttackCityOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        if (currentTab == Tab.AttackCity && tabContent.activeSelf)
        {
            tabContent.SetActive(false);
        }
        else
        {

            tabContent.SetActive(true);
            currentTab = Tab.AttackCity;

            background1.height = background_chat_height;
            familyAttackCityContent.RefreshContent();
        }
    }

    /// <summary>
    /// Toggles, and asks the pet tower content to show itself each time it opens.
    /// </summary>
    public void PetTabOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        if (currentTab == Tab.Pet && tabContent.activeSelf)
        {
            tabContent.SetActive(false);
        }
        else
        {
            tabContent.SetActive(true);
            currentTab = Tab.Pet;
            background1.height = background_chat_height;
            familyPetTowerContent.ShowContent();
        }

    }

    /// <summary>
    /// The Rank tab opens the money packet content and refreshes it.
    /// </summary>
    public void RankOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        if (currentTab == Tab.Rank && tabContent.activeSelf)
        {
            tabContent.SetActive(false);
        }
        else
        {
            tabContent.SetActive(true);
            currentTab = Tab.Rank;
            background1.height = background_chat_height;
            familyMoneyPacketContent.RefreshContent();
        }
    }

    public void TabContentBlackOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        tabContent.SetActive(false);
    }

    public void CloseFamilyOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        SetPageVisible(false);
    }

    /// <summary>
    /// Springs the scene scroll view back to local position zero at strength 10 after each drag.
    /// </summary>
    void SpringPanelToCenter()
    {
        SpringPanel.Begin(sceneScrollView.gameObject, Vector3.zero, 10);
    }

    void FlagOnClick()
    {
    }

    /// <summary>
    /// Rebuilds the browse list from the "list" array, sorted by ascending family ID, with no row
    /// selected and the join button disabled. Failed replies leave the current list unchanged.
    /// </summary>
    void SearchAllFamilyFinish(JsonObject data)
    {
        int code = Convert.ToInt32(data["code"]);
        Debug.Log(string.Format("SearchFamilyFinish --------------- with code:{0} data:{1}", code, data));
        if (code == NetworkManager.CODE_OK)
        {
            JsonArray familyArray = data["list"] as JsonArray;
            RecycleAllFamilyItem();

            List<Family> result = new List<Family>(familyArray.Count);
            foreach (JsonObject item in familyArray)
            {
                Family family = Family.Parse(item);
                result.Add(family);
            }

            result.Sort(SortFamily);

            foreach (var item in result)
            {
                FamilyItem fi = GetAnFamilyItem();
                fi.Family = item;
                fi.Selected = false;
            }

            selectedFamilyItem = null;
            buttonJoinAvailableContent.SetActive(selectedFamilyItem != null);
            buttonJoinNotAvailableContent.SetActive(selectedFamilyItem == null);

            familyItemTable.Reposition();
        }
    }

    /// <summary>
    /// Ascending by ID. For example, IDs 7 and 3 return 1, so 3 is placed first. Equal IDs return
    /// 0.
    /// </summary>
    int SortFamily(Family family1, Family family2)
    {        
        if (family1.ID > family2.ID)
        {
            return 1;
        }
        else if (family1.ID == family2.ID)
        {
            return 0;
        }
        else
        {
            return -1;
        }
    }

    /// <summary>
    /// Replaces the browse list with the single family in "info", clears the ID field, closes the
    /// search overlay and resets the selection.
    /// </summary>
    void SearchFamilyByIDFinish(JsonObject data)
    {
        int code = Convert.ToInt32(data["code"]);
        Debug.Log(string.Format("SearchFamilyFinish --------------- with code:{0} data:{1}", code, data));
        if (code == NetworkManager.CODE_OK)
        {
            RecycleAllFamilyItem();
            Family family = Family.Parse(data["info"] as JsonObject);
            FamilyItem fi = GetAnFamilyItem();
            fi.Family = family;
            fi.Selected = false;
            familyItemTable.Reposition();

            familyIDInput.value = string.Empty;
            searchFamilyObject.SetActive(false);

            selectedFamilyItem = null;
            buttonJoinAvailableContent.SetActive(selectedFamilyItem != null);
            buttonJoinNotAvailableContent.SetActive(selectedFamilyItem == null);
        }
    }

    /// <summary>
    /// Moves every row under recycle and appends it to the idle list. The rows stay alive for
    /// GetAnFamilyItem to reuse. Chat, family and member rows all share the same recycle transform.
    /// </summary>
    void RecycleAllFamilyItem()
    {
        recycledFamilyItemList.AddRange(familyItemList);

        foreach (FamilyItem item in familyItemList)
        {
            item.transform.parent = recycle;
        }

        familyItemList.Clear();
    }

    void RecycleAllFamilyMemberItem()
    {
        recycledFamilyMemberItemList.AddRange(familyMemberItemList);

        foreach (FamilyMemberItem item in familyMemberItemList)
        {
            item.transform.parent = recycle;
        }

        familyMemberItemList.Clear();
    }

    void RecycleAllFamilyChatContentItem()
    {
        recycledChatContentItemList.AddRange(chatContentItemList);

        foreach (ChatAgentItem item in chatContentItemList)
        {
            item.transform.parent = recycle;
        }

        chatContentItemList.Clear();
    }

    /// <summary>
    /// A reused row is reparented into the table and appended to the end of the used list. A new
    /// row comes from the lazily loaded prefab through NGUITools.AddChild, which parents it to the
    /// table.
    /// </summary>
    void AddNewChatItemToUsedItemList()
    {
        if (recycledChatContentItemList.Count > 0)
        {
            ChatAgentItem chatContentItem = recycledChatContentItemList[0];

            chatContentItem.transform.parent = chatContentTable.transform;
            chatContentItemList.Add(chatContentItem);
            recycledChatContentItemList.RemoveAt(0);
        }
        else
        {
            if (chatContentPrefab == null)
            {
                chatContentPrefab = Resources.Load("Prefab/ChatItemPrefabs/ChatAgentItem") as GameObject;
            }

            GameObject chatItemObj = NGUITools.AddChild(chatContentTable.gameObject, chatContentPrefab);
            ChatAgentItem agentItem = chatItemObj.GetComponent<ChatAgentItem>();
            chatContentItemList.Add(agentItem);
        }
    }

    /// <summary>
    /// Takes from the front of the used list. The rows shift position, but RefreshChatContent
    /// rebinds every row by index afterwards, so order here does not affect what is shown.
    /// </summary>
    void RecycleChatItemFromUsedItemList()
    {
        if (chatContentItemList.Count > 0)
        {
            ChatAgentItem chatContentItem = chatContentItemList[0];
            chatContentItem.transform.parent = recycle;
            recycledChatContentItemList.Add(chatContentItem);
            chatContentItemList.RemoveAt(0);
        }
    }

    /// <summary>
    /// Reuses the last idle row when there is one; otherwise it instantiates the prefab. The click
    /// handler is added only when a row is created, so reused rows keep that single registration.
    /// </summary>
    FamilyItem GetAnFamilyItem()
    {
        FamilyItem fi = null;
        if (recycledFamilyItemList.Count > 0)
        {
            fi = recycledFamilyItemList[recycledFamilyItemList.Count - 1];
            recycledFamilyItemList.Remove(fi);
            fi.transform.parent = familyItemTable.transform;
        }
        else
        {
            if (familyItemPrefab == null)
            {
                familyItemPrefab = Resources.Load("Prefab/FamilyItem") as GameObject;
            }

            GameObject familyItemGameObj = NGUITools.AddChild(familyItemTable.gameObject, familyItemPrefab);
            fi = familyItemGameObj.GetComponent<FamilyItem>();
            UIEventTrigger trigger = familyItemGameObj.GetComponent<UIEventTrigger>();
            EventDelegate.Add(trigger.onClick, FamilyItemOnClick);
        }

        familyItemList.Add(fi);
        return fi;
    }

    /// <summary>
    /// Same pooling as the family rows, but with member rows and the member table. New rows are
    /// wired to FamilyMemberItemOnClick.
    /// </summary>
    FamilyMemberItem GetAnFamilyMemberItem()
    {
        FamilyMemberItem fi = null;
        if (recycledFamilyMemberItemList.Count > 0)
        {
            fi = recycledFamilyMemberItemList[recycledFamilyMemberItemList.Count - 1];
            recycledFamilyMemberItemList.Remove(fi);
            fi.transform.parent = familyMemberItemTable.transform;
        }
        else
        {
            if (familyMemberItemPrefab == null)
            {
                familyMemberItemPrefab = Resources.Load("Prefab/FamilyMemberItem") as GameObject;
            }

            GameObject familyMemberItemGameObj = NGUITools.AddChild(familyMemberItemTable.gameObject, familyMemberItemPrefab);
            fi = familyMemberItemGameObj.GetComponent<FamilyMemberItem>();
            UIEventTrigger trigger = familyMemberItemGameObj.GetComponent<UIEventTrigger>();
            EventDelegate.Add(trigger.onClick, FamilyMemberItemOnClick);
        }

        familyMemberItemList.Add(fi);
        return fi;
    }

    /// <summary>
    /// Three paths. With no family, a non-empty name and enough YuanBao it creates the family with
    /// the icon id; outline and text follow later in CreateFamilyFinish. An owner who changed the
    /// name confirms, passes a diamond check, renames, then sends the icon. An owner with an
    /// unchanged name only sends the icon. Other members get no action.
    /// </summary>
    public void ButtonConfirmCreateFamilyOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);

        if (Player.Family == null)
        {
            if (!string.IsNullOrEmpty(familyNameInput.value))
            {
                if (Player.YuanBao >= Constant.CREATE_FAMILY_COST)
                {
                    NetworkManager.CreateFamily(SelectedFamilyIconId, familyNameInput.value, CreateFamilyFinish);
                }
                else
                {
                    UISystem.ShowDialog(LocalizationTool.GetText("diamond_not_enough"), null, ConfirmStyle.NoButton, XiaoChanStyle.naughty);
                }
            }
        }
        else if (Player.Family != null && Player.FamilyRole == FamilyRole.Owner)
        {
            if (familyNameInput.value != Player.Family.Name)
            {
                UISystem.ShowDialog(string.Format(LocalizationTool.GetText("confirm_change_family_name_"), Constant.CHANGE_FAMILY_NAME_COST), null, ConfirmStyle.YesNo, XiaoChanStyle.normal, delegate(bool flag)
                {
                    if (flag)
                    {
                        if (Player.YuanBao >= Constant.CHANGE_FAMILY_NAME_COST)
                        {
                            NetworkManager.ChangeFamilyName(familyNameInput.value,
                                delegate(SimpleJson.JsonObject data)
                                {
                                    Debug.Log("ChangeFamilyName Callback(anonymous) -------------------- " + data.ToString());
                                    int code = Convert.ToInt32(data["code"]);
                                    if (code == NetworkManager.CODE_OK)
                                    {
                                        // leftDiamond is optional in the reply. When present it
                                        // sets the diamond count before the icon change is sent.
                                        if (data.ContainsKey("leftDiamond"))
                                        {
                                            GameSystem.SetResourceCount(ResourceId.Diamond, Convert.ToInt32(data["leftDiamond"]));
                                        }
                                        NetworkManager.ChangeFamilyIcon(SelectedFamilyIconId, SelectedFamilyIconOutlineId, SelectedFamilyIconString, ChangeFamilyIconCallback);
                                    }

                                });
                        }
                        else
                        {
                            UISystem.ShowDialog(LocalizationTool.GetText("diamond_not_enough"), null, ConfirmStyle.NoButton, XiaoChanStyle.naughty);
                        }
                    }
                });
            }
            else
            {
                NetworkManager.ChangeFamilyIcon(SelectedFamilyIconId, SelectedFamilyIconOutlineId, SelectedFamilyIconString, ChangeFamilyIconCallback);
            }
        }
    }
    
    public void ButtonChooseFamilyIconOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        UISystem.Instance.headIconChoosingUI.EnterMeFromFamilyIconChoosing();
    }

    public void ButtonChooseFamilyIconOutlineOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        UISystem.Instance.headIconChoosingUI.EnterMeFromFamilyIconOutlineChoosing();
    }

    /// <summary>
    /// On success it shows a notice, requests the family info, deducts the creation cost from the
    /// local YuanBao and sends the outline and text of the icon, which the create call did not
    /// carry.
    /// </summary>
    void CreateFamilyFinish(JsonObject data)
    {
        int code = Convert.ToInt32(data["code"]);
        Debug.Log(string.Format("CreateFamilyFinish --------------- with code:{0} data:{1}", code, data));
        if (code == NetworkManager.CODE_OK)
        {

            UISystem.ShowDialog(TextManager.GetText("confirm_create_family"), null, ConfirmStyle.Yes, XiaoChanStyle.normal, null, delegate()
            {
            });
            
            Player.RequestFamilyInfo(-1, RequestFamilyInfoFinish);

            Player.YuanBao -= Constant.CREATE_FAMILY_COST;

            NetworkManager.ChangeFamilyIcon(SelectedFamilyIconId, SelectedFamilyIconOutlineId, SelectedFamilyIconString, ChangeFamilyIconAfterCreateFamilyCallback);
        }
    }

    /// <summary>
    /// A failure here leaves the family created with its icon only partly set, so the player is
    /// told to set the icon again.
    /// </summary>
    void ChangeFamilyIconAfterCreateFamilyCallback(JsonObject data)
    {
        int code = Convert.ToInt32(data["code"]);
        Debug.Log(string.Format("ChangeFamilyIconAfterCreateFamilyCallback --------------- with code:{0} data:{1}", code, data));
        if (code != NetworkManager.CODE_OK)
        {
            UISystem.ShowDialog(LocalizationTool.GetText("need_reset_family_icon"), null, ConfirmStyle.NoButton, XiaoChanStyle.naughty);
        }
    }

    /// <summary>
    /// The settings dialog closes only on success. On failure it stays open with the player's
    /// choices.
    /// </summary>
    void ChangeFamilyIconCallback(JsonObject data)
    {
        int code = Convert.ToInt32(data["code"]);
        Debug.Log(string.Format("ChangeFamilyIconCallback --------------- with code:{0} data:{1}", code, data));
        if (code == NetworkManager.CODE_OK)
        {
            createFamilyObject.SetActive(false);

            Player.RequestFamilyInfo(-1, RequestFamilyInfoFinish);
        }
    }

    /// <summary>
    /// Every RequestFamilyInfo call made by this class ends here. It switches to the in-family
    /// view, redraws it, chooses the dismiss or quit wording by role and refreshes the player's
    /// walker on the map.
    /// </summary>
    void RequestFamilyInfoFinish()
    {
        familyListObject.SetActive(false);
        createFamilyObject.SetActive(false);
        
        inFamilyContent.SetActive(true);
        notInFamilyContent.SetActive(false);
        RefreshFamilyContent();

        if (Player.FamilyRole == FamilyRole.Owner)
        {
            dismissLabel.text = TextManager.GetText("dismiss_family");
        }
        else
        {
            dismissLabel.text = TextManager.GetText("quit_family");
        }
        familyMapContent.RefreshPlayerMapWalker();
    }

    void JoinFamilyFinish(JsonObject data)
    {
        int code = Convert.ToInt32(data["code"]);
        Debug.Log(string.Format("JoinFamilyFinish --------------- with code:{0} data:{1}", code, data));        
        if (code == NetworkManager.CODE_OK)
        {
            UISystem.ShowDialog(TextManager.GetText("confirm_join_family"), null, ConfirmStyle.Yes, XiaoChanStyle.normal, null, delegate()
            {
            });

            Player.RequestFamilyInfo(-1, RequestFamilyInfoFinish);            
        }
    }

    /// <summary>
    /// Builds the local chat entry from the player's own profile, using the server "time" as its
    /// timestamp. It adds the entry only if a family is loaded, then redraws the chat rows and
    /// empties the input.
    /// </summary>
    void FamilySpeakFinish(JsonObject data)
    {
        int code = Convert.ToInt32(data["code"]);
        Debug.Log(string.Format("FamilySpeakFinish --------------- with code:{0} data:{1}", code, data));
        if (code == NetworkManager.CODE_OK)
        {                        
            CommonChatData chatData = new CommonChatData();
            chatData.uid = Player.UID;
            chatData.time = Convert.ToInt64(data["time"]);
            chatData.words = chatInput.value;
            chatData.playerName = Player.PlayerName;
            chatData.headIconId = Player.HeadIconId;
            chatData.vip = Player.Vip;

            if (Player.Family != null)
            {
                Player.Family.AddPlayerSpeak(chatData);                
            }
            RefreshChatContent();
            chatInput.value = string.Empty;
        }
    }

    /// <summary>
    /// Rebuilds the log text from the "data" array in reverse, so the last array entry appears on
    /// the first line. Each "log" is split on commas, and field 1 picks the text key
    /// "family_log_N".
    /// </summary>
    void GetFamilyLogFinish(JsonObject data)
    {
        int code = Convert.ToInt32(data["code"]);
        Debug.Log(string.Format("GetFamilyLogFinish --------------- with code:{0} data:{1}", code, data));
        if (code == NetworkManager.CODE_OK)
        {
            JsonArray logArray = data["data"] as JsonArray;

            if (checkLogStringBuildier == null)
            {
                checkLogStringBuildier = new StringBuilder(200);
            }
            checkLogStringBuildier.Remove(0, checkLogStringBuildier.Length);

            for (int i = logArray.Count - 1; i >= 0 ; i--)
            {
                JsonObject item = logArray[i] as JsonObject;
                string[] log = item["log"].ToString().Split(',');
                
                string logItemKey;
                string logItemCotent;
                // Kind 6 formats fields 0 and 2. Kind 7 also adds the role text found under
                // "family_role_" plus field 3. Every other kind formats field 0 only. For example,
                // "A,6,B" fills the family_log_6 text with A and B.
                int whichLogKind = Convert.ToInt32(log[1]);

                if (whichLogKind == 6)
                {
                    logItemKey = string.Format("family_log_{0}", whichLogKind);
                    logItemCotent = string.Format(LocalizationTool.GetText(logItemKey), log[0], log[2]);
                }
                else if (whichLogKind == 7)
                {
                    logItemKey = string.Format("family_log_{0}", whichLogKind);
                    logItemCotent = string.Format(LocalizationTool.GetText(logItemKey), log[0], log[2], LocalizationTool.GetText(string.Format("family_role_{0}", Convert.ToInt32(log[3]))));
                }
                else
                {
                    logItemKey = string.Format("family_log_{0}", whichLogKind);
                    logItemCotent = string.Format(LocalizationTool.GetText(logItemKey), log[0]);
                }

                checkLogStringBuildier.AppendLine(logItemCotent);
            }

            checkInLogLabel.text = checkLogStringBuildier.ToString();

            // The same pivot rule as the chat view, using the left-anchored pivots for this label.
            if (checkInLogScrollView.panel != null)
            {
                if (checkInLogScrollView.shouldMoveVertically)
                {
                    checkInLogScrollView.contentPivot = UIWidget.Pivot.BottomLeft;
                }
                else
                {
                    checkInLogScrollView.contentPivot = UIWidget.Pivot.TopLeft;
                }
                checkInLogScrollView.ResetPosition();
            }
        }
    }

    /// <summary>
    /// On success it marks today's item checked with the same Monday-first index as
    /// RefreshCheckInContent, flips the button, raises local Activeness by 1, applies the reward,
    /// clears both check-in dots and reloads the log.
    /// </summary>
    void FamilyCheckInFinish(JsonObject data)
    {
        int code = Convert.ToInt32(data["code"]);
        Debug.Log(string.Format("FamilyCheckInFinish --------------- with code:{0} data:{1}", code, data));
        if (code == NetworkManager.CODE_OK)
        {
            Player.TodayCheckIn = true;

            int i = 0;
            System.DateTime serverDateTime = System.DateTime.Now;
            int todayIndexInWeek = (int)serverDateTime.ToLocalTime().DayOfWeek - 1;
            if (todayIndexInWeek < 0)
            {
                todayIndexInWeek += 7;
            }

            foreach (CheckInItem item in checkItemList)
            {
                if (i == todayIndexInWeek)
                {
                    item.IsChecked = Player.TodayCheckIn;
                }
                i++;
            }
            buttonCheckInCheckedContent.SetActive(Player.TodayCheckIn);
            buttonCheckInNotCheckedContent.SetActive(!Player.TodayCheckIn);


            Player.Family.Activeness += 1;

            SimpleJson.JsonObject rewardData = data["reward"] as SimpleJson.JsonObject;
            ReceiveCheckInReward(rewardData);
            uncheckInDot.SetActive(false);
            UISystem.Instance.cityUI.CheckFamilyDotVisibility();
            NetworkManager.GetFamilyLog(GetFamilyLogFinish);
        }
    }

    /// <summary>
    /// "type", "id" and "num" are parallel arrays read at the same index. Types 1 and 4 change a
    /// resource and display the change. Type 2 grants a hero that has not been gained yet, without
    /// using num. Type 3 adds soldiers, and type 5 adds to APFloat. Other types are skipped.
    /// </summary>
    void ReceiveCheckInReward(JsonObject rewardData)
    {
        JsonArray type = rewardData["type"] as JsonArray;
        JsonArray id = rewardData["id"] as JsonArray;
        JsonArray num = rewardData["num"] as JsonArray;
        for (int i = 0; i < type.Count; i++)
        {
            int itemType = Convert.ToInt32(type[i]);
            // 1=资源
            if (itemType == 1 || itemType == 4)
            {
                ResourceId resourceId = (ResourceId)Convert.ToInt32(id[i]);
                int delta = Convert.ToInt32(num[i]);
                GameSystem.ChangeResourceCount(resourceId, delta);
                UISystem.DisplayResourceChanged(GameSystem.Resources[resourceId], delta);
            }

            // 2=英雄
            else if (itemType == 2)
            {
                if (!GameSystem.Heros[(HeroId)Convert.ToInt32(id[i])].Gained)
                {
                    GameSystem.Heros[(HeroId)Convert.ToInt32(id[i])].Gain();
                }
            }

            // 3=士兵
            else if (itemType == 3)
            {
                GameSystem.Soldiers[(SoldierId)Convert.ToInt32(id[i])].PopulationCount += Convert.ToInt32(num[i]);
            }

            // 5=体力
            else if (itemType == 5)
            {
                Player.APFloat += Convert.ToInt32(num[i]);
            }

        }
    }

    /// <summary>
    /// Only the local level changes here. Any refresh has to come from what the Level setter
    /// triggers.
    /// </summary>
    void FamilyUpgradeFinish(JsonObject data)
    {
        int code = Convert.ToInt32(data["code"]);
        Debug.Log(string.Format("FamilyUpgradeFinish --------------- with code:{0} data:{1}", code, data));
        if (code == NetworkManager.CODE_OK)
        {
            Player.Family.Level += 1;
        }
    }

    /// <summary>
    /// Commits the edited text locally only after the server accepts it. On failure the popup stays
    /// open.
    /// </summary>
    void ChangeFamilyAnnouncementFinish(JsonObject data)
    {
        int code = Convert.ToInt32(data["code"]);
        Debug.Log(string.Format("ChangeFamilyAnnouncementFinish --------------- with code:{0} data:{1}", code, data));
        if (code == NetworkManager.CODE_OK)
        {
            Player.Family.Announcement = familyAnnouncementInput.value;
            announcementLabel.text = familyAnnouncementInput.value;
            changeFamilyAnnouncement.SetActive(false);
        }
    }

    /// <summary>
    /// The slogan and the entry level are both stored locally only on success.
    /// </summary>
    void ChangeFamilySloganFinish(JsonObject data)
    {
        int code = Convert.ToInt32(data["code"]);
        Debug.Log(string.Format("ChangeFamilySloganFinish --------------- with code:{0} data:{1}", code, data));
        if (code == NetworkManager.CODE_OK)
        {
			Player.Family.Slogan = sloganInput.value;
			Player.Family.MinLevelToEnter = familyJoinFilterContent.RequiredCityLevel;
			joinRule.SetActive(false);
        }
    }

    void FamilyEmailAllFinish(JsonObject data)
    {
        int code = Convert.ToInt32(data["code"]);
        Debug.Log(string.Format("FamilyEmailAllFinish --------------- with code:{0} data:{1}", code, data));
        if (code == NetworkManager.CODE_OK)
        {
            emailTitleInput.value = string.Empty;
            emailContentInput.value = string.Empty;
            emailAll.SetActive(false);
        }
    }

    /// <summary>
    /// Called only when no recycled team row is available. The new row is parented to the table and
    /// added to the used list.
    /// </summary>
    FamilyTeamItem AddNewFamilyTeamItem()
    {
        GameObject gameObjectInGrid = NGUITools.AddChild(familyTeamTable.gameObject, familyTeamPrefab);
        FamilyTeamItem item = gameObjectInGrid.GetComponent<FamilyTeamItem>();
        familyTeamItemList.Add(item);
        return item;
    }

    FamilyTeamItem GetAvailableFamilyTeamItem()
    {
        FamilyTeamItem item;
        if (recycledFamilyTeamItemList.Count > 0)
        {
            item = recycledFamilyTeamItemList[0];
            recycledFamilyTeamItemList.Remove(item);

            familyTeamItemList.Add(item);
            item.transform.parent = familyTeamTable.transform;
        }
        else
        {
            item = AddNewFamilyTeamItem();
        }
        return item;
    }

    /// <summary>
    /// Team rows go under familyTeamRecycle, separate from the shared recycle transform used by the
    /// other pools.
    /// </summary>
    void RemoveAllFamilyTeamItemFromGrid()
    {
        for (int i = 0; i < familyTeamItemList.Count; i++)
        {
            recycledFamilyTeamItemList.Add(familyTeamItemList[i]);
            familyTeamItemList[i].transform.parent = familyTeamRecycle;
        }
        familyTeamItemList.Clear();
    }

    /// <summary>
    /// One button with three meanings. When Ready with no hero it targets the first ready team with
    /// room and opens hero choosing; when Ready with a hero it quits. Process does nothing.
    /// Finished looks up the player's own member record and its team, then opens the team summary.
    /// </summary>
    public void JoinFamilyTeamOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        // no team now
        if (Player.FamilyTeamState == FamilyTeamState.Ready)
        {
            mTargetTeamId = GetAvailableTeamId();

            // has no team yet, show hero choosing ui
            if (GameSystem.MyFamilyTeamStorage.CurrentHero == null)
            {
                UISystem.Instance.heroChoosingUI.EnterMeWithStorage(GameSystem.MyFamilyTeamStorage);
            }
            else
            {
                QuitTeam();
            }
        }
        else if (Player.FamilyTeamState == FamilyTeamState.Process)
        {
            // do nothing
        }
        else if (Player.FamilyTeamState == FamilyTeamState.Finished)
        {
            FamilyTeamMember currentMember = null;
            for (int i = 0; i < familyTeamMemberList.Count; i++)
            {
                if (familyTeamMemberList[i].playerId == Player.UID)
                {
                    currentMember = familyTeamMemberList[i];
                    break;
                }
            }

            FamilyTeam currentTeam = null;

            // currentMember is the record whose playerId matches Player.UID. It is dereferenced
            // here without a null check.
            if (familyTeamDict.ContainsKey(currentMember.teamId))
            {
                currentTeam = familyTeamDict[currentMember.teamId];
            }
            else
            {
                Debug.LogWarning(">>>>>> no team found in record");
                return;
            }

            familyTeamSummaryContent.EnterMeWithFamilyTeam(currentTeam);
        }
    }

    /// <summary>
    /// Lets a chosen team be targeted. The hero chooser opens only when the player is Ready and has
    /// no hero placed.
    /// </summary>
    public void JoinTargetFamilyTeam(long targetTeamId)
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);

        mTargetTeamId = targetTeamId;
        if (Player.FamilyTeamState == FamilyTeamState.Ready && GameSystem.MyFamilyTeamStorage.CurrentHero == null)
        {
            UISystem.Instance.heroChoosingUI.EnterMeWithStorage(GameSystem.MyFamilyTeamStorage);
        }
    }

    /// <summary>
    /// Places whichHero in a team. A previous hero that is processing or finished blocks the move,
    /// and finishCallback gets (null, false). Any other previous hero is quit first, and
    /// QuitTeamSuccess chains the join. With no previous hero, the join is sent directly. With
    /// neither hero, finishCallback gets (null, true).
    /// </summary>
    public void JoinTeam(Hero whichHero, Action<SimpleJson.JsonObject, bool> finishCallback = null)
    {
        heroWaitForJoin = whichHero;
        Hero previousHero = GameSystem.MyFamilyTeamStorage.CurrentHero;
        // has hero, process
        if (previousHero != null)
        {
            if (previousHero.State == HeroState.FamilyTeamProcess || previousHero.State == HeroState.FamilyTeamFinished)
            {
                if (previousHero.State == HeroState.FamilyTeamProcess)
                {
                    UISystem.ShowDialog(LocalizationTool.GetText("hero_in_team_process_not_dispatch"), null, ConfirmStyle.NoButton, XiaoChanStyle.naughty);
                }
                else if (previousHero.State == HeroState.FamilyTeamFinished)
                {
                    UISystem.ShowDialog(LocalizationTool.GetText("hero_in_team_finish_not_dispatch"), null, ConfirmStyle.NoButton, XiaoChanStyle.naughty);
                }

                // actually finish with no param success
                if (finishCallback != null)
                {
                    finishCallback(null, false);
                }
            }
            else
            {
                NetworkManager.QuitFamilyTeam(Player.FamilyId, Convert.ToInt32(previousHero.Id), delegate(JsonObject jsonData)
                {
                    // quit team success
                    if (Convert.ToInt32(jsonData["code"]) == NetworkManager.CODE_OK && heroWaitForJoin != null)
                    {
                        // This is stored before QuitFamilyTeamCallback runs, because that call
                        // leads to QuitTeamSuccess sending the join. The callback must be in place
                        // when the join reply reaches JoinFamilyTeamCallback.
                        mFinishCallback = delegate(JsonObject a, bool b)
                        {
                            if (finishCallback != null)
                            {
                                finishCallback(a, b);
                            }
                        };
                    }

                    QuitFamilyTeamCallback(jsonData);

                    // quit team success
                    if (Convert.ToInt32(jsonData["code"]) == NetworkManager.CODE_OK)
                    {
                        // not join team
                        if (heroWaitForJoin == null)
                        {
                            if (finishCallback != null)
                            {
                                finishCallback(jsonData, true);
                            }
                        }
                    }
                    else
                    {
                        if (finishCallback != null)
                        {
                            finishCallback(jsonData, true);
                        }
                    }
                });
            }
        }
        else
        {
            if (heroWaitForJoin != null)
            {
                // join directly
                NetworkManager.JoinFamilyTeam(Player.FamilyId, Convert.ToInt32(heroWaitForJoin.Id), mTargetTeamId, delegate(JsonObject jsonData)
                {
                    JoinFamilyTeamCallback(jsonData);
                    if (finishCallback != null)
                    {
                        finishCallback(jsonData, true);
                    }
                });
            }
            else
            {
                if (finishCallback != null)
                {
                    finishCallback(null, true);
                }
            }
        }

    }

    /// <summary>
    /// Records the hero in storage and clears the pending join state. Team data is refetched only
    /// while the page object is active.
    /// </summary>
    void JoinTeamSuccess(Hero joinedHero)
    {
        GameSystem.MyFamilyTeamStorage.AddHero(joinedHero);

        heroWaitForJoin = null;
        mTargetTeamId = 0;

        if (pageGameObject.activeSelf)
        {
            NetworkManager.GetFamilyTeamData(Player.FamilyId, GetFamilyTeamDataCallback);
        }
    }

    /// <summary>
    /// Returns without a request, and without invoking callback, when no hero is placed or the hero
    /// is processing or finished.
    /// </summary>
    public void QuitTeam(System.Action<JsonObject> callback = null)
    {
        Hero currentHero = GameSystem.MyFamilyTeamStorage.CurrentHero;

        if (currentHero == null)
        {
            return;
        }

        // if prcessing, cann't remove hero
        if (currentHero.State == HeroState.FamilyTeamProcess || currentHero.State == HeroState.FamilyTeamFinished)
        {
            return;
        }
        NetworkManager.QuitFamilyTeam(Player.FamilyId, Convert.ToInt32(currentHero.Id), delegate(JsonObject jsonData)
        {
            QuitFamilyTeamCallback(jsonData);
            if (callback != null)
            {
                callback(jsonData);
            }
        });
    }

    /// <summary>
    /// Removes the hero from storage. If a hero is queued, it sends that hero's join to
    /// mTargetTeamId; otherwise it refetches team data while the page is active. The reward
    /// callback also calls this.
    /// </summary>
    void QuitTeamSuccess(Hero quitedHero)
    {
        GameSystem.MyFamilyTeamStorage.RemoveHero(quitedHero);
        if (heroWaitForJoin != null)
        {
            NetworkManager.JoinFamilyTeam(Player.FamilyId, Convert.ToInt32(heroWaitForJoin.Id), mTargetTeamId, JoinFamilyTeamCallback);
        }
        else if (pageGameObject.activeSelf)
        {
            NetworkManager.GetFamilyTeamData(Player.FamilyId, GetFamilyTeamDataCallback);
        }
    }

    /// <summary>
    /// Groups members by teamId. Each team takes its state from its first member and sums their
    /// teamScore values. Finished teams get index 0 and the others are numbered 1, 2 and so on in
    /// list order; for example, states Finished, Ready, Process give 0, 1, 2. When no ready team
    /// has room and the player is Ready or Finished, a placeholder team with id 0 is appended.
    /// </summary>
    void RefreshFamilyTeamList()
    {
        familyTeamList.Clear();
        familyTeamDict.Clear();
        int i;
        for (i = 0; i < familyTeamMemberList.Count; i++)
        {
            if (familyTeamDict.ContainsKey(familyTeamMemberList[i].teamId))
            {
                familyTeamDict[familyTeamMemberList[i].teamId].familyMemberList.Add(familyTeamMemberList[i]);
            }
            else
            {
                FamilyTeam newFamilyTeam = new FamilyTeam();
                newFamilyTeam.familyMemberList.Add(familyTeamMemberList[i]);
                familyTeamDict.Add(familyTeamMemberList[i].teamId, newFamilyTeam);
            }
        }

        foreach (KeyValuePair<long, FamilyTeam> pair in familyTeamDict)
        {
            pair.Value.teamId = pair.Key;

            if (pair.Value.familyMemberList.Count > 0)
            {
                pair.Value.familyTeamState = pair.Value.familyMemberList[0].familyTeamState;
                for (i = 0; i < pair.Value.familyMemberList.Count; i++)
                {
                    pair.Value.teamScore += pair.Value.familyMemberList[i].teamScore;
                    pair.Value.familyMemberList[i].familyTeam = pair.Value;
                }
            }

            familyTeamList.Add(pair.Value);
        }

        // calculate team index

        int availableTeamIndex = 0;
        for (i = 0; i < familyTeamList.Count; i++)
        {
            if (familyTeamList[i].familyTeamState == FamilyTeamState.Finished)
            {
                familyTeamList[i].index = 0;
            }
            else
            {
                availableTeamIndex++;
                familyTeamList[i].index = availableTeamIndex;
            }
        }

        mTargetTeamId = GetAvailableTeamId();

        // if need add team
        if (mTargetTeamId == 0)
        {
            if (Player.FamilyTeamState == FamilyTeamState.Ready || Player.FamilyTeamState == FamilyTeamState.Finished)
            {
                FamilyTeam addedTeam = new FamilyTeam();
                addedTeam.teamId = 0;
                addedTeam.index = availableTeamIndex + 1;
                familyTeamList.Add(addedTeam);
            }
        }

        RemoveAllFamilyTeamItemFromGrid();

        for (i = 0; i < familyTeamList.Count; i++)
        {
            FamilyTeamItem item = GetAvailableFamilyTeamItem();
            item.FamilyTeam = familyTeamList[i];
            // Rows are named by team id, and the placeholder is named "a".
            item.gameObject.name = (item.FamilyTeam.teamId != 0)? item.FamilyTeam.teamId.ToString() : "a";
        }

        familyTeamTable.Reposition();

        // The table's scroll view is found by searching up the hierarchy. The reset is skipped
        // when there is none.
        UIScrollView scrollView = familyTeamTable.GetComponentInParent<UIScrollView>();

        if (scrollView != null)
        {
            scrollView.ResetPosition();
        }
    }

    /// <summary>
    /// Returns the id of the first team in list order that is Ready with fewer than 5 members, or 0
    /// when none qualifies.
    /// </summary>
    long GetAvailableTeamId()
    {
        for (int i = 0; i < familyTeamList.Count; i++)
        {
            if (familyTeamList[i].familyTeamState == FamilyTeamState.Ready && familyTeamList[i].familyMemberList.Count < 5)
            {
                return familyTeamList[i].teamId;
            }
        }
        return 0;
    }

    /// <summary>
    /// On success the hero named by "heroid" is stored and the rollback record is cleared. On
    /// failure the rollback is applied. Either way mFinishCallback, if set, receives the reply.
    /// </summary>
    void JoinFamilyTeamCallback(JsonObject data)
    {
        int code = Convert.ToInt32(data["code"]);
        Debug.Log(string.Format("JoinFamilyTeamCallback --------------- with code:{0} data:{1}", code, data));
        if (code == NetworkManager.CODE_OK)
        {
            JoinTeamSuccess(GameSystem.Heros[(HeroId)Convert.ToInt32(data["heroid"])]);
            FamilyTeamRollback.Clear();
        }
        else
        {
            FamilyTeamRollback.Rollback();
        }

        if (mFinishCallback != null)
        {
            mFinishCallback(data, true);
        }
    }

    void QuitFamilyTeamCallback(JsonObject data)
    {
        int code = Convert.ToInt32(data["code"]);
        Debug.Log(string.Format("QuitFamilyTeamCallback --------------- with code:{0} data:{1}", code, data));
        if (code == NetworkManager.CODE_OK)
        {
            QuitTeamSuccess(GameSystem.Heros[(HeroId)Convert.ToInt32(data["heroid"])]);
        }
    }

    /// <summary>
    /// Rebuilds the member list from "data". Player.FamilyTeamState is reset to Ready first and
    /// overwritten only by the player's own record, so a reply without that record leaves the
    /// player Ready. The list is regrouped only while the page is active.
    /// </summary>
    void GetFamilyTeamDataCallback(JsonObject data)
    {
        int code = Convert.ToInt32(data["code"]);
        Debug.Log(string.Format("GetFamilyTeamDataCallback --------------- with code:{0} data:{1}", code, data));
        if (code == NetworkManager.CODE_OK)
        {
            JsonArray jsonArray = data["data"] as JsonArray;

            familyTeamMemberList.Clear();

            Player.FamilyTeamState = FamilyTeamState.Ready;

            foreach (JsonObject item in jsonArray)
            {
                FamilyTeamMember m = new FamilyTeamMember();
                m.playerId = Convert.ToInt32(item["uid"]);
                m.playerName = Convert.ToString(item["nick"]);
                m.familyTeamState = (FamilyTeamState)Convert.ToInt32(item["status"]);
                m.teamId = Convert.ToInt64(item["formid"]);
                m.teamScore = Convert.ToInt32(item["formpower"]);
                m.playerScore = Convert.ToInt32(item["heropower"]);

                Hero h = null;
                // The constructed hero is used only for display in the member record, with its
                // owner set to the member's nickname. Storage receives the GameSystem.Heros entry
                // with the same id.
                h = GameSystem.ConstructHero(item);

                h.Owner = m.playerName;
                m.playerHero = h;


                // refresh team state
                if (m.playerId == Player.UID)
                {
                    Player.FamilyTeamState = m.familyTeamState;
                    // clear exist
                    if (GameSystem.MyFamilyTeamStorage.CurrentHero == null || GameSystem.MyFamilyTeamStorage.CurrentHero.Id != h.Id)
                    {
                        GameSystem.MyFamilyTeamStorage.RemoveHero(GameSystem.MyFamilyTeamStorage.CurrentHero);
                        GameSystem.MyFamilyTeamStorage.AddHero(GameSystem.Heros[h.Id]);
                    }

                    if (m.familyTeamState == FamilyTeamState.Ready)
                    {
                        GameSystem.MyFamilyTeamStorage.CurrentHero.State = HeroState.FamilyTeamIdle;
                    }
                    else if (m.familyTeamState == FamilyTeamState.Process)
                    {
                        GameSystem.MyFamilyTeamStorage.CurrentHero.State = HeroState.FamilyTeamProcess;
                    }
                    else if (m.familyTeamState == FamilyTeamState.Finished)
                    {
                        GameSystem.MyFamilyTeamStorage.CurrentHero.State = HeroState.FamilyTeamFinished;
                    }
                }

                familyTeamMemberList.Add(m);
            }

            // force refresh
            if (pageGameObject.activeSelf)
            {
                RefreshFamilyTeamList();
            }
        }
    }

    /// <summary>
    /// On success the player is set back to Ready, the reward items are received and shown, and the
    /// current hero is released through QuitTeamSuccess.
    /// </summary>
    void GainFamilyTeamRewardCallback(JsonObject data)
    {
        int code = Convert.ToInt32(data["code"]);
        Debug.Log(string.Format("GainFamilyTeamRewardCallback --------------- with code:{0} data:{1}", code, data));
        if (code == NetworkManager.CODE_OK)
        {
            Player.FamilyTeamState = FamilyTeamState.Ready;
            SimpleJson.JsonObject rewardData = data["reward"] as SimpleJson.JsonObject;
            UISystem.ShowRewardDialog(LocalizationTool.GetText("receive"), LocalizationTool.GetText("confirm"), ItemHelper.ReceiveItems(rewardData));
            QuitTeamSuccess(GameSystem.MyFamilyTeamStorage.CurrentHero);
        }
    }

    /// <summary>
    /// Resets to the normal button, then applies the state. Ready shows join when no hero is
    /// placed, starting the scale effect, and quit otherwise. Process swaps to the gray button,
    /// with the text given to its dot animation. Finished shows the reward label with the scale
    /// effect.
    /// </summary>
    void UpdateJoinButtonLabel()
    {
        buttonGraySprite.gameObject.SetActive(false);
        buttonGrayLabel.gameObject.SetActive(false);
        buttonNormalSprite.gameObject.SetActive(true);
        buttonNormalLabel.gameObject.SetActive(true);
        switch (Player.FamilyTeamState)
        {
            case FamilyTeamState.Ready:
                if (GameSystem.MyFamilyTeamStorage.CurrentHero == null)
                {
                    buttonNormalLabel.text = LocalizationTool.GetText("button_team_join");
                    buttonScale.StartScale();
                }
                else
                {
                    buttonNormalLabel.text = LocalizationTool.GetText("button_team_quit");
                }
                break;
            case FamilyTeamState.Process:
                buttonGrayLabel.GetComponent<DotCycleVFX>().OriginalText = LocalizationTool.GetText("button_team_process");
                buttonGraySprite.gameObject.SetActive(true);
                buttonGrayLabel.gameObject.SetActive(true);
                buttonNormalSprite.gameObject.SetActive(false);
                buttonNormalLabel.gameObject.SetActive(false);
                break;
            case FamilyTeamState.Finished:
                buttonNormalLabel.text = LocalizationTool.GetText("button_team_reward");
                buttonScale.StartScale();
                break;
        }
    }

    public void RefreshAfterServerPushedFamilyTeamState()
    {
        NetworkManager.GetFamilyTeamData(Player.FamilyId, GetFamilyTeamDataCallback);
    }

    /// <summary>
    /// Ascending by teamId. Equal ids return -1 rather than 0.
    /// </summary>
    int SortFamilyTeamByTeamId(FamilyTeam a, FamilyTeam b)
    {
        return a.teamId <= b.teamId ? -1 : 1;
    }

    /// <summary>
    /// Acts only once FamilyId is 0. It switches to the browse view and removes the player's hero
    /// from team storage.
    /// </summary>
    void OnFamilyLost()
    {
        if (Player.FamilyId == 0)
        {
            ShowNotInFamilyContent();
            GameSystem.MyFamilyTeamStorage.RemoveHero(GameSystem.MyFamilyTeamStorage.CurrentHero);
        }
    }

    public void FamilyHelpOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        UISystem.ShowHelpTipDialog(LocalizationTool.GetText("help_tip_family"), LocalizationTool.GetText("help_title_family"));
    }

    public void GainFamilyTeamReward()
    {
        NetworkManager.GainFamilyTeamReward(Player.FamilyId, GainFamilyTeamRewardCallback);
    }

    /// <summary>
    /// Lights the team tab dot when either the family team or the fight team has finished.
    /// </summary>
    void UpdateTeamRedDot()
    {
        teamRedDotSprite.gameObject.SetActive(Player.FamilyTeamState == FamilyTeamState.Finished || Player.FamilyFightTeamState == FamilyFightTeamState.Finished);
    }

    /// <summary>
    /// While an owner edits settings, the cost tip shows only if the name differs from the current
    /// one. In create mode, or for any non-owner, it always shows.
    /// </summary>
    void UpdateChangeFamilyNameTip()
    {
        if (Player.Family != null && Player.FamilyRole == FamilyRole.Owner)
        {
            if (familyNameInput.value != Player.Family.Name)
            {
                createFamilyTipLabel.gameObject.SetActive(true);
            }
            else
            {
                createFamilyTipLabel.gameObject.SetActive(false);
            }
        }
        else
        {
            createFamilyTipLabel.gameObject.SetActive(true);
        }
    }

    void UpdateFamilyMoneyPacketRedDot()
    {
        // Shows the dot only when a family is loaded and HasNewMoneyPacket is above 0.
        familyMoneyPacketRedDotSprite.gameObject.SetActive(Player.Family != null && Player.Family.HasNewMoneyPacket > 0);
    }

    /// <summary>
    /// Enters the fight view by hiding the tabs and home button, raising the city texture depth and
    /// showing the blue mask. SwitchBackToFamilyFightTeam undoes each of these four changes.
    /// </summary>
    public void SwitchToFamilyFightTeamBattle()
    {
        tabContent.SetActive(false);
        goToHomeButton.SetActive(false);
        cityTexture.depth = 80;
        blueMaskSprite.gameObject.SetActive(true);
    }

    public void SwitchBackToFamilyFightTeam()
    {
        tabContent.SetActive(true);
        goToHomeButton.SetActive(true);
        cityTexture.depth = -40;
        blueMaskSprite.gameObject.SetActive(false);
    }

    /// <summary>
    /// Reads Player.Family without a null check. RefreshCheckInFamilyIconContent, its caller here,
    /// checks for null first.
    /// </summary>
    private void UpdateFamilyInfo()
    {
        familyIconContent.Reset(Player.Family.FamilyIconId, Player.Family.FamilyIconOutlineId, Player.Family.FamilyIconString);
        familyNameLabel.text = Player.Family.Name;
    }


    /// <summary>
    /// Callback from the atlas provider. It applies the last requested visibility to the base page
    /// and, if showing, picks the in-family view when a family is loaded and the browse view
    /// otherwise.
    /// </summary>
    private void AfterLoadAtlas()
    {
        base.SetPageVisible(mPageVisible);
        if (mPageVisible)
        {
            if (Player.FamilyId > 0 && Player.Family != null)
            {
                LoadCityTexture();
                ShowInFamilyContent();
            }
            else
            {
                ShowNotInFamilyContent();
            }
        }
    }

    /// <summary>
    /// Loads only when the texture is empty, unless force is true. RefreshFamilyContent and
    /// AfterLoadAtlas rely on this to avoid reloading on every refresh.
    /// </summary>
    public void LoadCityTexture(bool force = false)
    {
        if (cityTexture.mainTexture == null || force)
        {
            ArtResManager.LoadFamilyCityTexture(cityTexture);
        }
    }
}

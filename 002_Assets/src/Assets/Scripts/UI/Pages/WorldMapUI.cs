/*
 * Drives the world map page. It has a state view of StateItem markers and a city view of
 * StateCityItem slots for one chosen state, switched by toggling statesObj and citiesObj. Init
 * groups the static NPC city data by state. Entering the page or clicking a state requests data
 * from NetworkManager, and the callbacks copy results into Player and the attack-city UI before
 * recomputing the item flags. Map sprites get their atlas from DynamicAtlasProvider when shown,
 * and the bundle is unloaded when the page quits the queue.
 */
using System;
using SLGSanGuo.DataClass;
using System.Collections.Generic;
using UnityEngine;
using SimpleJson;
public class WorldMapUI : BaseUI,IDynamicUIRes {
    private static WorldMapUI instance;
    /// <summary>
    /// Exposed as Sprites; SetSpriteAtlas gives each of them the same atlas, or null.
    /// </summary>
    public UISprite[] mapAtlasSprites;//买个地图动态加载用
    public UILabel titleLabel;   
    public GameObject statesObj;
    public GameObject citiesObj;
    /// <summary>
    /// Each item's stateId is matched against the State numbers from NPCCityData in
    /// CheckStateFlags.
    /// </summary>
    public StateItem[] stateItems;
    /// <summary>
    /// Indexed by NPCCityData.Location - 1, so Location 1 is element 0.
    /// </summary>
    public StateCityItem[] stateCityItems;
    public UILabel attackCityStatePromptLabel;
    public GameObject attackCityRewardTipButton; //领地战奖励按钮
    public GameObject attackCityRewardDialog;    //领地战奖励Dlg
    public UILabel attackCityRewardLabel;        //领地战奖励文字
    public UIScrollView attackCityRewardScrollView;  //领地战奖励滚动列表  
    AssetBundle assetBundle;
    /// <summary>
    /// When true, the close button returns to the workshop prop tab and showing the page skips the
    /// war music. Init's quit handler resets it.
    /// </summary>
    bool propUsingMode = false;
    int chosenStateId = 0;
    
    PropId migrationPropId;
    /// <summary>
    /// Set by StateItemOnClick and reused by EnterFromAttackCity to fetch the same state's cities
    /// again.
    /// </summary>
    int currentStateId;//目的地
    /// <summary>
    /// Last requested visibility. OnAtlasLoaded checks it so a page hidden during atlas loading
    /// stays hidden.
    /// </summary>
    bool mPageVisible = false;
    /// <summary>
    /// State number to its static cities, filled in Init. The capacities 12 and 9 are initial
    /// sizes, not limits.
    /// </summary>
    Dictionary<int, List<NPCCityData>> stateCityDict = new Dictionary<int, List<NPCCityData>>(12);
    public AssetBundle AssetBundle
    {
        set { assetBundle = value; }
        get { return assetBundle; }
    }
    public UISprite[] Sprites
    {
        get { return mapAtlasSprites; }
    }

    public bool PropUsingMode
    {
        get { return propUsingMode; }
        set { propUsingMode = value; }
    }

    public PropId MigrationPropId
    {
        get { return migrationPropId; }
        set { migrationPropId = value; }
    }

    public int CurrentStateId
    {
        get { return this.currentStateId; }
        set { currentStateId = value; }
    }
    
    void Start() {
       
        
        
        if (UISystem.Instance != null)
            UISystem.Instance.worldMapUI = this;

        instance = this;

        // Only in play mode; the page then stays hidden until SetPageVisible(true).
        if (Application.isPlaying) {
            pageGameObject.SetActive(false);
        }
        // Leaving the queue unloads the map atlas bundle.
        Event_QuitQueue += HandleThisQuitQueue;

        attackCityStatePromptLabel.text = string.Empty;
       
    }

    public void Init() 
    {


        // Groups every NPC city under its State, keeping data order within each state.
        foreach (NPCCityData cd in DataManager.GetNPCCityDatas().list) {
            if (!stateCityDict.ContainsKey(cd.State)) {
                stateCityDict.Add(cd.State, new List<NPCCityData>(9));
            }
            stateCityDict[cd.State].Add(cd);
        }

        ShowState();

        attackCityRewardDialog.SetActive(false);

        // Two more quit handlers: one ends prop-using mode, the other cancels the page's dynamic
        // atlas request.
        Event_QuitQueue += (page) => { PropUsingMode = false; };      
        Event_QuitQueue += (page) => { DynamicAtlasProvider.Instance.CancelProvideAtlasForPage(DynamicAtlasEnum.WorldMap, this.pageGameObject); };
    }

    public void EnterFromStateMap(bool fromStateMap) {
        // Flags are first computed from cached Player data, then recomputed when the server reply
        // arrives.
        if (fromStateMap) {
            CheckStateFlags();
            RefreshWorldMapInfo();
        }
        SetPageVisible(true);
    }
    public void EnterFromAttackCity() {
        // The page is shown before the reply; the view switches to that state's cities in the
        // callback.
        NetworkManager.GetStateCityData(currentStateId, GetStateCityDataFinish);
        SetPageVisible(true);
    }

    public void RefreshWorldMapInfo() {
        NetworkManager.GetMyFamilyCityData(GetMyFamilyCityDataFinish);
    }

    public override void SetPageVisible(bool visible, int popStackCount = 0, int changeVisibleCount = 0)
    {
        // Stored first so OnAtlasLoaded sees the latest request.
        mPageVisible = visible;

        if (visible == true)
        {
            // Showing is deferred: base.SetPageVisible(true) runs only in OnAtlasLoaded once the
            // atlas is provided.
            DynamicAtlasProvider.Instance.ProvideAtlasForPage(DynamicAtlasEnum.WorldMap, this.pageGameObject, this.Sprites, OnAtlasLoaded);

            // War music plays whenever the attack-city phase is not Free, unless a prop is being
            // used.
            if (!PropUsingMode && UISystem.Instance.attackCityUI.AttackCityState != AttackCityState.Free)
                SoundSystem.Instance.PlayBgmAttackCityWar();
        }
        else
        {
            // Hiding takes effect at once, and the pending atlas request is cancelled.
            base.SetPageVisible(visible);
            DynamicAtlasProvider.Instance.CancelProvideAtlasForPage(DynamicAtlasEnum.WorldMap, this.pageGameObject);
        }
    }

    /* 获取玩家当前位置所在州（ 即js中的currentState）
    * 获取玩家家族的占领城市   （ 即js中的u.myFamilyCities，u是model.user，玩家当前拥有城市是一定被占领的，不再判断NPC城市）
    *      统计出来所有占领城市的州编号（ 即js中的ownFamilyCityStates） 
    *      
    * For循环判断（ 即js中的updateMapFlag方法）      
    *      在ownFamilyCityStates记录的州打上家族占领标记（ 即js中的myFamilyCityStateFlag）
    *      如果州编号与玩家当前位置所在州编号一致，则打上玩家当前位置州标记
     *     如果城市编号等于领地战宣战城市，并且领地战状态不为结算阶段，打上领地战宣战标记（即js中的redEnvelope）
    */
    public void CheckStateFlags()
    {
        // Holds the state number of the player's current city, not a city number; it is compared
        // with stateId below.
        int cityNo = DataManager.GetNPCCityData(Player.CityNo).State;
        List<int> ownFamilyCityStates = new List<int>(12);
        int stateId = 0;
        if (Player.Family != null)
        {
            // Each state containing at least one family-owned city is recorded once.
            foreach (int cityId in Player.Family.OwnCityList)
            {
                stateId = DataManager.GetNPCCityData(cityId).State;
                if (!ownFamilyCityStates.Contains(stateId))
                {
                    ownFamilyCityStates.Add(stateId);
                }
            }
        }


        List<int> openedStateIds = new List<int>(12);
        stateId = 0;
        // Same de-duplication for states containing an opened attack-city city.
        foreach (int cityId in Player.OpendACCityId)
        {
            stateId = DataManager.GetNPCCityData(cityId).State;
            if (!openedStateIds.Contains(stateId))
            {
                openedStateIds.Add(stateId);
            }
        }


        int warStateId = 0;

        // A DeclareWarCityId of 0 means no declaration, and warStateId stays 0.
        if (Player.Family != null && Player.Family.DeclareWarCityId != 0)
        {
            warStateId = DataManager.GetNPCCityData(Player.Family.DeclareWarCityId).State;
        }
        // Every flag is reset first, so marks from an earlier call do not linger.
        foreach (StateItem stateItem in stateItems) //init falg
        {
            stateItem.IsMyFamilyCityState = false;
            stateItem.IsMyLocateState = false;
            stateItem.IsOpenState = false;
            stateItem.IsMyDeclareState = false;
        }
        foreach (StateItem stateItem in stateItems) //run
        {
            if (Player.Family != null && ownFamilyCityStates.Contains(stateItem.stateId))
            {
                stateItem.IsMyFamilyCityState = true;
            }
            if (stateItem.stateId == cityNo)
            {
                stateItem.IsMyLocateState = true;
            }
            if (openedStateIds.Contains(stateItem.stateId))
            {
                stateItem.IsOpenState = true;
            }
            // The declaration mark is hidden during the Result phase.
            if (stateItem.stateId == warStateId && UISystem.Instance.attackCityUI.AttackCityState != AttackCityState.Result)
            {
                stateItem.IsMyDeclareState = true;
            }
        }
    }

    public void CheckCityFlags()
    {
        // Without a family, warCityId stays 0.
        int warCityId = 0;
        if (Player.Family != null)
        {
            warCityId = Player.Family.DeclareWarCityId;
        }


        foreach (StateCityItem stateCityItem in this.stateCityItems)
        {
            stateCityItem.IsOpenCity = false;
            stateCityItem.IsMyDeclareCity = false;
            stateCityItem.IsMyFamilyCityFlag = false;
        }
        foreach (StateCityItem stateCityItem in this.stateCityItems)
        {
            if (stateCityItem.cityNo == warCityId && UISystem.Instance.attackCityUI.AttackCityState != AttackCityState.Result)
            {
                stateCityItem.IsMyDeclareCity = true;
            }
            if (Player.OpendACCityId.Contains(stateCityItem.cityNo))
            {
                stateCityItem.IsOpenCity = true;
            }
            // Without a family, the family flag keeps the false set by the reset loop.
            if (Player.Family != null)
            {
                if (Player.Family.OwnCityList.Contains(stateCityItem.cityNo))
                {
                    stateCityItem.IsMyFamilyCityFlag = true;
                }
                else
                {
                    stateCityItem.IsMyFamilyCityFlag = false;
                }
            }
        }

    }

    public void GetMyFamilyCityDataFinish(JsonObject data)
    {
        int code = Convert.ToInt32(data["code"]);
        Debug.Log(string.Format("GetMyFamilyCityDataFinish --------------- with code:{0} data:{1}", code, data));
        // A non-OK code leaves Player data and all flags unchanged.
        if (NetworkManager.CODE_OK == code)
        {
            object tmpObj;
            // The owned list is replaced only when the reply has myCityIDs and the player is in a
            // family.
            if (data.TryGetValue("myCityIDs", out tmpObj) && Player.Family != null)
            {
                Player.Family.OwnCityList.Clear();
                JsonArray myCityIDs = data["myCityIDs"] as JsonArray;

                for (int i = 0; i < myCityIDs.Count; i++)
                {
                    Player.Family.OwnCityList.Add(Convert.ToInt32(myCityIDs[i]));
                }
            }

            // The numeric phase is cast straight to AttackCityState.
            UISystem.Instance.attackCityUI.AttackCityState = (AttackCityState)Convert.ToInt32(data["phase"]);
            // tSendEnd and tSiegeStart are stored divided by 1000.0 (for example, 90000 becomes
            // 90.0). The DateTime setters below receive the raw values.
            UISystem.Instance.attackCityUI.SendArmyTimeEnd = Convert.ToInt64(data["tSendEnd"]) / 1000.0;            //出陣時間：(2015/3/1 0 00)           
            UISystem.Instance.attackCityUI.AcStartTime = Convert.ToInt64(data["tSiegeStart"]) / 1000.0;      //攻城時間 (3/2 18:00) 
            UISystem.Instance.attackCityUI.SetSendArmyEndTimeDateTime(Convert.ToInt64(data["tSendEnd"]));
            UISystem.Instance.attackCityUI.SetACStartTimeDateTime(Convert.ToInt64(data["tSiegeStart"]));
            if (Player.Family != null)
            {
                Player.Family.DeclareWarCityId = Convert.ToInt32(data["pkCityID"]);
            }

            JsonArray openCityIDs = data["openCityIDs"] as JsonArray;
            // The opened-city list is replaced wholesale from openCityIDs.
            Player.OpendACCityId.Clear();
            for (int i = 0; i < openCityIDs.Count; i++)
            {
                Player.OpendACCityId.Add(Convert.ToInt32(openCityIDs[i]));
            }

            // Flags are recomputed only after every Player field above is updated.
            CheckStateFlags();
        }
    }

    public void StateItemOnClick(GameObject obj)
    {
        currentStateId = obj.GetComponent<StateItem>().stateId;
        NetworkManager.GetStateCityData(currentStateId, GetStateCityDataFinish);
    }

    public void GetStateCityDataFinish(JsonObject data, JsonObject msg)
    {
        int code = Convert.ToInt32(data["code"]);
        Debug.Log(string.Format("GetStateCityDataFinish --------------- with code:{0} data:{1}", code, data));
        if (NetworkManager.CODE_OK == code)
        {
            // The state number is read from the msg argument, and chosenStateId changes only on
            // success.
            this.chosenStateId = Convert.ToInt32(msg["state"]);
            JsonArray stateCityData = data["data"] as JsonArray;
            ShowStateContent(chosenStateId, stateCityData);
        }
    }

    public void CloseButtonOnClick()
    {
        // In prop mode, closing jumps to the workshop's prop stock tab instead of backing out.
        if (this.PropUsingMode)
        {
            UISystem.Instance.mainUI.ButtonWorkshopOnClick();
            UISystem.Instance.workshopUI.SwitchTab(ItemTab.Stock_Prop);
            this.PropUsingMode = false;

        }
        else
        {
            // From the city view, the first close returns to the state view. Only a close from the
            // state view hides the page and picks music by whether the army group UI is visible.
            if (citiesObj.activeSelf == true)
            {
                ShowState();
            }
            else
            {
                this.SetPageVisible(false);
                if (UISystem.Instance.armyGroupUI.IsVisible)                
                    SoundSystem.Instance.PlayBgmPrebattle(false);
                else
                    SoundSystem.Instance.PlayBgmMain();
            }
        }
    }
    public void ShowState()
    {
        statesObj.SetActive(true);
        attackCityRewardTipButton.SetActive(true);
        citiesObj.SetActive(false);
        titleLabel.text = LocalizationTool.GetText("world_map_title");
    }
    public void CloseAttackCityRewardDialog()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        attackCityRewardDialog.SetActive(false);
    }
    public void ShowAttackCityRewardDialog()
    {
        attackCityRewardDialog.SetActive(true);
        attackCityRewardScrollView.ResetPosition();
    }
    public void SetAttackCityRewardText(string text)
    {
        attackCityRewardLabel.text = text;
    }
    private void ShowStateContent(int stateId, JsonArray stateCityData)
    {

        citiesObj.SetActive(true);
        statesObj.SetActive(false);
        attackCityRewardTipButton.SetActive(false);


        string stateText = LocalizationTool.GetText("state_" + stateId);
        titleLabel.text = string.Format(LocalizationTool.GetText("state_map_title"), stateText);
        // Slots are first filled from static data: city name and the Satrap as default lord. A
        // stateId missing from stateCityDict throws KeyNotFoundException.
        foreach (NPCCityData cd in this.stateCityDict[stateId])
        {
            // Location is 1-based, so a city at Location 3 fills stateCityItems[2].
            StateCityItem item = stateCityItems[cd.Location - 1];
            item.cityNo = cd.ID;
            item.cityNameLabel.text = LocalizationTool.GetText("npc_city_name_" + cd.ID);
            item.cityLordLabel.text = LocalizationTool.GetText("hero_name_" + cd.Satrap);


        }
        // Server entries then set ownerFamilyId and replace the lord label with the team name.
        // Slots without an entry keep the NPC lord.
        foreach (JsonObject cityInfo in stateCityData)
        {
            int cityNo = Convert.ToInt32(cityInfo["cityid"]);
            int familyId = Convert.ToInt32(cityInfo["teamid"]);
            string lordName = cityInfo["teamName"].ToString();

            NPCCityData ncd = DataManager.GetNPCCityData(cityNo);

            stateCityItems[ncd.Location - 1].ownerFamilyId = familyId;
            stateCityItems[ncd.Location - 1].cityLordLabel.text = lordName;
        }


        // Runs last, after cityNo is set on each slot, because the flags match on cityNo.
        CheckCityFlags();
    }

    private void ShowStateContentForMigiration(int stateId)
    {
     
        // Same static fill as ShowStateContent, but with no server data and no flag update.
        citiesObj.SetActive(true);
        statesObj.SetActive(false);
      
        attackCityRewardTipButton.SetActive(false);

        string stateText = LocalizationTool.GetText("state_" + stateId);
        titleLabel.text = string.Format(LocalizationTool.GetText("state_map_title"), stateText);

        foreach (NPCCityData cd in this.stateCityDict[stateId])
        {
            StateCityItem item = stateCityItems[cd.Location - 1];
            item.cityNo = cd.ID;
            item.cityNameLabel.text = LocalizationTool.GetText("npc_city_name_" + cd.ID);
            item.cityLordLabel.text = LocalizationTool.GetText("hero_name_" + cd.Satrap);
        }
        }

    public void RefreshACState()
    {
        string stateStr = UISystem.Instance.attackCityUI.GetACStateStr();
        // An empty phase string clears the prompt; otherwise it is placed into the localized
        // ac_state_update template.
        if (stateStr != string.Empty)
        {
            attackCityStatePromptLabel.text = string.Format(TextManager.GetText("ac_state_update"), stateStr);
           
        }
        else
        {
            attackCityStatePromptLabel.text = string.Empty;
            
        }
    }

    void HandleThisQuitQueue(BaseUI cityUI) {               
                
        UnLoadAtlas();
    }
    #region AttackCityRewardTipButtonHandler
    public void ButtonAttackCityRewardTipOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        ShowAttackCityRewardDialog();
    }
    #endregion

    #region IDynamicUIRes implementation
    public void LoadAtlas(bool justLoad = false) {
        // Requests the bundle only when none is held, so repeat calls do not reload it.
        if (AssetBundle == null)
        {
            ArtResManager.LoadAtlasRes(ArtResManager.World_Map_Res_Path, BundleRequestFinished);
        }
    }

    void OnAtlasLoaded()
    {
        // Completes a deferred show. If the page was hidden in the meantime, nothing happens.
        if (this.mPageVisible == true)
        {
            base.SetPageVisible(mPageVisible);
        }
    }

    void BundleRequestFinished(string error, string text, AssetBundle recieveBundle) {
        // The bundle is kept for UnLoadAtlas. The WorldMap prefab's UIAtlas is then applied to
        // every map sprite.
        AssetBundle = recieveBundle;

        GameObject loadObj = assetBundle.Load("WorldMap", typeof(GameObject)) as GameObject;

        UIAtlas cityAtlas = loadObj.GetComponent<UIAtlas>();
        SetSpriteAtlas(cityAtlas);
    }
    public void UnLoadAtlas() {
        // Sprites are detached from the atlas before its bundle is unloaded.
        SetSpriteAtlas(null);      
        if (AssetBundle != null)
        {
            ArtResManager.UnloadAtlasRes(ArtResManager.World_Map_Res_Path, AssetBundle, true);
        }
    }

    public void SetSpriteAtlas(UIAtlas cityAtlas) {


        // Passing null detaches every map sprite from its atlas.
        foreach (UISprite sprite in Sprites)
        {
            sprite.atlas = cityAtlas;
        }

    }
    #endregion
}

/*
 * Drives the main city screen. Tapping the farm, mine or forest adds one Wheat, Stone or Wood
 * locally, starts a one-second cooldown, and fills a crazy-collect slider by one percent. A full
 * slider lets the player start a five-second tween that adds resources in steps, then reports the
 * totals to the server once the fly-in animations finish. Manual taps are tallied in
 * resCollectCounts and sent by SyncManualCollectedResource; server replies set each count to the
 * server value plus taps still unsent. Init must run first to subscribe the notification buttons
 * and restore saved progress.
 */
using System;
using UnityEngine;
using GOLib;
using GOLib.Common;
using SimpleJson;

[ExecuteInEditMode]
public class CityContent : MonoBehaviour
{
    /// <summary>
    /// Per-resource tallies, all indexed like resIdArray (Wood, Wheat, Stone): taps not yet
    /// confirmed by the server, the snapshot sent in the last manual sync, and the totals sent in
    /// the last crazy sync.
    /// </summary>
    private int[] resCollectCounts = new int[3] { 0, 0, 0 };
    private int[] manualSentCounts = new int[3] { 0, 0, 0 };
    private int[] crazyCollectCounts = new int[3] { 0, 0, 0 };
    /// <summary>
    /// Seconds of cooldown left per resource; a value above zero blocks collecting and is counted
    /// down in Update.
    /// </summary>
    private float[] coolDownTimers = new float[3] { 0.0f, 0.0f, 0.0f };
    private ResourceId[] resIdArray = new ResourceId[3] { ResourceId.Wood, ResourceId.Wheat, ResourceId.Stone };
    /// <summary>
    /// Numeric ids sent to the server alongside the counts, in the same order as resIdArray.
    /// </summary>
    private int[] resIdIntArray = new int[3] { 1004, 1002, 1005 };

    public UISprite[] citySprites;

    public UITexture[] cityLevelTextures;

    public GameObject[] cityLevelAppearance;

    public GameObject[] cityLevelForest;

    public Tag[] cityMapObjects;

    public UIGrid buttonGrid;
    public GameObject strollReadyIcon;
    public GameObject cityLevelupButton;
    public GameObject cityProtectedButton;
    public GameObject guideTargetButton;
    public GameObject petHaloEffectButton;

    public UISlider crazyCollectSlider;
    public UIScale crazyCollectSliderScale;
    public UISprite crazyCollectTitleDisactiveSprite;
    public UISprite crazyCollectTitleActiveSprite;

    public UIShake[] coolDownShakes;
    public UISprite[] coolDownSprites;
    
    public bool CrazyCollectVisible
    {
        get { return crazyCollectSlider.transform.parent.gameObject.activeSelf; }
        set { crazyCollectSlider.transform.parent.gameObject.SetActive(value); }
    }

    private int crazyCollectProgress = 0;
    /// <summary>
    /// Progress rises by one per tap, and the slider shows progress divided by 100, so 100 taps
    /// fill it; each change is saved to the player profile.
    /// </summary>
    public int CrazyCollectProgress
    {
        get { return crazyCollectProgress; }
        set
        {
            crazyCollectProgress = value;
            crazyCollectSlider.value = crazyCollectProgress * 1.0f / 100;
            PlayerProfile.SaveCrazyCollectProgress(crazyCollectProgress);
        }
    }
    private int crazyCollectAmount = 0;
    private int crazyIntervalCount = 0;
    private bool crazyCallbackRegistered = false;

    void Start ()
    {
        // The slider's change handler switches to the ready look whenever the value reaches full,
        // and back when it drops.
        EventDelegate.Add(crazyCollectSlider.onChange, CrazyCollectSliderValueChanged);
    }

    void Update ()
    {
        // Counts cooldowns down in real time; the fill sprite shows the fraction left of the
        // one-second cooldown, e.g. 0.25 s left gives a fill of 0.25, and reaching zero restarts
        // the ready shake.
        for (int i = 0; i < coolDownTimers.Length; i++)
        {
            if (coolDownTimers[i] > 0)
            {
                coolDownTimers[i] -= RealTime.deltaTime;
                coolDownSprites[i].fillAmount = coolDownTimers[i] / 1.0f;
                if (coolDownTimers[i] <= 0)
                {
                    SetResourceReadyForCollect(i, true);
                }
            }
        }
    }
    
    public void Init ()
    {
        // Draws the current city level without fading, unlike the redraws on later level changes.
        UpdateCityAppearance(false);
        CheckCityUpgradeNotify();
        CheckStrollNotify();
        // 监听各个建筑的alarm
        foreach (var building in GameSystem.Buildings.Values)
        {
            // Every call to Init subscribes these handlers again, so repeated calls make each
            // event run its handler more than once.
            building.Event_LevelChanged += (item) => { CheckCityUpgradeNotify(); };
        }
        City.Instance.Event_SubCityCountChanged += CheckCityUpgradeNotify;
        City.Instance.Event_LevelChanged += () => { CheckCityUpgradeNotify(); };
        Player.Instance.Event_APChanged += () => { CheckStrollNotify(); };
        Player.Instance.Event_OutPKTimeChanged += () => { CheckProtectedNotify(); };
        City.Instance.Event_LevelChanged += UpdateCityAppearance;
        Player.Instance.Event_GuideTargetRewardGained += CheckGuideTargetNotify;
        TutorialManager.Instance.Event_AfterIndexChange += CheckGuideTargetNotify;

        Player.Instance.Event_PetHaloEffectCanged += CheckPetHaloEffectNotify;

        foreach (UISprite sprite in coolDownSprites)
        {
            sprite.fillAmount = 0;
        }

        foreach (UIShake shake in coolDownShakes)
        {
            shake.StartShake(true);
        }

        // Assigns the field rather than the property, so the saved progress is restored without
        // being saved again.
        crazyCollectProgress = PlayerProfile.LoadCrazyCollectProgress();
        crazyCollectSlider.value = crazyCollectProgress * 1.0f / 100;

        CheckProtectedNotify();
        CheckGuideTargetNotify();
        CheckPetHaloEffectNotify();

        // A lost invasion flagged elsewhere plays the city fire effect; clearing the flag keeps it
        // from replaying on the next Init.
        if (Player.IsInvadeLosed)
        {
            UISystem.Instance.cityUI.cityFireVFX.NeedPlayCityFire();
            Player.IsInvadeLosed = false;
        }
    }

    public void CheckProtectedNotify()
    {
        cityProtectedButton.SetActive(Player.GetLeftOutPKTime().TotalSeconds > 0.0d);
        // Repositioning the grid closes the gap left by a hidden button or makes room for a newly
        // shown one.
        buttonGrid.repositionNow = true;
    }

    public void CheckCityUpgradeNotify()
    {
        cityLevelupButton.SetActive(City.CheckUpgrade());
        buttonGrid.repositionNow = true;
    }

    public void CheckGuideTargetNotify()
    {
        guideTargetButton.SetActive(TutorialManager.CurrentIndex >= TutorialManager.Index_TutorialFinish && !Player.IsGuideRewardGained);
    }

    public void CheckPetHaloEffectNotify()
    {
        bool showIcon = false;
        if (Player.PetHaloEffectList.Count > 0)
        {
            for (int i = 0; i < Player.PetHaloEffectList.Count; i++)
            {
                long lastTime = Player.PetHaloEffectList[i].lastActiveTime;
                int petId = Player.PetHaloEffectList[i].petId;
                Debug.LogWarning("petId : " + petId);
                // Remaining halo time in milliseconds is the last activation plus Times hours,
                // minus server time. With Times 2 the duration is 7,200,000 ms, so a halo
                // activated one hour ago has 3,600,000 ms left and shows the button.
                long leftTime = lastTime + (long)(DataManager.GetFamilyPetData(petId).Times * 60*60 * 1000) - GameSystem.GetCurrentServerTimeLong();

                // One active halo is enough, so the loop stops at the first one found.
                if (leftTime>0)
                {
                    showIcon = true;
                    break;
                }
            }
        }
        petHaloEffectButton.SetActive(showIcon);
        buttonGrid.repositionNow = true;
    }

    public void CheckStrollNotify()
    {
        strollReadyIcon.SetActive(true);
    }

    public void SetResourceReadyForCollect(int resArrayIndex, bool ready)
    {
        if (ready)
        {
            coolDownShakes[resArrayIndex].StartShake(true);
        }
        else
        {
            coolDownShakes[resArrayIndex].StopShake();
        }
    }

    public void ButtonFarmOnClick () {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_resource_collect);
        TryToCollectResource(ResourceId.Wheat);
    }

    public void ButtonMineOnClick () {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_resource_collect);
        TryToCollectResource(ResourceId.Stone);
    }

    public void ButtonForestOnClick () {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_resource_collect);
        TryToCollectResource(ResourceId.Wood);
    }

    public void TryToCollectResource(ResourceId resourceId)
    {
        // The tap buttons pass Wheat, Stone or Wood, which locate the slot in the parallel arrays.
        int resArrayIndex = Array.IndexOf(resIdArray, resourceId);
        // A tap during the cooldown does nothing here, although the button handlers have already
        // played the collect sound.
        if (coolDownTimers[resArrayIndex] <= 0)
        {
            CrazyCollectProgress = CrazyCollectProgress + 1;
            SetResourceReadyForCollect(resArrayIndex, false);
            crazyCollectSlider.value = crazyCollectProgress * 1.0f / 100;
            coolDownTimers[resArrayIndex] = 1.0f;
            // The resource is added locally at once and stays counted in resCollectCounts until a
            // manual or crazy sync confirms it.
            resCollectCounts[resArrayIndex]++;
            GameSystem.ChangeResourceCount(resourceId, 1);
            UISystem.DisplayResourceChanged(GameSystem.Resources[resourceId], 1);
        }
    }

    public void ButtonLevelUpOnClick () {
        if (City.CheckUpgrade())
	    {
	        // Level 0 upgrades straight away. Higher levels ask for confirmation, naming the next
	        // level, and the tutorial step that waits on this upgrade is advanced when the dialog
	        // opens.
	        if (City.CityLevel > 0)
	        {UISystem.ShowDialog(string.Format(LocalizationTool.GetText("confirm_city_level_up_to_"), City.GetCityLevelNameText(City.CityLevel + 1)), null, ConfirmStyle.YesNo, XiaoChanStyle.normal,
	                                 ConfirmCityLevelUp);
                if (TutorialManager.CurrentIndex == TutorialManager.Index_UpgradeCityAgain)
                {
                    TutorialManager.NextStep();
                }
	        }
	        else
	        {
	            ConfirmCityLevelUp(true);
	        }
	    }
	    else
	    {
	        // 条件不满足
	        UISystem.ShowDialog(LocalizationTool.GetText("city_levelup_condition_not_fit"));
	    }
	}
	
	
	private void ConfirmCityLevelUp (bool flag) {
	    if (flag)
	    {
            // The level-up sound is skipped during earlier tutorial steps.
            if (TutorialManager.CurrentIndex >= TutorialManager.Index_GotoBuildingAgain)
            {
                SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_levelup_city);
            }
	        City.Upgrade();
	    }
	}

    public void ButtonCrazyCollectOnClick()
    {
        // The first UIWidget found from the slider serves as a visibility check; presses are
        // ignored unless its alpha is above 0.75.
        var widget = crazyCollectSlider.GetComponentsInChildren<UIWidget>()[0];
        if (widget.alpha > 0.75f)
        {
            if (crazyCollectSlider.value >= 1)
            {
                // Resetting both the step total and the progress empties the slider before the
                // tween adds resources from 0 to 100 over five seconds.
                crazyCollectAmount = 0;
                CrazyCollectProgress = 0;
                var tween = TweenValue.Begin(gameObject, 5f, 100);
                tween.from = 0;
                // The flag means the update and finish handlers are added only on the first crazy
                // collect; later presses add none.
                if (!crazyCallbackRegistered)
                {
                    crazyCallbackRegistered = true;
                    EventDelegate.Add(tween.onUpdate, CrazyCollectUpdate);
                    EventDelegate.Add(tween.onFinished, CrazyCollectFinish);
                }
            }
            else
            {
                UISystem.ShowDialog(LocalizationTool.GetText("crazy_collection_unready"));
            }
        }
    }

    public void ButtonProtectedOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        UISystem.ShowProtectDescDialog();
    }

    public void ButtonGuideTargetOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        UISystem.Instance.guideTargetUI.SetPageVisible(true, 0, 0);
    }

    public void ButtonPetHaloOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        UISystem.ShowPetHaloDescDialog();
    }

	private void CrazyCollectUpdate()
	{
	    crazyIntervalCount++;
	    // Acts on the 1st, 4th and 7th update and every third one after; the counter is never
	    // reset, so the phase carries over between crazy collects.
	    if ((crazyIntervalCount - 1) % 3 == 0)
	    {
	        var tween = UITweener.current as TweenValue;
	        int newAmount = Mathf.RoundToInt(tween.value);
	        // Adds only the change since the last update that acted, so the total follows the
	        // tween: values 0, 3.4 and 7.6 add 0, then 3, then 5 to each resource.
	        int counter = newAmount - crazyCollectAmount;
	        crazyCollectAmount = newAmount;
	        for (int i = 0; i < resIdArray.Length; i++)
	        {
	            ResourceId resId = resIdArray[i];
                GameSystem.ChangeResourceCount(resId, counter);
	            UISystem.Instance.mainUI.PlayResourceFlyInAnimation(
	                resId, coolDownSprites[i].transform.parent, i, 0.5f, new Vector3(2, 2, 1), new Vector3(0.74f, 0.74f, 1));
	        }
	    }
	}

	private void CrazyCollectFinish()
	{
	    // The server sync waits until the fly-in animations report that they have finished.
	    UISystem.Instance.mainUI.RegisterResourceFlyFinishCallback(SyncCrazyCollectedResource);
	}

    public void SyncManualCollectedResource()
    {
        bool shouldSync = false;
        for (int i = 0; i < resCollectCounts.Length; i++)
        {
            shouldSync |= resCollectCounts[i] > 0;
        }
        if (shouldSync)
        {
            // The snapshot records exactly what this request carries, so taps made while it is in
            // flight stay in resCollectCounts for the next sync.
            Array.Copy(resCollectCounts, manualSentCounts, resCollectCounts.Length);
            NetworkManager.ResourceCollect(resIdIntArray, manualSentCounts, false, HandleManualResourceCollectFinish);
        }
    }

    public void SyncCrazyCollectedResource()
	{
	    for (int i = 0; i < resCollectCounts.Length; i++)
	    {
	        // Each crazy sync claims 100 units plus every manual tap not yet confirmed, and the
	        // request is flagged as crazy.
	        crazyCollectCounts[i] = resCollectCounts[i] + 100;
	    }
        NetworkManager.ResourceCollect(resIdIntArray, crazyCollectCounts, true, HandleCrazyResourceCollectFinish);
	}

	public void UpdateCityAppearance(bool needTween)
	{
        // The texture slot is chosen by city level, so cityLevelTextures needs an entry for every
        // level the city can reach.
        ArtResManager.LoadCityLevelTexture(City.CityLevel, cityLevelTextures[City.CityLevel]);
        for (int i = 0; i < cityLevelAppearance.Length; i++)
        {
            if (City.CityLevel == 0)
            {
                cityLevelAppearance[i].SetActive(i == 0);
                SetCityMapObjectVisible(cityMapObjects[i], i == 0);
                UISystem.Instance.cityUI.smokeVFX.RenewActivePointList();
            }
            else
            {
                // The previous level's scenery fades out over 0.5 s and then deactivates; the
                // first and last entries skip this and fall through to the branches below. Example
                // with five entries at level 2: entry 1 fades out, entry 2 appears, and entries 0,
                // 3 and 4 are hidden.
                if (i == City.CityLevel - 1 && i != 0 && i != cityLevelAppearance.Length - 1)
                {
                    // 当前级别对应位置需要回复成热闹或萧条
                    cityLevelAppearance[i].SetActive(true);
                    SetCityMapObjectVisible(cityMapObjects[i], false);
                    var tween = TweenAlphaAddon.Begin(cityLevelAppearance[i], 0.5f, 0);
                    EventDelegate.Add(tween.onFinished, () =>
                    {
                        UITweener.current.gameObject.SetActive(false);
                        UISystem.Instance.cityUI.smokeVFX.RenewActivePointList();
                    });
                }
                else
                {
                    if (i == City.CityLevel)
                    {
                        cityLevelAppearance[i].SetActive(true);
                        cityLevelForest[i].SetActive(true);
                        SetCityMapObjectVisible(cityMapObjects[i], true);
                        // Level-up redraws fade the new scenery in from transparent over 0.5 s;
                        // the redraw in Init shows it fully opaque at once.
                        if (needTween)
                        {
                            cityLevelAppearance[i].SetAlphaRecursively(0);
                            cityLevelForest[i].SetAlphaRecursively(1);
                            var tweenHouse = TweenAlphaAddon.Begin(cityLevelAppearance[i], 0.5f, 1);
                            var tweenForest = TweenAlphaAddon.Begin(cityLevelForest[i], 0.5f, 1);
                            EventDelegate.Add(tweenHouse.onFinished, delegate()
                            {
                                UISystem.Instance.cityUI.smokeVFX.RenewActivePointList();
                            });
                        }
                        else
                        {
                            cityLevelAppearance[i].SetAlphaRecursively(1);
                            cityLevelForest[i].SetAlphaRecursively(1);
                            UISystem.Instance.cityUI.smokeVFX.RenewActivePointList();
                        }
                    }
                    else
                    {
                        // Levels past the last entry keep the last scenery shown; e.g. with five
                        // entries, level 5 or higher shows entry 4.
                        if (City.CityLevel >= cityLevelAppearance.Length && i == cityLevelAppearance.Length - 1)
                        {
                            cityLevelAppearance[i].SetActive(true);
                            SetCityMapObjectVisible(cityMapObjects[i], true);
                        }
                        else
                        {
                            cityLevelAppearance[i].SetActive(false);
                            SetCityMapObjectVisible(cityMapObjects[i], false);
                        }
                        UISystem.Instance.cityUI.smokeVFX.RenewActivePointList();
                    }
                }
            }
        }
	}

    public void UpdateCityAppearance()
    {
        UpdateCityAppearance(true);
    }

    public void SetCityMapObjectVisible(Tag tag, bool visible)
    {
        tag.gameObject.SetActive(visible);
        // Every extra object linked to the tag is cast to GameObject and toggled along with it.
        foreach (UnityEngine.Object obj in tag.UnityObjectValues)
        {
            GameObject gameObj = obj as GameObject;
            gameObj.SetActive(visible);
        }
    }

    private void HandleManualResourceCollectFinish(JsonObject data)
    {
        int errorCode = Convert.ToInt32(data["code"]);

        Debug.Log(string.Format("HandleManualResourceCollectFinish --------------- with code:{0} data:{1}", errorCode, data));

        if (NetworkManager.CODE_OK == errorCode)
        {
            JsonArray newNumArray = data["newNums"] as JsonArray;
            for (int i = 0; i < resCollectCounts.Length; i++)
            {
                // Removes only what the request carried, clamped at zero, so taps made in flight
                // survive. Example: 5 wheat are sent, 2 more are tapped meanwhile, and the server
                // returns 500; the count becomes 2 and wheat is set to 502.
                resCollectCounts[i] = Math.Max(0, resCollectCounts[i] - manualSentCounts[i]);
                manualSentCounts[i] = 0;
                int newNum = Convert.ToInt32(newNumArray[i]);
                GameSystem.SetResourceCount(resIdArray[i], newNum + resCollectCounts[i]);
            }
        }
    }

    private void HandleCrazyResourceCollectFinish(JsonObject data)
    {
        int errorCode = Convert.ToInt32(data["code"]);

        Debug.Log(string.Format("HandleCrazyResourceCollectFinish --------------- with code:{0} data:{1}", errorCode, data));

        if (NetworkManager.CODE_OK == errorCode)
        {
            JsonArray newNumArray = data["newNums"] as JsonArray;
            for (int i = 0; i < resCollectCounts.Length; i++)
            {
                // Subtracts the manual taps included in the crazy request, then sets each resource
                // to the server value plus taps still unsent.
                resCollectCounts[i] = Math.Max(0, resCollectCounts[i] - (crazyCollectCounts[i] - 100));
                int newNum = Convert.ToInt32(newNumArray[i]);
                GameSystem.SetResourceCount(resIdArray[i], newNum + resCollectCounts[i]);
                UISystem.DisplayResourceChanged(GameSystem.Resources[resIdArray[i]], crazyCollectCounts[i]);
            }
        }
    }

    private void CrazyCollectSliderValueChanged()
    {
        // A full slider pulses and switches to the active title; any lower value stops the pulse
        // and shows the inactive title.
        if (crazyCollectSlider.value >= 1)
        {
            crazyCollectSliderScale.StartScale();
            crazyCollectTitleActiveSprite.gameObject.SetActive(true);
            crazyCollectTitleDisactiveSprite.gameObject.SetActive(false);
        }
        else
        {
            crazyCollectSliderScale.StopScale();
            crazyCollectTitleActiveSprite.gameObject.SetActive(false);
            crazyCollectTitleDisactiveSprite.gameObject.SetActive(true);
        }
    }
}

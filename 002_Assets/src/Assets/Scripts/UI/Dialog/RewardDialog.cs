/*
 * Shows a list of reward items with a confirm button and optional star and rising-text effects,
 * then runs the caller's confirm or close callback. Item views are pooled. SetContent parks all
 * current items under the recycle transform, and new items reuse them from a queue before any are
 * instantiated from the prefab loaded in Start. After either callback, a tip lists any heroes the
 * reward turned into hero souls.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class RewardDialog : BaseUI
{
    public UILabel titleLabel;
    public UIGrid itemList;

    public GameObject redButton;
    public GameObject grayButton;
    public UILabel buttonLabel;
    public UILabel buttonLabelGray;

    public GameObject starVFX;
    public TextRiseUpSubVFX textRiseUpVFX;
    public ArrowIndicatorItem arrowIndicatorItem;

    /// <summary>
    /// Loaded once in Start; AddRewardItem needs it only when the recycle queue is empty.
    /// </summary>
    private GameObject giftDataItemPrefab = null;

    private List<GiftBagItem> giftBagItemList = new List<GiftBagItem>(4);
    /// <summary>
    /// Items parked under recycle, reused by AddRewardItem in first-in, first-out order.
    /// </summary>
    private Queue<GiftBagItem> recycledGiftBagItemQueue = new Queue<GiftBagItem>(4);
    
    private System.Action confirmCallback = null;
    private System.Action closeCallback = null;

    /// <summary>
    /// Read when a callback fires, not when it is set, so a later SetContent replaces the list the
    /// tip shows.
    /// </summary>
    private List<ConvertedHeroSoulData> mConvertedHeroSoulList = null;
    public Transform recycle;

    void Start()
    {
        if (giftDataItemPrefab == null)
        {
            giftDataItemPrefab = Resources.Load("Prefab/GiftBagItem") as GameObject;
        }
        textRiseUpVFX.Init();
        // The rising text plays at double speed; it and the star effect start hidden.
        textRiseUpVFX.SpeedFactor = 2f;
        textRiseUpVFX.gameObject.SetActive(false);
        starVFX.SetActive(false);
    }
    public void Init()
    {
        buttonLabel.text = LocalizationTool.GetText("confirm");
        buttonLabelGray.text = LocalizationTool.GetText("confirm");
        if (NetworkManager.GetChannelName().Contains("japan"))
        {
            buttonLabel.spacingX = 0;
            buttonLabelGray.spacingX = 0;
        }
        else
        {
            buttonLabel.spacingX = 10;
            buttonLabelGray.spacingX = 10;
        }
    }

    public void SetContent(string titleText, string buttonText, RewardDataObject rewardDatasObject, System.Action pConfirmCallback, System.Action pCloseCallback)
    {
        this.confirmCallback = pConfirmCallback;
        this.closeCallback = pCloseCallback;
        this.mConvertedHeroSoulList = null;
        
        RemoveAllGiftBagItems();
        
        titleLabel.text = titleText;
        foreach (var reward in rewardDatasObject.rewardList)
        {
            GiftBagItem aItem = AddRewardItem();
            aItem.Init(reward.id, reward.type, reward.num);
            itemList.Reposition();
        }

        // More than four rewards, for example five, shows the scroll arrow; four or fewer hide it.
        if (rewardDatasObject.rewardList.Count > 4)
        {
            arrowIndicatorItem.gameObject.SetActive(true);
            arrowIndicatorItem.UpdateArrow(true, true);
        }
        else
        {
            arrowIndicatorItem.gameObject.SetActive(false);
        }

        RefreshConfirmButton(buttonText);

        //-------ShowHeroConvertTip----------------
        this.mConvertedHeroSoulList = rewardDatasObject.convertedHeroSoulList;
        // Appended after the caller's callbacks, so the tip appears after they run, or alone when
        // the caller passed null.
        confirmCallback += this.ShowHeroConvertToHeroSoulTipIfNeed;
        closeCallback += this.ShowHeroConvertToHeroSoulTipIfNeed;
    }

    private void ShowHeroConvertToHeroSoulTipIfNeed()
    {
        ShowHeroConvertToHeroSoulTip(this.mConvertedHeroSoulList);
    }

    public void ShowHeroConvertToHeroSoulTip(List<ConvertedHeroSoulData> whichDataList)
    {
        if (whichDataList != null && whichDataList.Count > 0)
        {
            string tipText = string.Empty;
            string heroName = string.Empty;
            for (int i = 0; i < whichDataList.Count; i++)
            {
                // Each hero adds "[name] " to the text, so two heroes give "[A] [B] " for the
                // localized format.
                heroName += string.Format("[{0}] ", GameSystem.Heros[whichDataList[i].heroId].NameText);
            }
            tipText = string.Format(LocalizationTool.GetText("owned_hero_convert_to_soul_"), heroName);
            UISystem.ShowDialog(tipText, null, ConfirmStyle.NoButton, XiaoChanStyle.normal);
        }
    }

    public GiftBagItem AddRewardItem()
    {
        GiftBagItem aGiftBagItem;
        // A reused item must be reparented under the grid because RemoveAllGiftBagItems moved it
        // to recycle.
        if (recycledGiftBagItemQueue.Count > 0)
        {
            aGiftBagItem = recycledGiftBagItemQueue.Dequeue();
            aGiftBagItem.transform.parent = itemList.transform;
        }
        else
        {
            GameObject aGameObject = NGUITools.AddChild(itemList.gameObject, giftDataItemPrefab);
            aGiftBagItem = aGameObject.GetComponent<GiftBagItem>();
        }
        giftBagItemList.Add(aGiftBagItem);
        return aGiftBagItem;
    }

    public void RemoveAllGiftBagItems()
    {
        foreach (GiftBagItem aGiftBagItem in giftBagItemList)
        {
            recycledGiftBagItemQueue.Enqueue(aGiftBagItem);
            // Moving the item out of the grid's transform keeps the grid's Reposition from laying
            // it out.
            aGiftBagItem.transform.parent = recycle;
        }
        giftBagItemList.Clear();
    }

    public void RefreshConfirmButton(string buttonText)
    {
        buttonLabel.gameObject.SetActive(true);
        buttonLabel.text = buttonText;
    }


    public override void SetPageVisible(bool visible, int popStackCount = 0, int changeVisibleCount = 0)
    {
        base.SetPageVisible(visible, popStackCount, changeVisibleCount);
    }

    public void PlayStartVFX()
    {
        starVFX.SetActive(true);
    }

    public void PlayTextAnimation(string textStr)
    {
        textRiseUpVFX.gameObject.SetActive(true);
        textRiseUpVFX.SetText(textStr);
        textRiseUpVFX.SetTextColor(TextRiseUpVFX.PositiveColor);
        textRiseUpVFX.PlayAnimation();
    }

    public void ConfirmButtonOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        pageGameObject.SetActive(false);
        starVFX.SetActive(false);
        textRiseUpVFX.gameObject.SetActive(false);
        
        if (confirmCallback != null)
        {
            confirmCallback();
            // Cleared after it runs, so a second click before the next SetContent does nothing.
            confirmCallback = null;
        }
    }

    /// <summary>
    /// Closes without running either callback, so the hero-soul tip does not appear either.
    /// </summary>
    public void GrayConfirmButtonOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        pageGameObject.SetActive(false);
        starVFX.SetActive(false);
        textRiseUpVFX.gameObject.SetActive(false);
    }

    public void CloseButtonOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        pageGameObject.SetActive(false);
        starVFX.SetActive(false);
        textRiseUpVFX.gameObject.SetActive(false);
        // Runs only the close callback; the confirm callback stays set until the next SetContent
        // replaces it.
        if (closeCallback != null) 
        { 
            closeCallback();
            closeCallback = null;
        }
    }
}

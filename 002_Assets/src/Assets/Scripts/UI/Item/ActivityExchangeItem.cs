/*
 * Displays one activity exchange offer: a reward, one or two source-item costs, the used/max
 * exchange count and an exchange button. Reset drops the count-changed subscriptions of the
 * previous source items, builds adapted item data from the offer, fills the icons and labels, and
 * subscribes so the cost labels recolor whenever held counts change. A click on exchange checks
 * that the activity is open, that the costs are met and that the limit allows another exchange,
 * then sends a network request. A successful reply syncs the items, takes the new count from the
 * server and plays a fade. A maxExchangeCount of zero or less means unlimited.
 */
using System;
using UnityEngine;
using SLGSanGuo.DataClass;

public class ActivityExchangeItem : MonoBehaviour
{
    public Transform rewardIconRoot;
    public UILabel rewardCountLabel;
    public Transform sourceIconRoot1;
    public UILabel sourceCountLabel1;
    public Transform sourceIconRoot2;
    public UILabel sourceCountLabel2;
    public UILabel nameLabel;
    public UILabel exchangeCountLabel;
    public UIButtonStateEx exchangeButton;

    //Only used when having two resource requirement for exchange.
    public GameObject AddSymbolObject;
    public GameObject sourceObject2;
    public TweenAlpha tweenAlpha;

    /// <summary>
    /// The offer currently shown; while it is null every update and click method does nothing.
    /// </summary>
    private ActivityExchangeData mActivityExchangeData;

    /// <summary>
    /// Rebuilt on each Reset; mSourceItemData2 stays null when the offer has no second cost.
    /// </summary>
    private BaseAdaptedItemData mRewardItemData;
    private BaseAdaptedItemData mSourceItemData1;
    private BaseAdaptedItemData mSourceItemData2;

    /// <summary>
    /// Handlers are removed from the previous items first, so repeated Resets on a reused row do
    /// not stack subscriptions.
    /// </summary>
    public void Reset(ActivityExchangeData activityExchangeData)
    {
        if (mSourceItemData1 != null)
        {
            mSourceItemData1.Event_CountChanged -= UpdateSourceItemColor;
        }

        if (mSourceItemData2 != null)
        {
            mSourceItemData2.Event_CountChanged -= UpdateSourceItemColor;
        }

        mActivityExchangeData = activityExchangeData;

        // Cleared before the null check, so Reset(null) leaves no item data, but the labels and
        // icons keep whatever they last showed.
        mRewardItemData = null;
        mSourceItemData1 = null;
        mSourceItemData2 = null;

        if (mActivityExchangeData != null)
        {
            mRewardItemData = ItemHelper.CreateAdaptedItemData(mActivityExchangeData.rewardId, (ItemType)mActivityExchangeData.rewardType);
            mSourceItemData1 = ItemHelper.CreateAdaptedItemData(mActivityExchangeData.sourceId1, (ItemType)mActivityExchangeData.sourceType1);
            // A sourceType2 of 0 means the offer has a single cost, so the plus sign and the
            // second source slot are hidden.
            if (mActivityExchangeData.sourceType2 != 0)
            {                
                mSourceItemData2 = ItemHelper.CreateAdaptedItemData(mActivityExchangeData.sourceId2, (ItemType)mActivityExchangeData.sourceType2);
                AddSymbolObject.SetActive(true);
                sourceObject2.SetActive(true);
            }
            else
            {
                AddSymbolObject.SetActive(false);
                sourceObject2.SetActive(false);
            }
            
            ItemHelper.GetIconItem(mRewardItemData, rewardIconRoot);
            ItemHelper.GetIconItem(mSourceItemData1, sourceIconRoot1);
            if (mSourceItemData2 != null)
            {
                ItemHelper.GetIconItem(mSourceItemData2, sourceIconRoot2);
            }

            rewardCountLabel.text = mActivityExchangeData.rewardNum.ToString();
            sourceCountLabel1.text = mActivityExchangeData.sourceNum1.ToString();
            if (mActivityExchangeData.sourceType2 != 0)
            {
                sourceCountLabel2.text = mActivityExchangeData.sourceNum2.ToString();
            }
            nameLabel.text = mActivityExchangeData.name;

            if (mSourceItemData1 != null)
            {
                mSourceItemData1.Event_CountChanged += UpdateSourceItemColor;
            }

            if (mSourceItemData2 != null)
            {
                mSourceItemData2.Event_CountChanged += UpdateSourceItemColor;
            }

            // Run once here so the colors match the current counts at once rather than only after
            // the next count change.
            UpdateSourceItemColor();
            UpdateExchangeCount();
            UpdateButton();
        }
    }

    /// <summary>
    /// Compares each held count with the required amount, e.g. sourceNum1 10 with 7 held gives red
    /// text and a white outline, and 10 or more held gives the normal colors.
    /// </summary>
    private void UpdateSourceItemColor()
    {
        if (mActivityExchangeData != null)
        {
            if (mSourceItemData1 != null)
            {
                if (mSourceItemData1.CurrentCount >= mActivityExchangeData.sourceNum1)
                {
                    sourceCountLabel1.color = Constant.ColorByteToFloat(243, 239, 203, 255);
                    sourceCountLabel1.effectColor = Constant.ColorByteToFloat(118, 62, 13, 255);
                }
                else
                {
                    sourceCountLabel1.color = Constant.ColorByteToFloat(255, 0, 0, 255);
                    sourceCountLabel1.effectColor = Constant.ColorByteToFloat(255, 255, 255, 255);
                }
            }

            if (mSourceItemData2 != null)
            {
                if (mSourceItemData2.CurrentCount >= mActivityExchangeData.sourceNum2)
                {
                    sourceCountLabel2.color = Constant.ColorByteToFloat(243, 239, 203, 255);
                    sourceCountLabel2.effectColor = Constant.ColorByteToFloat(118, 62, 13, 255);
                }
                else
                {
                    sourceCountLabel2.color = Constant.ColorByteToFloat(255, 0, 0, 255);
                    sourceCountLabel2.effectColor = Constant.ColorByteToFloat(255, 255, 255, 255);
                }
            }
        }
    }

    /// <summary>
    /// Limited offers show "used/max", e.g. 2 of 5 gives "2/5"; otherwise the localized unlimited
    /// text is shown.
    /// </summary>
    private void UpdateExchangeCount()
    {
        if (mActivityExchangeData != null)
        {
            if (mActivityExchangeData.maxExchangeCount > 0)
            {
                exchangeCountLabel.text = string.Format("{0}/{1}", mActivityExchangeData.exchangeCount, mActivityExchangeData.maxExchangeCount);
            }
            else
            {
                exchangeCountLabel.text = LocalizationTool.GetText("unlimited");
            }
        }
    }

    /// <summary>
    /// Press goes false only once a positive limit is reached, e.g. max 5 with count 5; an
    /// unlimited offer always keeps it true.
    /// </summary>
    private void UpdateButton()
    {
        if (mActivityExchangeData != null)
        {
            exchangeButton.Press = mActivityExchangeData.maxExchangeCount <= 0 || mActivityExchangeData.maxExchangeCount > mActivityExchangeData.exchangeCount;
        }
    }

    /// <summary>
    /// The sound plays even when no offer is set.
    /// </summary>
    public void ExchangeOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        if (mActivityExchangeData != null)
        {
            bool exchangeValid = UISystem.Instance.exchangeUI.CheckIfExchangeActivityOpen();
            bool requirement1Satisfied = mSourceItemData1.CurrentCount >= mActivityExchangeData.sourceNum1;
            // This counts as met when the offer has no second cost.
            bool requirement2Satisfied = (mSourceItemData2 != null && mSourceItemData2.CurrentCount >= mActivityExchangeData.sourceNum2) || mSourceItemData2 == null;
            bool countValid = mActivityExchangeData.maxExchangeCount <= 0 || mActivityExchangeData.maxExchangeCount > mActivityExchangeData.exchangeCount;
            // Only a shortfall of resources gets a dialog; a closed activity or a reached limit
            // makes the click do nothing.
            if (exchangeValid && requirement1Satisfied && requirement2Satisfied && countValid)
            {
                NetworkManager.ActivityExchange(mActivityExchangeData.exchangeId, ActivityExchangeCallback);
            }
            else if (!requirement1Satisfied || !requirement2Satisfied)
            {
                UISystem.ShowDialog(LocalizationTool.GetText("exchange_resource_not_enough"), null, ConfirmStyle.NoButton);
            }
        }
    }

    /// <summary>
    /// A code other than CODE_OK is only logged, so the local count and the visuals stay unchanged.
    /// </summary>
    private void ActivityExchangeCallback(SimpleJson.JsonObject data)
    {
        int code = Convert.ToInt32(data["code"]);
        Debug.Log(string.Format("ActivityExchangeCallback --------------- with code:{0} data:{1}", code, data));
        if (NetworkManager.CODE_OK == code)
        {
            SimpleJson.JsonObject srcData = data["srcdata"] as SimpleJson.JsonObject;
            ItemHelper.SyncItems(srcData);
            SimpleJson.JsonObject rewardData = data["reward"] as SimpleJson.JsonObject;
            ItemHelper.ReceiveItems(rewardData);

            // The server's "snum" replaces the local count instead of incrementing it, so the row
            // matches the server after each success.
            mActivityExchangeData.exchangeCount = Convert.ToInt32(data["snum"]);
            UpdateExchangeCount();
            UpdateButton();

            DoExchangeSuccessfulAnimation();
        }
    }

    /// <summary>
    /// ResetToBeginning lets back-to-back successes replay the full 0.5 s ease-out fade; without a
    /// tween assigned, nothing plays.
    /// </summary>
    private void DoExchangeSuccessfulAnimation()
    {
        if (tweenAlpha != null)
        {
            tweenAlpha.ResetToBeginning();
            tweenAlpha.method = UITweener.Method.EaseOut;
            tweenAlpha.duration = 0.5f;
            tweenAlpha.PlayForward();
        }
    }

    public void RewardOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        if (mRewardItemData != null)
        {
            mRewardItemData.ShowInfoDialog();
        }
    }

    public void Source1OnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        if (mSourceItemData1 != null)
        {
            mSourceItemData1.ShowInfoDialog();
        }
    }

    public void Source2OnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        // With a single-cost offer mSourceItemData2 is null, so this click only plays the sound.
        if (mSourceItemData2 != null)
        {
            mSourceItemData2.ShowInfoDialog();
        }
    }
}

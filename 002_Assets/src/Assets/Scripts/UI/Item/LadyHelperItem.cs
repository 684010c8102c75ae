/*
 * Runs a helper character's speech bubble. Say fades the bubble's children in, shows a random
 * localized line from the list for that kind of event, and starts a 6-second timer. When the timer
 * ends, the bubble fades out. When the fade finishes, IsSaying is set to false, and that schedules
 * a random 5 to 15 second delay before an idle line. All timers run through the UpdateFunc
 * delegate, which Update calls each frame.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using GOLib.Tool;

public class LadyHelperItem : MonoBehaviour
{
    public GameObject tip;
    public UILabel tipLabel;
    //每次说话停留的时间
    private float timerForSayDuration;
    private bool isSaying;
    //在适当的时候,试着说话的延迟
    private float timerForTryToSayDelay;

    /// <summary>
    /// Per-frame callbacks are added to and removed from this delegate; the empty start lets Update
    /// always invoke it.
    /// </summary>
    Action UpdateFunc = () => { };

    private List<string> girlRefreshWords = new List<string>();
    private List<string> girlBuyWords = new List<string>();
    private List<string> girlClickWords = new List<string>();
    private List<string> girlIdleWords = new List<string>();
    private List<string> girlRapWords = new List<string>();

    void Start()
    {
        // Every widget in the bubble starts fully transparent, so nothing shows until Say fades it
        // in.
        foreach (UIWidget item in tip.transform.GetComponentsInChildren<UIWidget>())
        {
            item.alpha = 0;
        }

        InitWords();
    }

    void OnEnable()
    {
        // Going through the property schedules the idle-talk delay each time the object is
        // enabled.
        IsSaying = false;
	}
    void OnDisable()
    {
        // Setting the field directly skips scheduling while disabled.
        isSaying = false;
    }

    void Update()
    {
        UpdateFunc();
    }
    public bool IsSaying
    {
        get
        {
            return isSaying;
        }
        set
        {
            // Setting the flag to false is what restarts the idle-talk cycle.
            isSaying = value;
            if (!isSaying)
            {
                //随时开始说话循环
                PrepareToSayActively();
            }
        }
    }

    public void Say(WordsType type)
    {
        // IsSaying is set before choosing words, so the idle timer finding the helper busy will
        // skip its line.
        IsSaying = true;
        BeginAnimation();
        List<string> wordsTemp = null;
        switch (type)
        {
            case WordsType.buy:
                wordsTemp = girlBuyWords;
                break;
            case WordsType.click:
                wordsTemp = girlClickWords;
                break;
            case WordsType.idle:
                wordsTemp = girlIdleWords;
                break;

            case WordsType.rap:
                wordsTemp = girlRapWords;
                break;
            case WordsType.refresh:
                wordsTemp = girlRefreshWords;
                break;
        }

        // An empty or unmatched list logs and returns before the text and the duration timer are
        // set.
        if (wordsTemp == null || wordsTemp.Count <= 0)
        {
            Debug.Log("GirlHelper:>>>>>>>>>>> This girl has no words to Say");
            return;
        }

        int min = 0;
        int max = wordsTemp.Count - 1;
        // The line is picked by RandomTool.IntRange over the indexes 0 to Count - 1.
        tipLabel.text = wordsTemp[RandomTool.IntRange(min, max)];
        timerForSayDuration = 6f;

        // Remove-then-add restarts the duration timer without subscribing it twice.
        UpdateFunc -= RenewDurationTimer;
        UpdateFunc += RenewDurationTimer;
    }

    private void TryToSayActively()
    {
        if (!IsSaying)
        {
            Say(WordsType.idle);
        }
    }

    public void PrepareToSayActively()
    {
        if (!IsSaying)
        {
            // Draws a whole number from 5 to 15 via RandomTool and uses it as seconds.
            timerForTryToSayDelay = Convert.ToSingle(RandomTool.IntRange(5, 15));
            UpdateFunc += RenewDelayTimer;
        }
    }

    void RenewDelayTimer()
    {
        if (timerForTryToSayDelay > 0)
        {
            // Counts down by RealTime.deltaTime each frame.
            timerForTryToSayDelay -= RealTime.deltaTime;
        }
        else
        {
            // When the delay runs out, the helper tries to speak and the timer unhooks itself.
            TryToSayActively();
            UpdateFunc -= RenewDelayTimer;
        }
    }
    /// <summary>
    /// Once the 6 seconds are used up, the bubble fades out and this timer unhooks itself.
    /// </summary>
    void RenewDurationTimer()
    {
        if (timerForSayDuration > 0)
        {
            timerForSayDuration -= RealTime.deltaTime;
        }
        else
        {
            EndAnimation();
            UpdateFunc -= RenewDurationTimer;
        }
    }

    private void BeginAnimation()
    {
        for (int i = 0; i < tip.transform.childCount; i++)
        {
            // Each child fades to full opacity over 0.2 seconds.
            TweenAlpha.Begin(tip.transform.GetChild(i).gameObject, 0.2f, 1f);
        }
    }

    private void EndAnimation()
    {
        TweenAlpha tween= null;
        //设置子组件隐藏
        for (int i = 0; i < tip.transform.childCount; i++)
        {
            // Each child fades out over 0.5 seconds. Because all these tweens have the same
            // length, only the last one's finish is awaited.
            tween = TweenAlpha.Begin(tip.transform.GetChild(i).gameObject, 0.5f, 0f);
        }
        // With no children there is no tween, so no callback is added and IsSaying stays true.
        if (tween != null)
            EventDelegate.Add(tween.onFinished, EndAnimationOnFinish, true);
    }

    private void EndAnimationOnFinish()
    {
        IsSaying = false;
    }

    public void ButtonOnClick()
    {
        Say(WordsType.click);
    }

    public void InitWords()
    {
        InitCommonWords(girlRefreshWords, "exclusive_shop_lady_reset_");
        InitCommonWords(girlBuyWords, "exclusive_shop_lady_buy_");
        InitCommonWords(girlClickWords, "exclusive_shop_lady_click_");
        InitCommonWords(girlIdleWords, "exclusive_shop_lady_idle_");
    }

    /// <summary>
    /// Inits the words list(添加多语言).
    /// </summary>
    /// <param name="whichWords">Which words.</param>
    private void InitCommonWords(List<string> whichWords, string textKey)
    {
        int wordIndex = 1;
        // Reads keys textKey1, textKey2 and so on, for example "exclusive_shop_lady_buy_1". It
        // stops at the first missing key, or before index 255.
        while(wordIndex < byte.MaxValue)
        {
            string wordKey = string.Format(textKey + "{0}", wordIndex);
            if(LocalizationTool.HasKey(wordKey))
            {
                string word = LocalizationTool.GetText(string.Format(textKey + "{0}", wordIndex));
                whichWords.Add(word);
            }
            else
            {
                break;
            }
            ++ wordIndex;
        }
    }
}

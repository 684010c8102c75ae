/*
 * Drives a helper character's speech bubble. Say picks a random line from one of several word
 * lists loaded from numbered localization keys, fades the tip's children in, and starts a
 * six-second countdown. When the countdown ends, the children fade out, and after the last fade
 * finishes IsSaying goes false. Setting IsSaying false schedules an idle remark after a random
 * delay drawn with RandomTool.IntRange(5, 15). Both countdowns run as delegates added to and
 * removed from UpdateFunc, which Update calls each frame, and they use unscaled
 * RealTime.deltaTime.
 */
using GOLib;
using GOLib.Tool;
using System;
using System.Collections.Generic;
using UnityEngine;

public class GirlHelperItem : MonoBehaviour
{
    public GameObject tip;
    public UILabel tipLabel;

    private List<string> girlRefreshWords = new List<string>();
    private List<string> girlRefreshCountWords = new List<string>();
    private List<string> girlBuyWords = new List<string>();
    private List<string> girlClickWords = new List<string>();
    private List<string> girlIdleWords = new List<string>();
    private List<string> girlRapWords = new List<string>();

    /// <summary>
    /// Starts as an empty lambda so Update can always call it. The timer methods are chained onto
    /// it with += and taken off with -=.
    /// </summary>
    private System.Action UpdateFunc = () => { };
    private float timerForSayDuration;
    private bool isSaying;
    private float timerForTryToSayDelay;


    public bool IsSaying
    {
        get { return isSaying; }
        set
        { 
            isSaying = value;

            // Leaving the speaking state is what arms the next idle remark. Each finished line
            // therefore leads to another after a delay.
            if (!isSaying)
            {
                PrepareToSayActively();
            }
        }
    }

	// Use this for initialization
	void Start ()
    {
        // Every tip widget starts fully transparent, so the bubble stays hidden until
        // BeginAnimation fades it in.
        UIWidget[] widgets = tip.transform.GetComponentsInChildren<UIWidget>();
        foreach (UIWidget widget in widgets)
        {
            widget.alpha = 0;
        }

        InitWords();
	}

    void OnEnable()
    {
        // Going through the property rather than the field arms the idle delay each time the
        // object becomes active.
        IsSaying = false;
    }

    void OnDisable()
    {
        // Writes the field directly, so disabling does not arm a new delay.
        isSaying = false;
    }
	
	// Update is called once per frame
	void Update ()
    {
        UpdateFunc();
	}


    public void Say(WordsType type)
    {
        IsSaying = true;

        BeginAnimation();

        List<string> whichWords = null;
        switch (type)
        {
            case WordsType.buy:
                whichWords = girlBuyWords;
                break;
            case WordsType.click:
                whichWords = girlClickWords;
                break;
            case WordsType.count:
                whichWords = girlRefreshCountWords;
                break;
            case WordsType.idle:
                whichWords = girlIdleWords;
                break;
            case WordsType.rap:
                whichWords = girlRapWords;
                break;
            case WordsType.refresh:
                whichWords = girlRefreshWords;
                break;
            default:
                break;
        }

        if (whichWords == null)
        {
            Debug.Log("GirlHelper:>>>>>>>>>>> This girl has no words to Say");
            return;
        }

        int from = 0;
        int to = whichWords.Count - 1;
        // The range passed is 0 to Count - 1, for example IntRange(0, 2) for three lines. The
        // result is cast to int to index the list.
        tipLabel.text = whichWords[(int)RandomTool.IntRange(from, to)];
        timerForSayDuration = 6f;

        // Removing before adding keeps a single duration timer subscribed. Saying a new line while
        // one is showing restarts the six seconds instead of running two countdowns.
        UpdateFunc -= RenewDurationTimer;
        UpdateFunc += RenewDurationTimer;
    }


    void TryToSayActively()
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
            timerForTryToSayDelay = Convert.ToSingle(
                RandomTool.IntRange(5, 15));
            UpdateFunc += RenewDelayTimer;
        }
    }
    void RenewDelayTimer()
    {
        // Counts down by unscaled frame time. At or below zero it tries an idle remark and removes
        // itself from UpdateFunc.
        if (timerForTryToSayDelay > 0)
        {
            timerForTryToSayDelay -= RealTime.deltaTime;
        }
        else
        {
            // This speaks only if nothing is being said at that moment. Either way the timer is
            // dropped, so the next attempt waits until IsSaying is set false again.
            TryToSayActively();

            UpdateFunc -= RenewDelayTimer;
        }
    }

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


    void BeginAnimation()
    {
        for (int i = 0; i < tip.transform.childCount; i++)
        {
            TweenAlpha.Begin(tip.transform.GetChild(i).gameObject, 0.2f, 1);
        }
    }

    void EndAnimation()
    {
        TweenAlpha tween = null;

        for (int i = 0; i < tip.transform.childCount; i++)
        {
            // Each child fades to alpha 0 over 0.5 seconds, and only the last child's tween is
            // kept.
            tween = TweenAlpha.Begin(tip.transform.GetChild(i).gameObject, 0.5f, 0);
        }

        if (tween != null)
        {
            // The callback is registered as one-shot, so later tweens on the same object do not
            // fire it again. With no children, tween stays null, nothing is registered, and
            // IsSaying stays true.
            EventDelegate.Add(tween.onFinished, EndAnimationOnFinish, true);
        }
    }

    void EndAnimationOnFinish()
    {
        // Clearing through the property re-arms the idle delay.
        IsSaying = false;
    }


    public void ButtonOnClock()
    {
        Say(WordsType.click);
    }


    public void InitWords()
    {
        InitCommonWords(girlRefreshWords, "shop_girl_refresh_");
        InitCommonWords(girlRefreshCountWords, "shop_girl_refresh_count_");
        InitCommonWords(girlBuyWords, "shop_girl_buy_");
        InitCommonWords(girlClickWords, "shop_girl_click_");
        InitCommonWords(girlIdleWords, "shop_girl_idle_");
    }

    void InitCommonWords(List<string> whichWords, string textKey)
    {
        string tmpKey, tmpString;

        int i = 1;
        // Reads prefix1, prefix2 and so on, and stops at the first missing number, so keys must
        // start at 1 with no gaps; the loop also ends after 254. For example, with shop_girl_buy_1
        // and _2 present and _3 absent, girlBuyWords gains two entries. Entries are appended, so
        // each call adds to the list.
        do
        {
            tmpKey = string.Format(textKey + "{0}", i);

            if (LocalizationTool.HasKey(tmpKey))
            {
                tmpString = LocalizationTool.GetText(string.Format(textKey + "{0}", i));
                whichWords.Add(tmpString);
            }
            else
            {
                break;
            }
            i++;

        } while (i < 255);
    }
}

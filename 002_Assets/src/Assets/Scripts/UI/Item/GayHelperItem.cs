/*
 * Drives a helper character's speech bubble. Say fades the bubble in, shows a random localized
 * line of the requested kind and hides it again after six seconds. When it stops talking, the
 * IsSaying setter schedules an idle line after a random delay, so the helper keeps speaking on its
 * own while it is enabled. Per-frame work runs through the UpdateFunc delegate, to which the delay
 * and duration countdowns add and remove themselves.
 */
using UnityEngine;

using System;
using System.Collections.Generic;

using GOLib.Tool;



/// <summary>
/// Selects the word list in Say. count, or any value without a list, makes Say log a message and
/// show no text.
/// </summary>
public enum WordsType
{
	refresh,
	buy,
	click,
	idle,
	rap,
	count,
}



// 一个自动提示妹子, 使用时, 最好为其创建一个gameobject, 将本组件放在身上
public class GayHelperItem : MonoBehaviour {

    public GameObject tip;

    public UILabel tipLabel;

//////////////////private fields or properties///
    private float timerForSayDuration = 0f;
    /// <summary>
    /// True from Say until the closing fade finishes.
    /// </summary>
    private bool isSaying = false;
    private float timerForTryToSayDelay = 0f;

    /// <summary>
    /// Starts as an empty action so Update can always invoke it; the timer methods are added and
    /// removed as multicast handlers.
    /// </summary>
    private System.Action UpdateFunc = () => {};

    private List<string> girlRefreshWords = new List<string>();
    private List<string> girlBuyWords = new List<string>();
    private List<string> girlClickWords = new List<string>();
    private List<string> girlIdleWords = new List<string>();
    private List<string> girlRapWords = new List<string>();

    private static System.Action nr;
//////////////////accessors///
    public bool IsSaying {
        get {
            return this.isSaying;
        }
        // Setting false through the property starts the idle countdown. OnDisable writes the field
        // directly, so no countdown is queued while disabled, and OnEnable goes through the
        // property to start one.
        set {
            this.isSaying = value;
            if (this.isSaying == false) {
                this.PrepareToSayActively();
            }
        }
    }



//////////////////monobehaviour functions///

	void Start() {
        // Keeps the bubble hidden until the first Say fades it in.
        foreach (UIWidget widget in this.tip.transform.GetComponentsInChildren<UIWidget>()) {
            widget.alpha = 0.0f;
        }
        this.InitWords();
	}

    void OnEnable() {
        this.IsSaying = false;
    }

    void OnDisable() {
        this.isSaying = false;
    }

	// Update is called once per frame
	void Update () {
        this.UpdateFunc();
	}



//////////////////public functions///

    // say something
    public void Say(WordsType type) {
        this.IsSaying = true;
        this.BeginAnimation();

        List<string> currentList = null;

        switch (type) {
            case WordsType.buy:
                currentList = this.girlBuyWords;
                break;

            case WordsType.click:
                currentList = this.girlClickWords;
                break;

            case WordsType.idle:
                currentList = this.girlIdleWords;
                break;

            case WordsType.rap:
                currentList = this.girlRapWords;
                break;

            case WordsType.refresh:
                currentList = this.girlRefreshWords;
                break;

            default:
                break;
        }

        if (currentList == null || currentList.Count <= 0) {
            UnityEngine.Debug.Log("GayHelper:>>>>>>>>>>> This gay has no words to Say");
            return; 
        }

        int begin = 0;
        // The bounds passed to RandomTool.IntRange are the first and last indexes of the list.
        int end = currentList.Count - 1;

        this.tipLabel.text = currentList[RandomTool.IntRange(begin, end)];

        this.timerForSayDuration = 6f;
        // Removing before adding keeps a single subscription, so a Say during another Say only
        // restarts the six-second timer instead of running the countdown twice per frame.
        this.UpdateFunc -= this.RenewDurationTimer;
        this.UpdateFunc += this.RenewDurationTimer;
    }

    private void TryToSayActively() {
        if (this.IsSaying == false) {
            this.Say(WordsType.idle);
        }
    }

    public void PrepareToSayActively() {
        if (this.IsSaying == false) {
            // The delay is a whole number of seconds drawn by RandomTool.IntRange(5, 15).
            this.timerForTryToSayDelay = Convert.ToSingle(RandomTool.IntRange(5, 15));
            this.UpdateFunc += this.RenewDelayTimer;
        }
    }

    private void RenewDelayTimer() {
        if (this.timerForTryToSayDelay > 0f) {
            this.timerForTryToSayDelay -= RealTime.deltaTime;
        } else {
            // Says an idle line only if nothing was said in the meantime, then unsubscribes so
            // this countdown runs once.
            this.TryToSayActively();
            this.UpdateFunc -= this.RenewDelayTimer;
        }
    }

    private void RenewDurationTimer() {
        if (this.timerForSayDuration > 0f) {
            this.timerForSayDuration -= RealTime.deltaTime;
        } else {
            this.EndAnimation();
            this.UpdateFunc -= this.RenewDurationTimer;
        }
    }



    // new: animation of begin
    private void BeginAnimation() {
        for (int i = 0; i < this.tip.transform.childCount; ++i) {
            TweenAlpha.Begin(this.tip.transform.GetChild(i).gameObject, 0.2f, 1f);
        }
    }

    // new: animation of end
    private void EndAnimation() {
        TweenAlpha tweenAlpha = null;
        for (int i = 0; i < this.tip.transform.childCount; ++i) {
            tweenAlpha = TweenAlpha.Begin(this.tip.transform.GetChild(i).gameObject, 0.5f, 0f);
        }
        // Only the last child's tween gets the one-shot finish callback, which ends the saying
        // state and queues the next idle line.
        if (tweenAlpha != null) {
            EventDelegate.Add(tweenAlpha.onFinished, this.EndAnimationOnFinish, true);
        }
    }

    private void EndAnimationOnFinish() {
        this.IsSaying = false;
    }

    public void ButtonOnClick() {
        this.Say(WordsType.click);
    }



    // generate correct string for a certain gay

    // 初始化妹子们
    public void InitWords() {
        
        // init refresh words
        this.InitCommonWords(this.girlRefreshWords, "secret_shop_gay_reset_");

        // init buy words
        this.InitCommonWords(this.girlBuyWords, "secret_shop_gay_buy_");

        // init click words
        this.InitCommonWords(this.girlClickWords, "secret_shop_gay_click_");

        // init idle words
        this.InitCommonWords(this.girlIdleWords, "secret_shop_gay_idle_");
    }

    private void InitCommonWords(List<string> whichWords, string textKey) {
        int i = 1;
        
        // Reads the keys prefix1, prefix2 and so on, and stops at the first missing key or after
        // key 254.
        do {
            string text;
            string key = string.Format(textKey + "{0}", i);
            // check if exists
            if (LocalizationTool.HasKey(key) == true) {
                text = LocalizationTool.GetText(string.Format(textKey + "{0}", i));
                whichWords.Add(text);
            } else {
                break;
            }
            ++i;
        } while (i < 255);
    }
}

/*
 * Speech bubble that makes a robber say a random idle line from time to time. UpdateFunc is a
 * delegate chain that runs every frame; timers add themselves to it and remove themselves when
 * done. Setting IsSaying to false schedules a delay of 30 to 40 seconds, after which the delay
 * timer calls Say. Say fades the bubble in for 13 seconds, and when the closing fade finishes it
 * sets IsSaying back to false, which schedules the next line. KeepSilent pauses the delay
 * countdown and fades out any current line.
 */
using GOLib.Tool;
using System;
using System.Collections.Generic;
using UnityEngine;

public class RobberSpeakerItem : MonoBehaviour {

	public GameObject tip;
	public UILabel tipLabel;	
	private float timerForSayDuration = 0;	
	private bool isSaying = false;
	private float timerForTryToSayDelay = 0;
	private bool mKeepSilent;

	/// <summary>
	/// Starts as an empty action so that Update can call it without a null check.
	/// </summary>
	private System.Action UpdateFunc = () => {};

	private List<string> robberIdleWords= new List<string>();

	public bool IsSaying {
		get {
			return isSaying;
		}

		set {
			isSaying = value;
			if(!isSaying)
			{
				PrepareToSayActively(); 
			}
		}
	}

	// Use this for initialization
	void Start () {
		foreach(UIWidget widget in tip.transform.GetComponentsInChildren<UIWidget>())
		{
			// The bubble starts fully transparent until the first Say fades it in.
			widget.alpha = 0.0f;
		}

		InitWords();
	}
	
	void OnEnable()
	{
		tip.gameObject.SetActive(true);
	
		// Goes through the setter so that enabling starts the delay for the first line.
		IsSaying = false;
	}

	void OnDisable()
	{
		// Sets the field directly, so disabling does not schedule another line.
		isSaying = false;
		tip.gameObject.SetActive(false);
	}
	 
	// Update is called once per frame
	void Update () {	
		UpdateFunc();
	}


	public void KeepSilent(bool silent)
	{
		if(silent)
		{
			EndAnimation();
			mKeepSilent = true;
		}
		else
		{
			mKeepSilent = false;
		}
	}

	public void KeepSilentOnce()
	{
		EndAnimation();
	}

	public void Say()
	{
		IsSaying = true;
		
		BeginAnimation();
		
		var words = robberIdleWords;
		if(words == null)
		{
			Debug.Log("RobberSpeakerItem : This Robber Has No Words To Say");
			return;
		}
		
		int min = (int)(0);
		// The pick is made over indices 0 to Count - 1 through RandomTool.
		int max = (int)(words.Count - 1);
		
		tipLabel.text = words[RandomTool.IntRange(min,max)];
		
		timerForSayDuration = 13;
		
		UpdateFunc += RenewDurationTimer;
	}

	private void TryToSayActively()
	{
		if(!IsSaying)
		{
			Say();
		}
	}

	public void PrepareToSayActively()
	{
		if(!IsSaying)
		{
			timerForTryToSayDelay = Convert.ToSingle(RandomTool.IntRange(30,40));
			UpdateFunc += RenewDelayTimer;
		}
	}

	private void RenewDelayTimer()
	{
		// While silenced, the countdown is frozen rather than reset.
		if(!mKeepSilent)
		{
			if(timerForTryToSayDelay > 0)
			{
				timerForTryToSayDelay -= RealTime.deltaTime;
			}
			else
			{
				TryToSayActively();
				UpdateFunc -= RenewDelayTimer;
			}
		}
	}

	private void RenewDurationTimer()
	{
		
		if(timerForSayDuration > 0)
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
		for(int i=0;i<tip.transform.childCount;i++)
		{
			TweenAlpha.Begin (tip.transform.GetChild(i).gameObject,0.2f,1.0f);
		 
		}
	}

	void EndAnimation()
	{
		TweenAlpha rect=null;// do not use 'var'
		for(int i=0;i<tip.transform.childCount;i++)
		{
			rect= TweenAlpha.Begin (tip.transform.GetChild(i).gameObject,0.5f,0.0f);
		}
		// Only the last child's fade carries the finish callback; every child fades over the same
		// 0.5 seconds.
		if(rect!=null)
			{EventDelegate.Add(rect.onFinished,EndAnimationOnFinish,true);}	
	}

	void EndAnimationOnFinish()
	{
		IsSaying=false;
	}	

	public void InitWords()
	{
		InitCommonWords(robberIdleWords, "robber_idle_");
	}

	private void InitCommonWords(List<string> whichWords,string textKey)
	{
		int n = 1;
		string words;
		// Reads the keys prefix+1, prefix+2 and so on until a key is missing, taking at most 254
		// lines; each call appends to the list.
		do
		{
			string key = string.Format(textKey + "{0}",n);
			if(LocalizationTool.HasKey(key))
			{
				words = LocalizationTool.GetText(string.Format(textKey + "{0}",n));
				whichWords.Add(words);
			}
			else
			{
				break;
			}
			
			n ++;
		}while(n < 255);
	}	

}

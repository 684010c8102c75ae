/*
 * Drives a progress slider on an icon from any data object and a value function. StartSlider shows
 * the slider, plays the alpha tweens forward and hooks SliderUpdate into the per-frame delegate.
 * StopSlider unhooks it and plays the tweens in reverse. When the first tween finishes, the slider
 * is hidden, unless StartSlider ran again in the meantime.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>图标上的进度条, icon的tip</summary>
public class IconSliderItem : MonoBehaviour {
	
	/// <summary>单图标物体上的进度条(设置时,需要将进度条也移动到这里).</summary>
	public UISlider slider;
	
    /// <summary>tip切换时的动画集合.</summary>
    public List<TweenAlpha> TweenList = new List<TweenAlpha>();


    /// <summary>
    /// Starts as an empty delegate, so Update can always invoke it even before any slider starts.
    /// </summary>
    Action UpdateFunc = () => { };

    private object dataObject;//在Update中, 需要的设置进度的数据源.

    //委托,返回数据源对应的进度.
    private Func<object, float> getDataValue;

    void Start() {
		
	}
	
	//每帧中设置需要的进度.
	void Update() {
        UpdateFunc();
	}

    private bool isSliderShow;
    /// <summary>开始更新进度.</summary>
    /// <param name="dataObject">进度的数据集合,数据类型可以是: Player, FightGroup...."</param>
    /// <param name="getDataValue">对应的数据,返回float.</param>
    public void StartSlider(object dataObject, Func<object, float> getDataValue)
    {
        
        // Null data is ignored, and any slider already running keeps its old source.
        if (dataObject == null) { return; }
        this.dataObject = dataObject;
        this.getDataValue = getDataValue;
        slider.gameObject.SetActive(true);
        isSliderShow = true;

        for (int i = 0; i < TweenList.Count; i++) 
        {
            TweenList[i].PlayForward();
        }

        // Removing before adding keeps SliderUpdate from being subscribed twice when StartSlider
        // is called again.
        UpdateFunc -= SliderUpdate;
        UpdateFunc += SliderUpdate;
    }


    /// <summary>停止进度更新.</summary>
    public void StopSlider() {

        UpdateFunc -= SliderUpdate;
        for (int i = 0; i < TweenList.Count; i++) {
            TweenList[i].PlayReverse();
        }
        isSliderShow = false;

        if (TweenList.Count >= 1) {
            // The one-shot callback on the first tween hides the slider after the fade-out. The
            // isSliderShow check keeps a restarted slider visible.
            EventDelegate.Add(TweenList[0].onFinished, delegate()
            {
                if(isSliderShow) return;
                slider.gameObject.SetActive(false);
            }, true);
        }
    }
	
	void SliderUpdate(){
        // Maps the value range 0..1 onto 0.001..1: a value of 0 gives 0.001, and 0.5 gives 0.5005.
        slider.value = 0.001f + 0.999f * getDataValue(dataObject);
	}
}

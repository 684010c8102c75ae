/*
 * Drifts a lens flare without end: one tween moves the object to local (86, 609, 18) and back over
 * 58 seconds, another moves the anamorphic value of flare elements 5 and 6 to (0, 0.1, 0) and back
 * over 9 seconds. Disabling pauses both tweens and enabling resumes them.
 */
using UnityEngine;

using Holoville.HOTween;
using Holoville.HOTween.Plugins;
using Holoville.HOTween.Core;
using Holoville.HOTween.Core.Easing;

public class CityFlareMoveVFX : MonoBehaviour {

	public ProFlare flare;
	
	public Vector3 Position
	{
		get
		{
			return this.transform.localPosition;
		}
		set
		{
			this.transform.localPosition = value;
		}
	}
	
	public Vector3 FlareCastPosition
	{
		// Reads element 6 only, while the setter writes elements 5 and 6; the flare needs at least
		// seven elements.
		get
		{
			return flare.Elements[6].Anamorphic;
		}
		set
		{
			flare.Elements[6].Anamorphic = value;
			flare.Elements[5].Anamorphic = value;
		}
	}
	
	private Tweener mTweener1;
	private Tweener mTweener2;
	void Start()
	{
		TweenParms parm1 = new TweenParms();
		parm1.Prop("Position", new Vector3(86f, 609f, 18f))
			.Ease(EaseType.EaseInOutSine)
			.Loops(-1, LoopType.Yoyo);
		mTweener1 = HOTween.To(this, 58f, parm1);
		
		TweenParms parm2 = new TweenParms();
		parm2.Prop("FlareCastPosition", new Vector3(0f, 0.1f, 0f))
			.Ease(EaseType.EaseInOutSine)
			.Loops(-1, LoopType.Yoyo);
		mTweener2 = HOTween.To(this, 9f, parm2);
	}
	
	void OnDisable()
	{
		if(mTweener1 != null)
		{
			mTweener1.Pause();
		}
		
		if(mTweener2 != null)
		{
			mTweener2.Pause();
		}
	}
	
	void OnEnable()
	{
		if(mTweener1 != null)
		{
			mTweener1.Play();
		}
		
		if(mTweener2 != null)
		{
			mTweener2.Play();
		}
	}
}

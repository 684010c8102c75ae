/*
 * Moves one name-tagged figure along a bezier path and reports back when done. StartPlayerWalker
 * stores the member, picks a random path from the group, sets the draw depth and activates the
 * object. A coroutine then waits, parents the object to the path and starts a HOTween tween of
 * localPosition over the walk time. Each tween update fades the widgets in and out, flips the
 * figure when its horizontal direction reverses, and scales it by its height on the map. On
 * completion the object is deactivated and handed back to FamilyMapContent through UISystem. Init
 * runs lazily on the first start to cache the original widget alphas and depths.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using HoloBezierPath = Holoville.HOTween.Path.HOPath;
using Holoville.HOTween;
using Holoville.HOTween.Plugins;
using DataCenter;
using GOLib.Tool;

public class FamilyMapWalker : MonoBehaviour
{
	/// <summary>
	/// Each step of path depth raises every walker widget's depth by 5.
	/// </summary>
	private const int DepthFactor = 5;

	public UILabel playerNameLabel;

	public bool orientToPath;
	public bool autoFlip;
	/// <summary>
	/// WalkStart can shrink fadeInTime and fadeOutTime, and because the fields themselves are
	/// overwritten, the shrink carries over to later walks.
	/// </summary>
	public bool fadeInOut = true;
	public float fadeInTime = 1f;
	public float fadeOutTime = 1f;
	
	public Transform walkerRoot;

	protected Vector3 prePos;
	protected Vector3 prePosDiff;

	protected Vector3 initScale;

	private Tweener mTweener;
	private bool mShow;
	private bool mInited = false;
	/// <summary>
	/// Original alphas, so SetAlpha scales each widget relative to its designed alpha.
	/// </summary>
	private float[] mAlphaArray;
	private UIWidget[] mWidgetArray;
	/// <summary>
	/// Starts at 1 so the SetAlpha(0) call in Init actually applies.
	/// </summary>
	private float mLastAlpha = 1.0f;

	/// <summary>
	/// Original depths, so repeated SetWalkerDepth calls do not add up.
	/// </summary>
	private int[] mWalkerComponentDepthArray;
	private UIWidget[] mWalkerComponentWidgetArray;

	// member info
	private float mDelayTime = 0;
	private string mPlayerName = string.Empty;

	// current hopath info
	private HoloBezierPath mHoPath; // walk target path
	private float mWalkTime;  // walk time

	private List<FamilyMapPath> mCachedMapPathList;
	private FamilyMember mFamilyMember;

	/// <summary>
	/// Must run before SetWalkerDepth, which reads the cached depth arrays.
	/// </summary>
	private void Init()
	{
		initScale = walkerRoot.transform.localScale;

		mWidgetArray = GetComponentsInChildren<UIWidget>(true);
		if (mWidgetArray != null)
		{
			mAlphaArray = new float[mWidgetArray.Length];
			for (int i=0; i<mWidgetArray.Length; ++i)
			{
				mAlphaArray[i] = mWidgetArray[i].alpha;
			}
		}

		mWalkerComponentWidgetArray = walkerRoot.GetComponentsInChildren<UIWidget>(true);
		if (mWalkerComponentWidgetArray != null)
		{
			mWalkerComponentDepthArray = new int[mWalkerComponentWidgetArray.Length];
			for (int i=0; i<mWalkerComponentWidgetArray.Length; ++i)
			{
				mWalkerComponentDepthArray[i] = mWalkerComponentWidgetArray[i].depth;
			}
		}

		SetAlpha(0);
	}

	/// <summary>
	/// Mirrors the figure when the path starts by heading left; for example, a first point at x 200
	/// and a second at x 50 flips it.
	/// </summary>
	private void CheckFacing()
	{
		walkerRoot.transform.localScale = initScale;
		if (mHoPath != null && mHoPath.Points.Length > 1 && mHoPath.Points[0].x > mHoPath.Points[1].x)
		{
			walkerRoot.transform.localScale = new Vector3(-initScale.x, initScale.y, initScale.z);
		}
	}
	
	/// <summary>
	/// The tween pauses and resumes with the object's active state, and a completed tween is not
	/// replayed.
	/// </summary>
	private void OnEnable()
	{
		if (mTweener != null && !mTweener.isComplete)
		{
			mTweener.Play();
		}
	}
	
	private void OnDisable()
	{
		if (mTweener != null)
		{
			mTweener.Pause();
		}
	}

	/// <summary>
	/// If the path is null or walkTime is 0.1 or less, nothing is activated and no completion
	/// callback is raised for this assignment.
	/// </summary>
	public void StartPlayerWalker(List<FamilyMapPath> mapPathList, FamilyMember member, float delayTime = 0)
	{
		mCachedMapPathList = mapPathList;
		mFamilyMember = member;
		mPlayerName = member.name;

		mDelayTime = delayTime;

		FamilyMapPath path = mapPathList[RandomTool.IntRange(0, mapPathList.Count-1)];
		mHoPath = path.hoPath;
		mWalkTime = path.walkTime;

		if (!mInited)
		{
			Init();
			mInited = true;
		}

		SetWalkerDepth(path.depth);

		if (mHoPath != null && mWalkTime>0.1f)
		{
			gameObject.SetActive(true);
			StartWalk();
		}
	}

	private void SetWalkerDepth(int depth)
	{
		for (int i=0; i<mWalkerComponentWidgetArray.Length; ++i)
		{
			// For example, an original depth of 3 on a path of depth 2 gives 3 + 2 × 5 = 13.
			mWalkerComponentWidgetArray[i].depth = mWalkerComponentDepthArray[i] + depth * DepthFactor;
		}
	}

	public void StopPlayerWalker()
	{
		if (!mShow)
		{
			gameObject.SetActive(false);
		}
		else
		{
			mShow = false;
		}
	}

	public void SetAlpha(float alpha)
	{
		// Skipping an unchanged alpha avoids touching every widget on each tween update.
		if (alpha != mLastAlpha)
		{
			mLastAlpha = alpha;
			if (mWidgetArray != null)
			{
				for (int i=0; i<mWidgetArray.Length; ++i)
				{
					mWidgetArray[i].alpha = mAlphaArray[i] * mLastAlpha;
				}
			}
		}
	}

	private void StartWalk()
	{
		CheckFacing();

		prePos = transform.localPosition;
		prePosDiff = Vector3.zero;

		playerNameLabel.text = mPlayerName;

		WalkOnRoad();
	}

	private void WalkOnRoad()
	{
		CoroutineTool.DoCoroutine(WalkOnRoadDelay(), null);
	}

	/// <summary>
	/// A caller delay above 0.5 s is used as the wait (14.3 gives 14.3 s), and anything smaller is
	/// replaced by a random 0.5–2 s.
	/// </summary>
	private IEnumerator WalkOnRoadDelay()
	{
		float waitTime = RandomTool.Float(0.5f, 2f);
		if (mDelayTime > 0.5f)
		{
			waitTime = mDelayTime;
			mDelayTime = 0.1f;
		}
		yield return new WaitForSeconds(waitTime);

		// Parenting to the path puts the figure in the path's local space. WalkUpdate then adds
		// this parent's localPosition for the height-based scale.
		transform.parent = mHoPath.transform;
		transform.position = mHoPath.transform.position;

		PlugVector3Path path = mHoPath.MakeLocalAbsPlugVector3Path().Is2D(false);
		if (orientToPath) path = path.OrientToPath();
		
		// Kills any previous tween so only one drives the transform.
		if (mTweener != null) mTweener.Kill();
		mTweener = HOTween.To(transform, mWalkTime, new TweenParms()
		                      .Prop("localPosition", path, true)
		                      .Ease(EaseType.Linear)
		                      .OnStart(WalkStart)
		                      .OnUpdate(WalkUpdate)
		                      .OnComplete(WalkComplete));
	}

	protected virtual void WalkStart(TweenEvent data)
	{
		prePos = transform.localPosition;
		if (fadeInOut)
		{
			float duration = data.tween.duration;
			float totalFadeTime = fadeInTime + fadeOutTime;
			if (duration < totalFadeTime)
			{
				// The fades are shrunk in proportion to fit a short walk: with a duration of 1.5
				// and fades of 1 + 1, each becomes 0.75.
				fadeInTime = duration / totalFadeTime * fadeInTime;
				fadeOutTime = duration / totalFadeTime * fadeOutTime;
			}
		}
	}

	protected virtual void WalkUpdate(TweenEvent data)
	{
		Vector3 diff = transform.localPosition - prePos;
		if (autoFlip)
		{
			// Flips only when the x movement changes sign between updates; a zero step causes no
			// flip.
			bool flip = (diff.x * prePosDiff.x < 0);
			if (flip)
			{
				Vector3 scale = walkerRoot.transform.localScale;
				scale.x = -scale.x;
				walkerRoot.transform.localScale = scale;
			}
		}
		prePos = transform.localPosition;
		prePosDiff = diff;

		#region Fade In/Out effect
		if (fadeInOut)
		{
			float elapsed = data.tween.elapsed;
			float duration = data.tween.duration;
			if (elapsed < fadeInTime)
			{
				// With fadeInTime 1, elapsed 0.25 gives alpha 0.25. With duration 10 and
				// fadeOutTime 1, elapsed 9.5 gives 0.5.
				SetAlpha(Mathf.InverseLerp(0, fadeInTime, elapsed));
			}
			else if (elapsed > (duration-fadeOutTime))
			{
				SetAlpha(1-Mathf.InverseLerp((duration-fadeOutTime), duration, elapsed));
			}
			else
			{
				SetAlpha(1.0f);
			}
		}
		#endregion

		#region Perspective Projection Scale

		Transform mapContentTransform = transform.parent;

		// A combined height of -400 or lower gives full scale, 90 or higher gives 0.6, and -155
		// sits halfway at 0.8.
		Vector3 initLocalScale = ((1 - Mathf.InverseLerp(-400, 90, transform.localPosition.y + mapContentTransform.localPosition.y)) * 0.4f + 0.6f) * initScale;
		// The current mirror sign is kept so the height-based scale does not undo a flip.
		if (walkerRoot.localScale.x*initLocalScale.x > 0)
		{
			walkerRoot.localScale = initLocalScale;
		}
		else
		{
			initLocalScale.x = -initLocalScale.x;
			walkerRoot.localScale = initLocalScale;
		}

		#endregion
	}

	protected virtual void WalkComplete(TweenEvent data)
	{
		// The object is deactivated before reporting, because OnWalkerFinish may hand this same
		// walker a new member at once, and StartPlayerWalker activates it again.
		gameObject.SetActive(false);
		UISystem.Instance.familyUI.familyMapContent.OnWalkerFinish(this, mCachedMapPathList, mFamilyMember);
	}
}

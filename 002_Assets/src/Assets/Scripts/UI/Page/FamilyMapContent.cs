/*
 * Drives the family map. It keeps a pool of walker objects and a pool of path groups, and sends
 * the most recently logged-in family members walking across the map, at most one per walker. Init
 * must run first: it collects the walkers and path groups, builds the ruishou fade tweens and
 * subscribes to pet changes. RefreshPlayerMapWalker then assigns members. Each walker calls
 * OnWalkerFinish when its walk ends, which returns its walker and path to the pools and starts the
 * next waiting member. After enough finished walks, new walks stop, the ruishou animation plays
 * once the map is empty, and its fade-out restarts the walkers. An idle pet model is also shown
 * for the player's displayed family pet.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using DataCenter;
using GOLib.Tool;
using Holoville.HOTween;
using Holoville.HOTween.Path;
using HoloBezierPath = Holoville.HOTween.Path.HOPath;

public class FamilyMapContent : MonoBehaviour
{
	private List<FamilyMapWalker> mFamilyMapWalkerList = new List<FamilyMapWalker> ();
	/// <summary>
	/// Each entry is the group of paths under one child of pathContent, and a walker picks one path
	/// at random from its group.
	/// </summary>
	private List<List<FamilyMapPath>> mFamilyMapPathCollection = new List<List<FamilyMapPath>> ();

	/// <summary>
	/// Members picked at the last refresh, keyed by uid and capped at the number of walkers; only
	/// these are requeued when their walk ends.
	/// </summary>
	private Dictionary<int, FamilyMember> mNeedShowFamilyMemberDict = new Dictionary<int,FamilyMember> ();
	/// <summary>
	/// Members that currently hold a walker, keyed by uid.
	/// </summary>
	private Dictionary<int, FamilyMember> mShowingFamilyMemberDict = new Dictionary<int, FamilyMember> ();
	private Queue<FamilyMember> mWaiteddFamilyMemberQueue = new Queue<FamilyMember> ();

	/// <summary>
	/// The used dictionaries act as sets keyed by reference, and the unused queues are the free
	/// pools that walkers and path groups are taken from.
	/// </summary>
	private Dictionary<FamilyMapWalker, bool> mUsedFamilyMapWalkerDict = new Dictionary<FamilyMapWalker, bool> ();
	private Queue<FamilyMapWalker> mUnusedFamilyMapWalkerQueue = new Queue<FamilyMapWalker> ();
	private Dictionary<List<FamilyMapPath>, bool> mUsedFamilyMapPathDict = new Dictionary<List<FamilyMapPath>, bool> ();
	private Queue<List<FamilyMapPath>> mUnusedFamilyMapPathQueue = new Queue<List<FamilyMapPath>> ();

	public GameObject pathContent;
	public GameObject mapObjectContent;

	public GameObject ruishouObject;

	private Animator mRuishouAnimator;

	private TweenAlphaRespective mRuishouFadeInTween;
	private TweenAlphaRespective mRuishouFadeOutTween;

	/// <summary>
	/// Number of finished walks to count before the ruishou show is triggered.
	/// </summary>
	private int mNextTargetWalkerCount = 2;
	/// <summary>
	/// While true, OnWalkerFinish starts no new walkers. It is cleared when the ruishou fade-out
	/// ends.
	/// </summary>
	private bool mStartShowRuishou = false;
	private int mFinishWalkerCount = 0;
	
	public Transform idlePetRootTransform;
	private GameObject mIdlePetPrefab;

	public GameObject petHaloVFXObject;
	private FamilyPet mLastShowedPet;
	
	/// <summary>
	/// Idle pet objects created so far, one per pet id, reused on later updates.
	/// </summary>
	private Dictionary<int, GameObject> mPetIdToGameObjectDict = new Dictionary<int, GameObject>();

	public void Init()
	{
		// Inactive walkers are included, and each is hidden until it gets a member.
		FamilyMapWalker[] familyWalkerArray = mapObjectContent.GetComponentsInChildren<FamilyMapWalker>(true);
		if (familyWalkerArray != null)
		{
			mFamilyMapWalkerList.Clear();
			for (int i=0; i<familyWalkerArray.Length; ++i)
			{
				mFamilyMapWalkerList.Add(familyWalkerArray[i]);
				familyWalkerArray[i].gameObject.SetActive(false);
			}
		}

		mFamilyMapPathCollection.Clear();
		for (int i=0; i<pathContent.transform.childCount; ++i)
		{
			HoloBezierPath[] hoPathArray = pathContent.transform.GetChild(i).GetComponentsInChildren<HoloBezierPath>(true);
			if (hoPathArray != null)
			{
				List<FamilyMapPath> mapPathList = new List<FamilyMapPath>();
				for (int j=0; j<hoPathArray.Length; ++j)
				{
					FamilyMapPath path = new FamilyMapPath();
					path.hoPath = hoPathArray[j];
					PathInfo pathInfo = hoPathArray[j].GetComponent<PathInfo>();
					// Without a PathInfo the path keeps FamilyMapPath's default depth and walk
					// time, and a walker only walks when walkTime exceeds 0.1.
					if (pathInfo != null)
					{
						path.depth = pathInfo.walkerDepth;
						path.walkTime = pathInfo.walkTime;
					}
					mapPathList.Add(path);
				}
				mFamilyMapPathCollection.Add(mapPathList);
			}
		}
		mUsedFamilyMapPathDict.Clear();
		mUnusedFamilyMapPathQueue.Clear();

		mUsedFamilyMapWalkerDict.Clear();
		mUnusedFamilyMapWalkerQueue.Clear();
		// Every walker and every path group starts in the free pools.
		for (int i=0; i<mFamilyMapWalkerList.Count; ++i)
		{
			mUnusedFamilyMapWalkerQueue.Enqueue(mFamilyMapWalkerList[i]);
		}
		for (int i=0; i<mFamilyMapPathCollection.Count; ++i)
		{
			mUnusedFamilyMapPathQueue.Enqueue(mFamilyMapPathCollection[i]);
		}

		Animator[] ruishouArray = ruishouObject.GetComponentsInChildren<Animator>(true);
		if (ruishouArray != null && ruishouArray.Length>0)
		{
			mRuishouAnimator = ruishouArray[0];
			mRuishouAnimator.StopPlayback();
			mRuishouAnimator.gameObject.SetActive(false);

			// Both tweens are added to ruishouObject at run time, so a second Init would add
			// another pair and subscribe to the pet event again. The fade-out waits 16 s, fades
			// over 1 s, and then calls OnRuishouFadeOutFinish.
			mRuishouFadeOutTween = ruishouObject.AddComponent<TweenAlphaRespective>();
			mRuishouFadeOutTween.from = 1;
			mRuishouFadeOutTween.to = 0;
			mRuishouFadeOutTween.delay = 16f;
			mRuishouFadeOutTween.enabled = false;
			mRuishouFadeOutTween.ignoreTimeScale = false;
			mRuishouFadeOutTween.duration = 1;
			EventDelegate.Add(mRuishouFadeOutTween.onFinished, OnRuishouFadeOutFinish);

			mRuishouFadeInTween = ruishouObject.AddComponent<TweenAlphaRespective>();
			mRuishouFadeInTween.from = 0;
			mRuishouFadeInTween.to = 1;
			mRuishouFadeInTween.enabled = false;
			mRuishouFadeInTween.ignoreTimeScale = false;
			mRuishouFadeInTween.duration = 1;
		}

		// First threshold; later ones are rerolled in CheckIfPlayRuishouAnimation.
		mNextTargetWalkerCount = RandomTool.IntRange(7, 16);
		
		Player.Instance.Event_PetIdShowedChanged += UpdateIdlePet;
	}

	void OnEnable()
	{
		UpdateIdlePet();
	}

	/// <summary>
	/// Ends the ruishou show and refills the walkers from the current member list.
	/// </summary>
	void OnRuishouFadeOutFinish()
	{
		mStartShowRuishou = false;
		mRuishouAnimator.gameObject.SetActive(false);
		RefreshPlayerMapWalker();
	}

	[ContextMenu("Play Rui Shou Animation")]
	void PlayRuiShouAnimation()
	{
		if (mRuishouAnimator != null)
		{
			mRuishouAnimator.gameObject.SetActive(true);
			mRuishouAnimator.Play("walk");
			
			// Both tweens are reset so each play fades in over the first second and fades out over
			// one second after the 16 s delay.
			mRuishouFadeOutTween.ResetToBeginning();
			mRuishouFadeOutTween.PlayForward();

			mRuishouFadeInTween.ResetToBeginning();
			mRuishouFadeInTween.PlayForward();
		}
	}

	public void RefreshPlayerMapWalker()
	{
		Family family = Player.Family;
		if (family == null)
		{
			return;
		}

		// Sorting a copy leaves the family's own member list in its order.
		List<FamilyMember> memberList = new List<FamilyMember>(family.MemberList);

		memberList.Sort(SortFamilyMemberByLoginTimeDesc);

		mNeedShowFamilyMemberDict.Clear();
		mWaiteddFamilyMemberQueue.Clear();
		// Takes the most recent logins up to the walker count. For example, with 12 members and 8
		// walkers the top 8 are kept, and those of them already walking are not queued again. A
		// member dropped from this set still finishes its current walk but is not requeued.
		for (int i=0; i<memberList.Count; ++i)
		{
			if (i >= mFamilyMapWalkerList.Count)
			{
				break;
			}

			mNeedShowFamilyMemberDict.Add(memberList[i].uid, memberList[i]);
			if (!mShowingFamilyMemberDict.ContainsKey(memberList[i].uid))
			{
				mWaiteddFamilyMemberQueue.Enqueue(memberList[i]);
			}
		}

		int count = 0;
		while (mWaiteddFamilyMemberQueue.Count > 0 && mUnusedFamilyMapPathQueue.Count>0 && mUnusedFamilyMapWalkerQueue.Count>0)
		{
			FamilyMember member = mWaiteddFamilyMemberQueue.Dequeue();
			
			if (mShowingFamilyMemberDict.ContainsKey(member.uid))
			{
				continue;
			}
			
			FamilyMapWalker walker = mUnusedFamilyMapWalkerQueue.Dequeue();
			List<FamilyMapPath> pathList = mUnusedFamilyMapPathQueue.Dequeue();

			// Start delays are staggered by 11 s per member: the first starts after 1–7 s, the
			// second after 12–18 s, and so on.
			walker.StartPlayerWalker(pathList, member, (float)count * 11f + RandomTool.Float(1f,7f));
			// The ContainsKey checks keep Add from throwing on a key that is already present.
			if (!mUsedFamilyMapWalkerDict.ContainsKey(walker))
			{
				mUsedFamilyMapWalkerDict.Add(walker, true);
			}

			if (!mUsedFamilyMapPathDict.ContainsKey(pathList))
			{
				mUsedFamilyMapPathDict.Add(pathList, true);
			}

			++count;
			mShowingFamilyMemberDict.Add(member.uid, member);
		}
	}

	/// <summary>
	/// Called by a walker when its walk completes. The walker and path group are returned before
	/// any are taken again, so both pools hold at least one entry when the next waiting member is
	/// started.
	/// </summary>
	public void OnWalkerFinish(FamilyMapWalker walker, List<FamilyMapPath> pathList, FamilyMember member)
	{
		mShowingFamilyMemberDict.Remove(member.uid);
		if (mNeedShowFamilyMemberDict.ContainsKey(member.uid))
		{
			mWaiteddFamilyMemberQueue.Enqueue(member);
		}
		mUnusedFamilyMapPathQueue.Enqueue(pathList);
		mUnusedFamilyMapWalkerQueue.Enqueue(walker);
		mUsedFamilyMapPathDict.Remove(pathList);
		mUsedFamilyMapWalkerDict.Remove(walker);

		// start new walker
		if (mWaiteddFamilyMemberQueue.Count > 0 && mStartShowRuishou == false)
		{
			FamilyMember member1 = mWaiteddFamilyMemberQueue.Dequeue();
			
			// A member already walking is dropped from the queue, and no walker starts on this
			// call.
			if (!mShowingFamilyMemberDict.ContainsKey(member1.uid))
			{
				List<FamilyMapPath> pathList1 = mUnusedFamilyMapPathQueue.Dequeue();
				FamilyMapWalker walker1 = mUnusedFamilyMapWalkerQueue.Dequeue();

				walker1.StartPlayerWalker(pathList1, member1, RandomTool.Float(3f,20f));
				mShowingFamilyMemberDict.Add(member1.uid, member1);
				if (!mUsedFamilyMapWalkerDict.ContainsKey(walker1))
				{
					mUsedFamilyMapWalkerDict.Add(walker1, true);
				}

				if (!mUsedFamilyMapPathDict.ContainsKey(pathList1))
				{
					mUsedFamilyMapPathDict.Add(pathList1, true);
				}
			}
		}

		// Once the show is pending and the last walker has finished, ruishou plays. Its fade-out
		// end later calls RefreshPlayerMapWalker.
		if (mUsedFamilyMapWalkerDict.Count == 0 && mStartShowRuishou == true)
		{
			PlayRuiShouAnimation();
		}

		CheckIfPlayRuishouAnimation();
	}

	/// <summary>
	/// Counts each finished walk. The flag is set on the first finish past the target (target 10
	/// sets it on the 11th) and takes effect on later OnWalkerFinish calls. The new target adds the
	/// selected member count: 8 members and a roll of 10 gives 18.
	/// </summary>
	void CheckIfPlayRuishouAnimation()
	{
		++mFinishWalkerCount;
		if (mNextTargetWalkerCount < mFinishWalkerCount)
		{
			mStartShowRuishou = true;
			mFinishWalkerCount = 0;
			mNextTargetWalkerCount = RandomTool.IntRange(7, 16) + mNeedShowFamilyMemberDict.Count;
		}
	}

	private void RequestIdleMapPath(out int index, out FamilyMapPath mapPath)
	{
		index = -1;
		mapPath = null;
	}

	/// <summary>
	/// Orders by lastLoginTime descending, so newer logins come first; equal times compare as 0.
	/// </summary>
	private int SortFamilyMemberByLoginTimeDesc(FamilyMember m1, FamilyMember m2)
	{
		if (m1.lastLoginTime > m2.lastLoginTime)
		{
			return -1;
		}
		else if (m1.lastLoginTime < m2.lastLoginTime)
		{
			return 1;
		}

		return 0;
	}

	/// <summary>
	/// Hides the pet root, then shows it only when the displayed pet id is set, the player is in a
	/// family, and that family's PetDict holds the pet. The halo event handlers are moved from the
	/// previous pet to the current one, all cached pet objects are hidden, and the current pet's
	/// object is shown only if its level reaches the halo unlock level.
	/// </summary>
	private void UpdateIdlePet()
	{
		idlePetRootTransform.parent.gameObject.SetActive(false);
		if (Player.PetIdShowed != 0 && Player.FamilyId != 0 && Player.Family != null && Player.Family.PetDict.ContainsKey(Player.PetIdShowed))
		{
			if (mLastShowedPet != null)
			{
				mLastShowedPet.Event_PetHaloExpChanged -= UpdatePetHaloVFX;
				mLastShowedPet.Event_PetHaloTimeChanged -= UpdatePetHaloVFX;
			}

			mLastShowedPet = Player.Family.PetDict[Player.PetIdShowed];

			if (mLastShowedPet != null)
			{
				mLastShowedPet.Event_PetHaloExpChanged += UpdatePetHaloVFX;
				mLastShowedPet.Event_PetHaloTimeChanged += UpdatePetHaloVFX;
			}
			
			foreach(var pair in mPetIdToGameObjectDict)
			{
				pair.Value.SetActive(false);
			}
			
			if (Player.Family.PetDict[Player.PetIdShowed].Level >= Constant.FAMILY_PET_UNLOCK_HALO_LEVEL)
			{
				GameObject idlePetObject = null;
				if (mPetIdToGameObjectDict.ContainsKey(mLastShowedPet.PetId))
				{
					idlePetObject = mPetIdToGameObjectDict[mLastShowedPet.PetId];
				}
				else
				{
					// Every pet id uses this same prefab. It is loaded only when an id has no
					// cached object yet, and the new object is turned 180° about Y.
					mIdlePetPrefab = Resources.Load("sanguojiayuan/Animation/Ruishou/ruishou") as GameObject;
					idlePetObject = NGUITools.AddChild(idlePetRootTransform.gameObject, mIdlePetPrefab);

					mPetIdToGameObjectDict.Add(mLastShowedPet.PetId, idlePetObject);
					idlePetObject.transform.localPosition = Vector3.zero;
					idlePetObject.transform.localEulerAngles = new Vector3(0f, 180f, 0f);
				}
				
				idlePetObject.SetActive(true);
				idlePetRootTransform.parent.gameObject.SetActive(true);

				// The halo is set after the root is active, and it is refreshed again whenever the
				// pet's halo experience or halo time changes.
				UpdatePetHaloVFX();

				Animator idlePetAnimator = idlePetObject.GetComponentInChildren<Animator>();
				if (idlePetAnimator != null)
				{
					idlePetAnimator.Play("idle");
				}
			}
		}
	}

	private void UpdatePetHaloVFX()
	{
		petHaloVFXObject.SetActive(false);
		if (mLastShowedPet != null && mLastShowedPet.HaloActive)
		{
			petHaloVFXObject.SetActive(true);
		}
	}
}

/*
 * One-shot particle effect. Awake turns off playOnAwake and looping for this system and its
 * children; Init, run by Play if needed, adds a render-queue helper tied to the quick building
 * grid's panel and hides the object. Play shows and starts the particles and hooks CheckState into
 * Update, which stops, unhooks and hides the effect once no particle is alive.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class BuildingLevelUpVFX : MonoBehaviour 
{
	ParticleSystem mParticlSystem;
	NGUISetRenderQueue mRenderQueueControl;
	
	/// <summary>
	/// Update calls whatever this delegate holds; it starts as a no-op so Update does nothing until
	/// Play adds CheckState.
	/// </summary>
	Action UpdateFunc = () => { return; };

	void Start () 
	{
	
	}

	void Awake()
	{		
		mParticlSystem = gameObject.GetComponent<ParticleSystem>();
		
		if(mParticlSystem != null)
		{
			mParticlSystem.playOnAwake = false;
			mParticlSystem.loop = false;
			
			List<ParticleSystem> mChildrenList = new List<ParticleSystem>(
				mParticlSystem.GetComponentsInChildren<ParticleSystem>());
			
			for(int i = 0; i < mChildrenList.Count; i ++)
			{
				mChildrenList[i].playOnAwake = false;
				mChildrenList[i].loop = false;
			}
		}
	}

	void Update() 
	{
		UpdateFunc();
	}
	

	public void Init()
	{		
		mRenderQueueControl = gameObject.GetComponent<NGUISetRenderQueue>();
		
		if(mRenderQueueControl == null)
		{
			mRenderQueueControl = gameObject.AddComponent<NGUISetRenderQueue>();
		}
		
		mRenderQueueControl.Type = NGUISetRenderQueue.TypeEnum.AutoSet;
		mRenderQueueControl.IncludeChildren = true;
		
		UIPanel mPanel = UISystem.Instance.buildingUI.quickBuildingGrid.GetComponentInParent<UIPanel>();
		
		if(mPanel != null)
		{	
			SetRenderQueueWithPanel(mPanel);
		}
		
		gameObject.SetActive(false);
	}
	
	public void SetRenderQueueWithPanel(UIPanel whichPanel, bool isAbove = true, int offset = 1)
	{
		mRenderQueueControl.RelativePanel = whichPanel;
		
		// isAbove true selects DirectionEnum.Down and false selects Up, then the queue is
		// recalculated with the offset.
		mRenderQueueControl.Direction = isAbove ? NGUISetRenderQueue.DirectionEnum.Down
			: NGUISetRenderQueue.DirectionEnum.Up;
		
		mRenderQueueControl.Offset = offset;
		
		mRenderQueueControl.RefreshRenderQueue();
	}

	// 调用此函数，播放特效。
	public void Play()
	{
		if(mParticlSystem == null || mRenderQueueControl == null)	// 还没初始化！
		{
			// 请求初始化。
			Init();
		}
	
		gameObject.SetActive(true);
		mParticlSystem.Play();
		
		UpdateFunc += CheckState;
	}

	private void CheckState()
	{
		if(!mParticlSystem.IsAlive(true))
		{
			CloseParticleSystem();
		}
	}

	private void CloseParticleSystem()
	{
		mParticlSystem.Stop();
		
		UpdateFunc -= CheckState;
		
		gameObject.SetActive(false);
	}
}

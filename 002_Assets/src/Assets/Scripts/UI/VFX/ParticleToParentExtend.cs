/*
 * Keeps a particle effect tied to a parent transform while the effect lives under the particle
 * manager, and clips its renderers to the parent's NGUI soft-clip panel. Init finds the parent,
 * falling back to the transform's parent, and the panel above it. Unless mOnlyClip is set, it also
 * binds to the parent's ParticleActiveListener, so the effect follows the parent's active state
 * and is destroyed with it, and then moves itself under ParticleSimpleManager. Init runs from
 * Start and again on the first Update after enabling or after ParentTransform is assigned. Each
 * LateUpdate pushes the parent's position as _Offset and the panel corners as clip bounds into the
 * materials.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ParticleToParentExtend : MonoBehaviour
{
	[SerializeField]
	private Transform mParentTransform;
	
	/// <summary>
	/// Setting a new parent only flags a refresh; the rebinding happens in the next Update.
	/// </summary>
	public Transform ParentTransform
	{
		get{ return mParentTransform; }
		set
		{
			mParentTransform = value;
			mNeedRefresh = true;
		}
	}
	
	/// <summary>
	/// Chooses per-renderer material instances when true and the shared material when false; with
	/// the shared material, every object using it receives the same clip values.
	/// </summary>
	[SerializeField]
	private bool mForceMaterial = true;
	
	/// <summary>
	/// When true, only clip bounds are written: no listener, no reparenting and no _Offset.
	/// </summary>
	[SerializeField]
	private bool mOnlyClip = false;
	
	private Renderer[] mRenders;
	private ParticleActiveListener mListener;
	private UIPanel mPanel;
	private bool mNeedRefresh = false;
	private List<Material> mMaterialList = new List<Material>();
	private List<NGUISetRenderQueue>  mSetRenderQueueList = new List<NGUISetRenderQueue>();
	
	// Use this for initialization
	void Start()
	{
		Init();
	}
	
	void OnEnable()
	{
		mNeedRefresh = true;
	}
	
	// Update is called once per frame
	void Update()
	{
		if(mNeedRefresh)
		{
			Init();
			mNeedRefresh = false;
		}
	}
	
	void LateUpdate()
	{
		// The offset stays zero, so the bounds are the panel's world corners unchanged.
		Vector3 offset = Vector3.zero;
		
		if(mOnlyClip)
		{
			if(mRenders == null)
			{
				Debug.LogWarning(">>>>>>>> ", gameObject);
				return ;
			}
			
			for(int i = 0; i < mRenders.Length; i++)
			{
				// Bounds are written only when a panel was found and it uses soft clipping.
				if(mPanel != null && mPanel.clipping == UIDrawCall.Clipping.SoftClip)
				{
					if(mForceMaterial)
					{
						mRenders[i].material.SetFloat("_ClipMinX", mPanel.worldCorners[0].x - offset.x);		// left	           
						mRenders[i].material.SetFloat("_ClipMaxX", mPanel.worldCorners[2].x - offset.x);		// right					
						mRenders[i].material.SetFloat("_ClipMinY", mPanel.worldCorners[0].y - offset.y);		// bottom			
						mRenders[i].material.SetFloat("_ClipMaxY", mPanel.worldCorners[2].y - offset.y);		// top
					}
					else
					{
						mRenders[i].sharedMaterial.SetFloat("_ClipMinX", mPanel.worldCorners[0].x - offset.x);		// left	           
						mRenders[i].sharedMaterial.SetFloat("_ClipMaxX", mPanel.worldCorners[2].x - offset.x);		// right					
						mRenders[i].sharedMaterial.SetFloat("_ClipMinY", mPanel.worldCorners[0].y - offset.y);		// bottom			
						mRenders[i].sharedMaterial.SetFloat("_ClipMaxY", mPanel.worldCorners[2].y - offset.y);		// top
					}
				}
			}
		}
		else
		{
			for(int i = 0; mRenders != null && i < mRenders.Length; i++)
			{
				// _Offset always goes to the per-renderer material instance, whatever
				// mForceMaterial says.
				mRenders[i].material.SetVector("_Offset", mParentTransform.position);
				
				if(mPanel != null && mPanel.clipping == UIDrawCall.Clipping.SoftClip)
				{
					if(mForceMaterial)
					{
						mRenders[i].material.SetFloat("_ClipMinX", mPanel.worldCorners[0].x - offset.x);		// left	           
						mRenders[i].material.SetFloat("_ClipMaxX", mPanel.worldCorners[2].x - offset.x);		// right					
						mRenders[i].material.SetFloat("_ClipMinY", mPanel.worldCorners[0].y - offset.y);		// bottom			
						mRenders[i].material.SetFloat("_ClipMaxY", mPanel.worldCorners[2].y - offset.y);		// top
					}
					else
					{
						mRenders[i].sharedMaterial.SetFloat("_ClipMinX", mPanel.worldCorners[0].x - offset.x);		// left	           
						mRenders[i].sharedMaterial.SetFloat("_ClipMaxX", mPanel.worldCorners[2].x - offset.x);		// right					
						mRenders[i].sharedMaterial.SetFloat("_ClipMinY", mPanel.worldCorners[0].y - offset.y);		// bottom			
						mRenders[i].sharedMaterial.SetFloat("_ClipMaxY", mPanel.worldCorners[2].y - offset.y);		// top	
					}
				}
			}
		}
	}
	
	
	
	private void Init()
	{
		if(CheckParentTransform() == false)
		{
			return ;
		}
		
		// If the parent itself carries an enabled ParticleToParentExtend, this Init stops here and
		// the parent's component is left to do the work.
		ParticleToParentExtend ptp = mParentTransform.GetComponent<ParticleToParentExtend>();
		if(ptp!=null && ptp.enabled)
		{
			return ;
		}
		
		mPanel = mParentTransform.GetComponentInParent<UIPanel>();
		
		if(!mOnlyClip )
		{
			#region Particle Listener
			
			// Handlers on a previous listener are removed first, so a repeated Init does not
			// subscribe twice.
			if(mListener != null)
			{
				mListener.Event_ActiveState_Changed -= OnParentEnableStateChanged;
				mListener.Event_Destroyed -= OnParentDestroyed;
			}
		
			mListener = mParentTransform.GetComponent<ParticleActiveListener>();
			if(mListener == null)
			{
				mListener = mParentTransform.gameObject.AddComponent<ParticleActiveListener>();
			}
			mListener.Event_ActiveState_Changed += OnParentEnableStateChanged;
			mListener.Event_Destroyed += OnParentDestroyed;
			
			// Copies the parent's active state before reparenting, since under the manager this
			// object no longer inherits the parent's activity.
			gameObject.SetActive(mParentTransform.gameObject.activeInHierarchy);
			ParticleSimpleManager.MoveObjectToMe(transform);
			
			#endregion
		}
		
		#region Set Render Queue
		
		// Child NGUISetRenderQueue components are pointed at the same panel and told to use the
		// shared material exactly when instances are not forced.
		mSetRenderQueueList.Clear();
		mSetRenderQueueList.AddRange(GetComponentsInChildren<NGUISetRenderQueue>());
		
		for(int i = 0; i < mSetRenderQueueList.Count; i++)
		{
			mSetRenderQueueList[i].RelativePanel = mPanel;
			mSetRenderQueueList[i].UsedSharedMaterial = !mForceMaterial;
		}
		
		mRenders = GetComponentsInChildren<Renderer>();
		if(mRenders == null)
		{
			Debug.LogWarning(">>>>>>>> ", gameObject);
		}
		
		// Reading Renderer.materials creates per-renderer instances; they are kept in
		// mMaterialList so OnParentDestroyed can free them.
		if(mForceMaterial)
		{
			mMaterialList.Clear();
			for(int i = 0; i < mRenders.Length; i++)
			{
				mMaterialList.AddRange(mRenders[i].materials);
			}
		}
		
		#endregion
	}
	
	private bool CheckParentTransform()
	{
		if(mParentTransform == null)
		{
			mParentTransform = transform.parent;
		}
		
		if(mParentTransform == null)
		{
			return false;
		}
		
		return true;
	}
	
	private void OnParentEnableStateChanged(bool flag)
	{
		gameObject.SetActive(flag);
	}
	
	/// <summary>
	/// Leaves the manager's list, destroys this object, then frees the material instances it
	/// created.
	/// </summary>
	private void OnParentDestroyed()
	{
		ParticleSimpleManager.RemoveObjectFromList(transform);
		
		Destroy(gameObject);
		
		if(mForceMaterial)
		{
			for(int i = 0; i < mMaterialList.Count; i++)
			{
				if(mMaterialList[i] != null)
				{
					DestroyImmediate(mMaterialList[i]);
				}
			}
			mMaterialList.Clear();
		}
	}
	
	private void CheckShader()
	{
		if(mForceMaterial)
		{
			for(int i = 0; i < mRenders.Length; i++)
			{
				if(!mRenders[i].material.shader.name.Contains("_Ex") )
				{
					Debug.LogWarning("ParticleToParentEx.CheckShader : Only shader's name ending with '_Ex' can be used correctly");
				}
			}
		}
		else
		{
			for(int i = 0; i < mRenders.Length; i++)
			{
				if(!mRenders[i].sharedMaterial.shader.name.Contains("_Ex") )
				{
					Debug.LogWarning("ParticleToParentEx.CheckShader : Only shader's name ending with '_Ex' can be used correctly");
				}
			}
		}
	}
	
	/// <summary>
	/// Detaches from the listener so it no longer calls into a destroyed component.
	/// </summary>
	void OnDestroy()
	{
		if(mListener != null)
		{
			mListener.Event_ActiveState_Changed -= OnParentEnableStateChanged;
			mListener.Event_Destroyed -= OnParentDestroyed;
		}
	}
}

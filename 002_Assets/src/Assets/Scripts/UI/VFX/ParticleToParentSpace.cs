/*
 * Moves a particle system's live particles along with a parent transform and hides the particles
 * that fall outside a soft-clipping NGUI panel. Start picks the parent, defaulting to
 * transform.parent, allocates a buffer sized to maxParticles and reads the clip bounds. Each
 * LateUpdate adds the parent's movement since the last frame to every particle, makes
 * out-of-bounds particles fully transparent and writes them back. With enableOptimize on, Update
 * stops the system when its screen position is beyond the content margin and plays it again when
 * it returns.
 */
using UnityEngine;
using System;

public class ParticleToParentSpace : MonoBehaviour
{
	public bool enableConvert = true;
	public bool enableClipToParentPanel = true;
	public bool enableOptimize = false;
	
	/// <summary>
	/// Margin example: with a 1000-pixel-wide screen and a 1000 content margin, x from -1000 to
	/// 2000 counts as near enough to play; Start replaces the screen size with the real one.
	/// </summary>
	private int screenWidth = 1000;
	private int screenHeight = 1000;
	private int contentWidth = 1000;
	private int contentHeight = 1000;

	
	#region Variable
	
	[SerializeField]
	private Transform mParentTransform;
	
	public Transform ParentTransform
	{
		get{ return mParentTransform; }
		set{ mParentTransform = value; }		
	}
	
	
	private ParticleSystem mParticleSystem;
	
	
	Vector3 lastWorldPosition;
	Vector3 deltaWorldPosition;
	
	ParticleSystem.Particle[] mParticleArray;
	
	
	// clip
	UIPanel mPanel;
	float clipX1;
	float clipX2;
	float clipY1;
	float clipY2;
	
	bool isNeedToClip;
	#endregion
	
	// Use this for initialization
	void Start()
	{
		if(mParentTransform == null)
		{
			mParentTransform = transform.parent;
		}
		
		mParticleSystem = particleSystem;

		if(mParticleSystem == null)
		{
			Debug.LogError("ParticleToParentSpace : cannot find ParticleSystem");
		}
		
		isNeedToClip = false;
		
		lastWorldPosition = mParentTransform.position;
		
		mParticleArray = new ParticleSystem.Particle[mParticleSystem.maxParticles];

		
		
		RefreshParentPanel();
		
		screenWidth = Screen.width;
		screenHeight = Screen.height;
	}
	
	/// <summary>
	/// Clip bounds are cached at the time of this call, not read each frame.
	/// </summary>
	public void RefreshParentPanel()
	{
		mPanel = GetComponentInParent<UIPanel>();
		if(mPanel != null && mPanel.clipping == UIDrawCall.Clipping.SoftClip)
		{
			clipX1 = mPanel.worldCorners[0].x;		// left	           
			clipX2 = mPanel.worldCorners[2].x;		// right					
			clipY1 = mPanel.worldCorners[0].y;		// bottom			
			clipY2 = mPanel.worldCorners[2].y;		// top
			
			
			isNeedToClip = true && enableClipToParentPanel;
		}
	}
	
	// Update is called once per frame
	void Update()
	{
		if(enableOptimize)
		{			
			Vector3 v = Camera.main.WorldToScreenPoint(transform.position);
		
			if(Convert.ToInt32(v.x) < -contentWidth || 
				Convert.ToInt32(v.x) > screenWidth + contentWidth ||
					Convert.ToInt32(v.y) < -contentHeight ||
						Convert.ToInt32(v.y) > screenHeight + contentHeight)
			{
				if(mParticleSystem.isPlaying)
				{
					mParticleSystem.Stop();
				}
			}
			else
			{
				if(!mParticleSystem.isPlaying)
				{
					mParticleSystem.Play();
				}
			}
			
		}
			
		
	}
	
	
	void LateUpdate()
	{		
		// If the parent moved from (0,0,0) to (2,0,0) since the last frame, every particle is
		// shifted 2 along x.
		deltaWorldPosition = mParentTransform.position - lastWorldPosition;
		lastWorldPosition = mParentTransform.position;
		
		int num = 0;
		num = mParticleSystem.GetParticles(mParticleArray);
		
		for(int i = 0; i < num; i++)
		{
			if(enableConvert)
			{
				mParticleArray[i].position += deltaWorldPosition;	
			}
			
			
			if(isNeedToClip)
			{
				
				Vector3 p = mParticleArray[i].position;
			
				// In local simulation space, particle positions are local, so they are converted
				// to world space before being compared with the panel's world corners.
				if(mParticleSystem.simulationSpace == ParticleSystemSimulationSpace.Local)
				{	
					p = transform.TransformPoint(mParticleArray[i].position);
				}
				
				if(  p.x < clipX1 || 
					  p.x > clipX2 ||
						p.y < clipY1 ||
							p.y > clipY2)
				{	
					// Clipped particles keep simulating but are drawn fully transparent.
					mParticleArray[i].color = new Color(0.0f, 0.0f, 0.0f, 0.0f);
				}
				
			}
		}
	
		// Only the first num entries of the buffer are written back.
		mParticleSystem.SetParticles(mParticleArray, num);
	}
}

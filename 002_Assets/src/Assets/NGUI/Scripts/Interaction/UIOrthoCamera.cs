using UnityEngine;

/// <summary>
/// Attaching this script to your UI camera will make it orthographic with its size set in a way that 1 unit = 1 pixel.
/// The script also assumes that the camera is at the center of its viewport, which is usually the case.
/// </summary>

[RequireComponent(typeof(Camera))]
[AddComponentMenu("NGUI/UI/Orthographic Camera")]
[ExecuteInEditMode]
public class UIOrthoCamera : MonoBehaviour
{
	Camera mCam;
	Transform mTrans;

	void Start ()
	{
		mCam = GetComponent<Camera>();
		mTrans = transform;
		mCam.orthographic = true;
	}
	
	void Update ()
	{
		// Fix the size so that one unit in world space equals one pixel in screen coordinates.
		// Ortho size is actually half the height, so this makes sense.
		float y0 = mCam.rect.yMin * Screen.height;
		float y1 = mCam.rect.yMax * Screen.height;
		
		// For example, a full-screen rect on a 1080-pixel-high screen at scale 1 gives 540.
		float scale = (y1 - y0) * 0.5f * mTrans.lossyScale.y;
		// Assigns only on change, so the camera is not touched every frame.
		if (!Mathf.Approximately(mCam.orthographicSize, scale))
			mCam.orthographicSize = scale;
	}
}

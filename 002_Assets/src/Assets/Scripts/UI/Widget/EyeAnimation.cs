using UnityEngine;

/// <summary>
/// The sprite is the closed-eye overlay. Alpha 1 means the eyes are shut.
/// </summary>
public class EyeAnimation : MonoBehaviour {
	/// <summary>
	/// 睁眼闭眼动画的引用
	/// </summary>
	public UISprite eyeSprite;
	float timer =0;
	/// <summary>
	/// 睁眼闭眼动画闭眼的时间
	/// </summary>
	public float closeTime = 0.15f;
	/// <summary>
	/// 初次动画的时间
	/// </summary>
	public float firstEyeAnimationTime =2f;
	/// <summary>
	/// 间隔多久后动画的最小值
	/// </summary>
	public int nextMinAnimationTime = 2;
	/// <summary>
	/// 间隔多久后动画的最大值
	/// </summary>
	public int nextMaxAnimationTime = 6;
	float nextAnimationTime;
	bool isClosed = false;
	bool isFirstClose = true;
	// Use this for initialization
	void Start () {
		nextAnimationTime = firstEyeAnimationTime;
		eyeSprite.alpha = 0;
	}
	
	// Update is called once per frame
	void Update () {
		// RealTime is used so blinking continues while timeScale is zero.
		timer += RealTime.deltaTime;
		if(timer> nextAnimationTime)
		{
			if(isClosed)
			{
				// Integer Random.Range excludes the maximum, so the defaults give gaps of 2 to 5
				// whole seconds.
				nextAnimationTime = System.Convert.ToSingle(Random.Range(nextMinAnimationTime,nextMaxAnimationTime));
				isClosed = false;
				eyeSprite.alpha = 0;
			}
			else
			{
				if(isFirstClose)
				{
					// The first blink is held twice as long, which is 0.3 s with the default
					// closeTime.
					nextAnimationTime = closeTime *2;
				}
				else
				{
					nextAnimationTime = closeTime;
				}
				isFirstClose = false;
				isClosed = true;
				eyeSprite.alpha = 1;
			}
			timer = 0;
		}
	}
}

/*
 * Floating popup that shows a resource's icon, name and signed change. It plays a pop-in, drifts
 * up while fading out, and then deactivates itself. Each enable restarts the sequence from the
 * local origin.
 */
using UnityEngine;

public class ResourceChangeItem : MonoBehaviour {
	public UISprite resourceSprite;
	public UILabel changeNumberLabel;
	public UILabel nameLabel;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	void OnEnable()
	{
		// Resets to the origin so that a reused popup starts from the same spot each time.
		transform.localPosition = Vector3.zero;
		// animation
		var alphaAniShow = TweenScale.Begin (gameObject, 0.5f, Vector3.one);
		alphaAniShow.from = Vector3.one *2;
		alphaAniShow.method =UITweener.Method.EaseOutBack; 
		// animation 1
		var rect = TweenAlphaAddon.Begin(gameObject,0.3f,1.0f);
		rect.delay = 0.0f;
		rect.from = 0.0f;
		// One-shot callback: the drift and fade-out start only after this fade-in ends, and they
		// are added once per enable.
		EventDelegate.Add(rect.onFinished,AlphaAnimShowFinish,true);
	}

	void AlphaAnimShowFinish()
	{
		// animation
		var positionAniShow = TweenPosition.Begin (gameObject, 1.5f, new Vector3(0, 200, 0));
		// animation 1
		var rect = TweenAlphaAddon.Begin (gameObject, 1.5f, 0.0f);

		positionAniShow.delay = 0.1f;
		rect.delay = 0.1f;

		EventDelegate.Add(rect.onFinished,AlphaAnimHideFinish,true);
	}

	void AlphaAnimHideFinish()
	{
		gameObject.SetActive(false);
	}
	
	public void SetChangeData(Resource resource,int changeNumber)
	{
		resourceSprite.spriteName = resource.SpriteNameText;
		resourceSprite.MakePixelPerfect();
		// The "+0;-0" format puts a plus sign on positive numbers and zero; for example, 5 gives
		// "+5", 0 gives "+0" and -3 gives "-3".
		changeNumberLabel.text = changeNumber.ToString("+0;-0");
		nameLabel.text = resource.NameText;
	}
}

/*
 * Scrolls the label upward through the panel's clip area. Start places the label at the clip
 * region's bottom edge and sets the tween to travel the label's height plus 20. The duration is
 * the label's height divided by 32.5, so a 650 high label takes 20 s.
 */
using UnityEngine;

public class TutorialYinziAdjust : MonoBehaviour {

	public UIPanel panel;
	private float scrollSpeed = 32.5f;
	public UILabel label;
	// Use this for initialization
	void Start () {
	
		Vector4 baseClipRegion = panel.baseClipRegion;
		
		float startY = (float) (baseClipRegion.y - baseClipRegion.w / 2);
		label.transform.localPosition = new Vector3(0 , startY, 0 ) ;
		
		TweenPosition tp = (TweenPosition) label.GetComponent<TweenPosition>();
		tp.from = new Vector3(0 , startY , 0);
		tp.to = new Vector3(0 , label.height + startY + 20 , 0);
		tp.duration = ((float)label.height) / scrollSpeed;
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}

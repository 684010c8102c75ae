/*
 * Scrolls a cloud widget sideways by moveVectorX local units per frame. When its bounds, measured
 * once in Start, leave the band from -360 to 360, it wraps to the far side. Example: width 200
 * centred at 0 moving right jumps to x = -460, with its right edge at -360.
 */
using UnityEngine;

public class FamilyBgCloud : MonoBehaviour {
	
	private Bounds mBounds;
	
	public float moveVectorX = 1;
	public int zIndex = 1;
	
	// Use this for initialization
	void Start () {
		mBounds = NGUIMath.CalculateRelativeWidgetBounds(this.transform);
	}
	
	// Update is called once per frame
	void Update () {
		Vector3 pos = this.transform.localPosition;
		pos += new Vector3(moveVectorX, 0,0);
		transform.localPosition = pos;
		
		//right
		if(moveVectorX > 0){
			
			if(pos.x + mBounds.center.x - mBounds.size.x/2 > 360){
				Vector3 scale = mBounds.size;
				pos.x = -scale.x/2 - 360 - mBounds.center.x;
				transform.localPosition = pos;
			}	
		}
		else if(moveVectorX < 0){
			
			if(pos.x + mBounds.size.x/2 + mBounds.center.x < -360){
				pos.x = 360 + mBounds.size.x/2 - mBounds.center.x;
				transform.localPosition = pos;
			}
		}
		
	}
}

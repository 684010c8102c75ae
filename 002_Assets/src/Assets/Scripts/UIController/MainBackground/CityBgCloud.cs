/*
 * Scrolls a background cloud sprite sideways by moveVectorX local units each frame. Once the cloud
 * has fully left the band from -360 to 360, it wraps to the far side.
 */
using UnityEngine;
using GOLib;
using GOLib.Common;

public class CityBgCloud : MonoBehaviour {
	
	private UISprite sprite;

    public float moveVectorX = 1.0f;
    public int zIndex = 1;

    void Start () 
    {
        sprite = GetComponent<UISprite>();
    }

    void Update ()
    {
        Vector3 pos = transform.localPosition;
        pos = pos + new Vector3(moveVectorX,0,0);
        transform.localPosition = pos;
        if (moveVectorX > 0)
        {
            // With a width of 200, a cloud moving right wraps when x exceeds 460 and reappears at
            // -460, just beyond the left edge of the band.
            if (pos.x - sprite.width / 2 > 360)
            {
                pos.x = -sprite.width / 2 - 360;
                transform.localPosition = pos;
            }
        }
        else 
        {
            if (moveVectorX < 0)
            {
                if (pos.x + sprite.width / 2 < -360)
                {
                    pos.x = 360 + sprite.width / 2;
                    transform.localPosition = pos;
                }
            }
        }
    }
}

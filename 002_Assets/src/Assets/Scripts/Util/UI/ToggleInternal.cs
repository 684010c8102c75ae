using UnityEngine;

/**
 * This script simulate certain animation effect, by means of constantly toggle between two objects upon time period.
 */
public class ToggleInternal : MonoBehaviour
{
	public GameObject Object1;
	public GameObject Object2;
	public float duration1 = 1f;
	public float duration2 = 1f;
	
	float mTimer;
	bool toggle = true;

	void Start ()
	{
		mTimer = duration1;
		Object1.SetActive(toggle);
		Object2.SetActive(!toggle);
	}
	
	void Update ()
	{
		// RealTime keeps toggling regardless of time scale.
		mTimer -= RealTime.deltaTime;
		if (mTimer < 0f)
		{
			// Picks the duration of the state being entered. Leftover negative time is dropped, so
			// periods never catch up.
			mTimer = !toggle ? duration1 : duration2;
			toggle = !toggle;
			Object1.SetActive(toggle);
			Object2.SetActive(!toggle);
		}
	}
}

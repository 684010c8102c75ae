/*
 * Holds four sprite references, one per team event type, assigned in the inspector.
 */
using UnityEngine;

public class TeamEventTypeRecorder : MonoBehaviour {
	public UISprite armySprite;
	public UISprite civilianSprite;
	public UISprite packageSprite;
	public UISprite robberSprite;
}

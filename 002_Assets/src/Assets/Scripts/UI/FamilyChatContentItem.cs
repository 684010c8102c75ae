/*
 * Shows one family chat message. Assigning FamilyChat fills the speaker, time and text labels; the
 * time is milliseconds added to the Unix epoch in local time, shown as HH:mm:ss.
 */
using UnityEngine;

public class FamilyChatContentItem : MonoBehaviour {
	
	public UILabel speakerLabel;
	public UILabel timeLabel;
	public UILabel speakContentLabel;
	
	private FamilyChat familyChat;
	
	public FamilyChat FamilyChat{
		get{
			return familyChat;
		}
		set{
			familyChat = value;
			// A null value is stored but leaves the labels showing the previous message.
			if(familyChat != null){
				speakerLabel.text = familyChat.name;
				System.DateTime dt = System.DateTime.MinValue;
				System.DateTime startTime = new System.DateTime (1970, 1, 1);
				dt = startTime.ToLocalTime().AddMilliseconds(familyChat.time);
				timeLabel.text = dt.ToString("HH:mm:ss");	
				speakContentLabel.text = familyChat.words;
			}	
		}
	}
	
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}
}

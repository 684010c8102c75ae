/*
 * Displays one world chat line; assigning WorldChatData fills name, time and words, and colours
 * the name and time differently for the local player's own messages.
 */
using UnityEngine;
using System;

public class WorldChatItem : MonoBehaviour 
{
	public UILabel speakerNameLabel;
	public UILabel timeLabel;
	public UILabel wordsLabel;
	
	private WorldChatData worldChatData;
	public WorldChatData WorldChatData
	{
		get { return worldChatData; }
		set 
		{
			worldChatData = value;
			if (worldChatData != null) 
			{
				speakerNameLabel.text = worldChatData.playerName;
				DateTime  currentDT;
				DateTime dt1970 = new DateTime(1970, 1, 1);
				// time counts milliseconds from the Unix epoch; ToLocalTime treats the unspecified
				// 1970 date as UTC, so 3600000 shows one hour past the epoch in local time,
				// written as 24-hour time.
				currentDT = dt1970.ToLocalTime ().AddMilliseconds ((double)worldChatData.time);
				timeLabel.text = currentDT.ToString("HH:mm:ss");
				wordsLabel.text = worldChatData.words;

				if (worldChatData.uid != Player.UID) 
				{
					timeLabel.color = TimeColor;
					speakerNameLabel.color = NameColor;
				} 
				else 
				{
					timeLabel.color = MyTimeColor;
					speakerNameLabel.color = MyNameColor;
				}
			}
		}
	}
	
	private readonly Color NameColor = new Color(1, 233 / (float)255, 114 / (float)255, 1);
	private readonly Color TimeColor = Color.white;
	private readonly Color MyNameColor = new Color(34 / (float)255, 107 / (float)255, 49 / (float)255, 1);
	private readonly Color MyTimeColor = new Color(68 / (float)255, 96 / (float)255, 68 / (float)255, 1);
}

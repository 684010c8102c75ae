/*
 * Renders one enemy log entry. Setting FamilyEnemyLog fills the time and log labels, and clicking
 * the label opens player info for whichever link was hit. Each link carries an 'f' or 'p' before
 * the id so ItemOnClick can tell families from players.
 */
using UnityEngine;
using System;

public class FamilyEnemyLogItem : MonoBehaviour
{
	public UILabel logLabel;
	public UILabel timeLabel;
	
	private FamilyEnemyLog mFamilyEnemyLog;
	public FamilyEnemyLog FamilyEnemyLog
	{
		get{
			return mFamilyEnemyLog;
		}
		set{
			mFamilyEnemyLog = value;
			UpdateAll();
		}
	}
	
	private void UpdateAll()
	{
		if(mFamilyEnemyLog == null)
		{
			return;
		}
		
		UpdateTimeLabel();
		UpdateLogLabel();
	}
	
	private void UpdateTimeLabel()
	{
		DateTime dt = DateTime.MinValue;
		DateTime startTime = new DateTime(1970, 1, 1);
		dt = startTime.ToLocalTime().AddMilliseconds(mFamilyEnemyLog.time);
		timeLabel.text = dt.ToString("MM/dd HH:mm:ss");
	}
	
	private void UpdateLogLabel()
	{
		// Builds coloured, underlined NGUI links; for example, family 42 gets url f42, which
		// ItemOnClick parses back to 42.
		string familyColor = string.Format("[ffff00][u][url={1}]{0}[/url][/u][-]", mFamilyEnemyLog.familyName, "f"+mFamilyEnemyLog.familyId);
		string playerColor = string.Format("[ff7733][u][url={1}]{0}[/url][/u][-]", mFamilyEnemyLog.playerName, "p"+mFamilyEnemyLog.playerId);
		logLabel.text = string.Format(mFamilyEnemyLog.logText, familyColor, playerColor);
	}
	
	public void ItemOnClick()
	{
		string url = logLabel.GetUrlAtPosition(UICamera.lastWorldPosition);
		if(!string.IsNullOrEmpty(url))
		{
			if(url[0]=='f')
			{
				int v = System.Convert.ToInt32(url.Substring(1, url.Length-1));
				// Ids of 0 or less are ignored, so such links do nothing when clicked.
				if(v > 0)
				{
					UISystem.Instance.playerInfoUI.EnterMeWithFamilyId(v);
				}
			}else if(url[0]=='p'){
				int v = System.Convert.ToInt32(url.Substring(1, url.Length-1));
				if(v > 0)
				{
					UISystem.Instance.playerInfoUI.EnterMeWithPlayerInfoTypeAndPlayerId(PlayerInfoType.familyEnemy, v, PKType.FromRank);
				}
			}
		}
	}
}

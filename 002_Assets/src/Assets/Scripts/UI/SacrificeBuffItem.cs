/*
 * Shows a hero's sacrifice buff with its localized name, its description and the time left until
 * it ends.
 */
using System;
using UnityEngine;

public class SacrificeBuffItem : MonoBehaviour
{
	public UILabel sacrificeNameLabel;
	public UILabel sacrificeDescriptionLabel;
	public UILabel leftTimeLabel;
	
	private Hero mHero;
	
	public void Reset(Hero whichHero)
	{
		mHero = whichHero;
		
		// A null hero leaves the labels as they were.
		if(mHero != null)
		{
			sacrificeNameLabel.text = LocalizationTool.GetText("sacrify_name_1");
			sacrificeDescriptionLabel.text = LocalizationTool.GetText("sacrify_description_1");
			
			// Buff end time minus current server time, in milliseconds. For example, 90,061,000 ms
			// gives 1 day, 1 hour and 1 minute in the ddhhmm format.
			TimeSpan leftTime = TimeSpan.FromMilliseconds(mHero.SacrifyBuffEndTime - GameSystem.GetCurrentServerTimeLong());
			
			leftTimeLabel.text = string.Format(LocalizationTool.GetText("sacrifice_buff_left_time_"),string.Format(LocalizationTool.GetText("time_style_ddhhmm_"),leftTime.Days,leftTime.Hours,leftTime.Minutes));
		}
	}
}

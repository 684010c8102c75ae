/*
 * Binds a row to a Soldier and keeps its title and sprite in step with it. Setting Soldier first
 * detaches the old soldier, clearing its TrainingItem back-reference and event handlers. It then
 * attaches the new one, redraws the row and subscribes. A level change refreshes only the title,
 * while an ELevel change refreshes both title and sprite.
 */
using UnityEngine;
using GOLib.Tool;

public class TrainingItem : MonoBehaviour
{
	private Soldier soldier = null;
	public UILabel titleLabel;
	public UISprite soldierSprite;
	
	public Soldier Soldier
	{
		get
		{
			return soldier;
		}
		
		set
		{
			if( null != soldier )
			{
				soldier.TrainingItem = null;
				soldier.Event_Level_Changed -= UpdateTitleLabel;
				soldier.Event_ELevel_Changed -= UpdateAll;
			}
			
			soldier = value;
			
			if( null != soldier )
			{
				soldier.TrainingItem = this;
				UpdateAll();
				
				soldier.Event_Level_Changed += UpdateTitleLabel;
				soldier.Event_ELevel_Changed += UpdateAll;
			}
		}
	}

	void Start ()
	{
	
	}

	void Update ()
	{
	}
	
	public void UpdateTitleLabel()
	{
		titleLabel.text = string.Format("{0}{1}", Soldier.NameText, string.Format(LocalizationTool.GetText("level_"), Soldier.Level));
	}
	
	public void UpdateSoldierSprite()
	{
		soldierSprite.spriteName = Soldier.SpriteNameText;
		soldierSprite.MakePixelPerfect();
	}
	
	public void UpdateAll()
	{
		UpdateTitleLabel();
		UpdateSoldierSprite();
	}
}

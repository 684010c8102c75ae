/*
 * Shows one row for a soldier or a hero. Assigning DataObject moves the population or level
 * subscription from the old object to the new one and fills the name, icon, number and skill
 * widgets. The handlers then keep the number label current. Objects of other types are stored but
 * not displayed.
 */
using System.Collections.Generic;

using UnityEngine;

public class ArmySimpleInfoItem : MonoBehaviour 
{
	public List<HeroSkillItem> heroSkillItemList = new List<HeroSkillItem>();
	public UISprite iconSprite;
	public UILabel nameLabel;
	public UILabel numberLabel2;
	public UILabel numberLabel;

	public UITable subItemTable;

	/// <summary>
	/// Subscriptions are made only when this holds a Soldier or a Hero.
	/// </summary>
	private object dataObject;

	public void Start()
	{
		Reset();
	}

	public void Reset()
	{
	}

	public string NameText
	{
		set{nameLabel.text = value;}
		get{return nameLabel.text;}
	}

	public string SpriteNameText
	{
		set{iconSprite.spriteName = value;}
		get	{return iconSprite.spriteName;}
	}

	public string NumberText
	{
		set{numberLabel.text = value;}
		get{return numberLabel.text;}
	}

	public string NumberText2
	{
		set{numberLabel2.text = value;}
		get{return numberLabel2.text;}
	}

	public object DataObject
	{
		// Detaches from the previous object first; assigning null clears the subscription but
		// leaves the labels as they were.
		set
		{
			if(dataObject is Soldier)
			{
				Soldier soldier = dataObject as Soldier;
				soldier.Event_PopulationCountChanged -= PopulationCountChanged;
			}
			else if(dataObject is Hero)
			{
				Hero hero = dataObject as Hero;
				hero.Event_LevelChanged -= HeroLevelChanged;
			}
			dataObject = value;

			if(dataObject != null)
			{
				if(dataObject is Soldier)
				{
					Soldier soldier = dataObject as Soldier;

					soldier.Event_PopulationCountChanged += PopulationCountChanged;

					// The soldier's name is followed by its display level, formatted through the
					// localized "level_" string.
					nameLabel.text = string.Format("{0}{1}" , soldier.NameText , string.Format(LocalizationTool.GetText("level_") , soldier.DisplayLevel));
					numberLabel.text = soldier.PopulationCount.ToString();
				}
				else if(dataObject is Hero)
				{
					Reset();
					Hero hero = dataObject as Hero;
					
					hero.Event_LevelChanged += HeroLevelChanged;
					iconSprite.spriteName = hero.HeroData.Image;
					nameLabel.text = hero.NameText;
					// Heroes with the sacrifice buff get an outlined name, and all others have the
					// effect cleared.
					if (hero.HasSacrificeBuff) {
						nameLabel.effectStyle = UILabel.Effect.Outline;
					}
					else {
						nameLabel.effectStyle = UILabel.Effect.None;
					}
					numberLabel.text = string.Format(LocalizationTool.GetText("level_") , hero.Level);

					
					// Skills fill the items in order, and leftover items are hidden and cleared.
					int i=0;
					for(;i<hero.heroSkillList.Count;i++)
					{
						heroSkillItemList[i].gameObject.SetActive(true);
						heroSkillItemList[i].HeroSkill = hero.heroSkillList[i];
					}
					for(;i<heroSkillItemList.Count;i++)
					{
						heroSkillItemList[i].gameObject.SetActive(false);
						heroSkillItemList[i].HeroSkill = null;
					}
				}
			}
		}
		get
		{
			return dataObject;
		}
	}

	public void RepositionChild()
	{
		if(subItemTable != null)
		{
			// Asks the table to lay out its children again on its next update.
			subItemTable.repositionNow = true;
		}
	}




	void PopulationCountChanged(Population population)
	{
		numberLabel.text = population.PopulationCount.ToString();
	}

	void HeroLevelChanged(Hero hero)
	{
		numberLabel.text = string.Format(LocalizationTool.GetText("level_") , hero.Level);
	}

}

/*
 * Shows one selectable family icon, scaled to a fixed length on one side while keeping its aspect
 * ratio. Clicking it stores the id and closes the chooser page, or for id 999999 opens the
 * icon-string input page.
 */
using UnityEngine;

public class FamilyIconItem : MonoBehaviour
{
	public UISprite iconSprite;
	public UILabel iconLabel;
	public int length = 82;
	public bool baseOnWidth = true;
	private int familyIconId;
	
	public int FamilyIconId
	{
		get
		{
			return familyIconId;
		}
	}
	
	public void Reset(int iconId)
	{
		familyIconId = iconId;

		// The id 999999 shows the label instead of a sprite.
		if (familyIconId != 999999)
		{
			iconSprite.gameObject.SetActive(true);
			iconLabel.gameObject.SetActive(false);
			string spriteName;
			HeadIconChoosingUI.TranslateFamilyIconId(iconId, out spriteName);
			iconSprite.spriteName = spriteName;
			if (iconSprite.GetAtlasSprite() == null)
			{
				// If the atlas has no sprite for the id, the sprite for id 0 is used.
				HeadIconChoosingUI.TranslateFamilyIconId(0, out spriteName);
				iconSprite.spriteName = spriteName;
			}
			int spriteWidth = iconSprite.GetAtlasSprite().width;
			int spriteHeight = iconSprite.GetAtlasSprite().height;
			float scale = 1.0f;
			if (baseOnWidth)
			{
				// For a 100×50 sprite with length 82, the width becomes 82 and the height
				// 82*50/100 = 41, with the fraction dropped.
				scale = length * spriteHeight / ((float)spriteWidth);
				iconSprite.width = length;
				iconSprite.height = (int)scale;
			}
			else
			{
				scale = length * spriteWidth / ((float)spriteHeight);
				iconSprite.height = length;
				iconSprite.width = (int)scale;
			}
		}
		else
		{
			iconSprite.gameObject.SetActive(false);
			iconLabel.gameObject.SetActive(true);
		}
	}
	
	public void ItemOnClick()
	{
		if (familyIconId != 999999)
		{
			UISystem.Instance.familyUI.SelectedFamilyIconId = familyIconId; 
			UISystem.Instance.headIconChoosingUI.SetPageVisible(false);
		}
		else
		{
			UISystem.Instance.inputFamilyIconStringUI.SetPageVisible(true);
		}
	}
}

/*
 * Draws a family emblem: an icon sprite sized to keep its aspect ratio, or a one-character label
 * for icon id 999999, together with an outline sprite.
 */
using UnityEngine;

public class FamilyIconContent : MonoBehaviour
{
	public UISprite iconSprite;
	public UISprite outlineSprite;
	public UILabel iconLabel;
	public UISprite[] dynamicSprites;
	public int iconLength = 82;
	public bool baseOnWidth = true;
		
	void Start()
	{
		// This replaces any sprites set in the inspector, so only the outline sprite is given the
		// family dynamic atlas.
		dynamicSprites = new UISprite[]{outlineSprite};
		DynamicAtlasProvider.Instance.ProvideAtlasForPrefab(DynamicAtlasEnum.Family, gameObject, dynamicSprites, null);
	}
	
	public void Reset(int familyIconId, int familyIconOutlineId, string pIconString = "")
	{
		string spriteName;
		// For 999999 the label shows the first character of pIconString, or nothing if it is null
		// or empty.
		if (familyIconId != 999999)
		{
			iconSprite.gameObject.SetActive(true);
			iconLabel.gameObject.SetActive(false);
			HeadIconChoosingUI.TranslateFamilyIconId(familyIconId, out spriteName);
			iconSprite.spriteName = spriteName;
			if (iconSprite.GetAtlasSprite() == null)
			{
				// An icon id that the atlas lacks falls back to the sprite for id 0.
				HeadIconChoosingUI.TranslateFamilyIconId(0, out spriteName);
				iconSprite.spriteName = spriteName;
			}
			int spriteWidth = iconSprite.GetAtlasSprite().width;
			int spriteHeight = iconSprite.GetAtlasSprite().height;
			float scale = 1.0f;
			if (baseOnWidth)
			{
				// With iconLength 82 and a 50×100 sprite, the width is 82 and the height is 164.
				scale = iconLength * spriteHeight / ((float)spriteWidth);
				iconSprite.width = iconLength;
				iconSprite.height = (int)scale;
			}
			else
			{
				scale = iconLength * spriteWidth / ((float)spriteHeight);
				iconSprite.height = iconLength;
				iconSprite.width = (int)scale;
			}
		}
		else
		{
			iconSprite.gameObject.SetActive(false);
			iconLabel.gameObject.SetActive(true);
			iconLabel.text = !string.IsNullOrEmpty(pIconString) ? pIconString.Substring(0, Mathf.Min(pIconString.Length, 1)) : string.Empty;
		}
		
		// The outline is set in both branches.
		HeadIconChoosingUI.TranslateFamilyIconOutlineId(familyIconOutlineId, out spriteName);
		outlineSprite.spriteName = spriteName;
	}
}

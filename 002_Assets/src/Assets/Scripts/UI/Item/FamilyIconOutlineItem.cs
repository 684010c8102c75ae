/*
 * Shows one selectable family icon outline. Start asks for the family dynamic atlas and registers
 * SetScaleAfterAtlasLoaded as its callback. If Reset runs before the atlas is present, it sets a
 * flag and skips sizing, and the callback then does the sizing once. Clicking stores the outline
 * id and closes the chooser page.
 */
using UnityEngine;

public class FamilyIconOutlineItem : MonoBehaviour
{
	public UISprite outlineSprite;
	public UISprite[] dynamicSprites;
	public int length = 100;
	public bool baseOnWidth = true;
	private int familyIconOutlineId;
	private bool mNeedSetScaleAfterAtlasLoaded;
	public int FamilyIconOutlineId
	{
		get
		{
			return familyIconOutlineId;
		}
	}
	
	void Start()
	{
		DynamicAtlasProvider.Instance.ProvideAtlasForPrefab(DynamicAtlasEnum.Family, gameObject, dynamicSprites, SetScaleAfterAtlasLoaded);
	}
	
	public void Reset(int iconOutlineId)
	{
		familyIconOutlineId = iconOutlineId;
		string spriteName;
		HeadIconChoosingUI.TranslateFamilyIconOutlineId(iconOutlineId, out spriteName);
		outlineSprite.spriteName = spriteName;
		// Without an atlas the sprite size can't be read, so sizing waits for the atlas callback.
		if (outlineSprite.atlas == null)
		{
			mNeedSetScaleAfterAtlasLoaded = true;
			return;
		}
		mNeedSetScaleAfterAtlasLoaded = false;
		SetScale();
	}
	
	private void SetScale()
	{
		string spriteName;
		if (outlineSprite.GetAtlasSprite() == null)
		{
			// An outline id that the atlas lacks falls back to the sprite for id 0.
			HeadIconChoosingUI.TranslateFamilyIconOutlineId(0, out spriteName);
			outlineSprite.spriteName = spriteName;
		}
		int spriteWidth = outlineSprite.GetAtlasSprite().width;
		int spriteHeight = outlineSprite.GetAtlasSprite().height;
		float scale = 1.0f;
		if (baseOnWidth)
		{
			// The chosen side gets length, and the other side keeps the aspect ratio. A 200×100
			// sprite with length 100 becomes 100×50.
			scale = length * spriteHeight / ((float)spriteWidth);
			outlineSprite.width = length;
			outlineSprite.height = (int)scale;
		}
		else
		{
			scale = length * spriteWidth / ((float)spriteHeight);
			outlineSprite.height = length;
			outlineSprite.width = (int)scale;
		}
	}
	
	private void SetScaleAfterAtlasLoaded()
	{
		if (mNeedSetScaleAfterAtlasLoaded)
		{
			SetScale();
			// Clearing the flag stops later atlas callbacks from resizing again.
			mNeedSetScaleAfterAtlasLoaded = false;
		}
	}
	
	public void ItemOnClick()
	{
		UISystem.Instance.familyUI.SelectedFamilyIconOutlineId = familyIconOutlineId; 
		UISystem.Instance.headIconChoosingUI.SetPageVisible(false);
	}
}

/*
 * Shows one family pet in a list and keeps it current: Reset swaps which pet the item listens to,
 * and each level change from that pet redraws the sprite, name and level. Clicking the item opens
 * the tower's detail page only for the pet with id 1001; any other pet shows a dialog instead.
 */
using UnityEngine;

public class FamilyPetItem : MonoBehaviour, IDynamicSpritesProvider
{
	public UISprite petSprite;

	public UILabel petNameLabel;

	public UILabel petLevelLabel;

	public UILabel ungainedLabel;

	public UISprite[] sprites;

	private FamilyPet mFamilyPet;

	public UISprite[] DynamicSprites
	{
		set
		{
			sprites = value;
		}
		get
		{
			return sprites;
		}
	}

	private void Start()
	{
		DynamicAtlasProvider.Instance.ProvideAtlasForPrefab(DynamicAtlasEnum.Family, base.gameObject, sprites);
	}

	/// <summary>
	/// Unsubscribes from the previous pet before subscribing to the new one, so a reused item never
	/// redraws for a pet it no longer shows. Redraws at once rather than waiting for a level event.
	/// </summary>
	public void Reset(FamilyPet pFamilyPet)
	{
		if (mFamilyPet != null)
		{
			mFamilyPet.Event_PetLevelChanged -= UpdatePet;
		}
		mFamilyPet = pFamilyPet;
		if (mFamilyPet != null)
		{
			mFamilyPet.Event_PetLevelChanged += UpdatePet;
		}
		UpdatePet();
	}

	private void UpdatePet()
	{
		petSprite.spriteName = this.mFamilyPet.SpriteName;
		petSprite.MakePixelPerfect();
		petNameLabel.text = this.mFamilyPet.Name;
		petLevelLabel.text = string.Format(LocalizationTool.GetText("level_"), this.mFamilyPet.Level);
		// A level above zero shows the pet in normal colours; a level of zero draws the sprite
		// black.
		if (this.mFamilyPet.Level > 0)
		{
			petSprite.color = UnityEngine.Color.white;
			ungainedLabel.gameObject.SetActive(value: false);
		}
		else
		{
			petSprite.color = UnityEngine.Color.black;
			ungainedLabel.gameObject.SetActive(value: false);
		}
	}

	public void ItemOnClick()
	{
		SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
		if (mFamilyPet != null)
		{
			if (mFamilyPet.PetId == 1001)
			{
				UISystem.Instance.familyUI.familyPetTowerContent.detailPage.ShowPetDetail(mFamilyPet);
			}
			else
			{
				UISystem.ShowDialog(LocalizationTool.GetText("this_pet_not_found"), null, ConfirmStyle.NoButton, XiaoChanStyle.naughty);
			}
		}
	}
}

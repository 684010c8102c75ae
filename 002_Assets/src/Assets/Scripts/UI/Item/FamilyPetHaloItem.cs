/*
 * Shows one family pet's halo name and description, plus a state badge: active, inactive or
 * locked. Reset moves the halo-time and level event subscriptions from the previous pet to the new
 * one, so the badge redraws when either event fires. UpdateActiveState hides every badge object,
 * then shows only those that match HaloUnlock and HaloActive.
 */
using UnityEngine;

public class FamilyPetHaloItem : MonoBehaviour
{

	public UILabel haloNameLabel;
	public UILabel haloDesriptionLabel;
	public UILabel haloActiveLabel;
	public UILabel haloInactiveLabel;
	public UILabel haloLockedLabel;
	public UISprite haloUnlockSprite;
	public UISprite haloLockSprite;

	private FamilyPet mPet;

	public void Reset (FamilyPet pet)
	{
		// Unhook the old pet first, so its events stop redrawing this item once it is bound to
		// another pet.
		if (mPet != null) {
			mPet.Event_PetHaloTimeChanged -= UpdateActiveState;
			mPet.Event_PetLevelChanged -= UpdateActiveState;
		}

		mPet = pet;

		if (mPet != null) {
			mPet.Event_PetHaloTimeChanged += UpdateActiveState;
			mPet.Event_PetLevelChanged += UpdateActiveState;
		}

		// When the pet is null, the labels keep their previous text and only the subscriptions are
		// cleared.
		if (mPet != null) {
			haloNameLabel.text = LocalizationTool.GetText (string.Format ("pet_halo_{0}", mPet.PetId));
			haloDesriptionLabel.text = LocalizationTool.GetText (string.Format ("pet_halo_description_{0}", mPet.PetId));

			UpdateActiveState ();
		}
	}

	private void UpdateActiveState ()
	{
		// Everything is hidden first, so the branch below alone decides what ends up visible.
		haloActiveLabel.gameObject.SetActive (false);
		haloInactiveLabel.gameObject.SetActive (false);
		haloLockedLabel.gameObject.SetActive (false);
		haloLockSprite.gameObject.SetActive (false);
		haloUnlockSprite.gameObject.SetActive (false);

		if (mPet.HaloUnlock) {
			if (mPet.HaloActive) {
				haloActiveLabel.gameObject.SetActive (true);
				haloInactiveLabel.gameObject.SetActive (false);
			} else {
				haloActiveLabel.gameObject.SetActive (false);
				haloInactiveLabel.gameObject.SetActive (true);
			}

			haloUnlockSprite.gameObject.SetActive (true);
		} else {
			haloLockedLabel.gameObject.SetActive (true);
			// The locked label fills the localized format with the unlock level from Constant.
			haloLockedLabel.text = string.Format (LocalizationTool.GetText ("pet_halo_unlocked_level_"), Constant.FAMILY_PET_UNLOCK_HALO_LEVEL);
			haloLockSprite.gameObject.SetActive (true);
		}
	}
}

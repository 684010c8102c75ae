/*
 * Shows one pet skill with its lock state and redraws whenever the owning pet's level changes.
 * Reset rebinds the item to a skill, moving the level-changed subscription from the old skill's
 * pet to the new one. Each redraw hides both labels and both sprites, then shows only the locked
 * pair or the unlocked pair.
 */
using UnityEngine;

public class FamilyPetSkillItem : MonoBehaviour
{
	public UILabel skillNameLabel;

	public UILabel skillDescriptionLabel;

	public UILabel skillLockedLabel;

	public UILabel skillUnlockedLabel;

	public UISprite skillUnlockSprite;

	public UISprite skillLockSprite;

	private FamilyPetSkill mFamilyPetSkill;

	/// <summary>
	/// Both the old and new skill are checked for a null pet, so a skill without a pet is shown
	/// once but never refreshed by level events.
	/// </summary>
	public void Reset(FamilyPetSkill petSkill)
	{
		if (mFamilyPetSkill != null && mFamilyPetSkill.FamilyPet != null)
		{
			mFamilyPetSkill.FamilyPet.Event_PetLevelChanged -= OnPetSkillUnlock;
		}
		mFamilyPetSkill = petSkill;
		if (mFamilyPetSkill != null && mFamilyPetSkill.FamilyPet != null)
		{
			mFamilyPetSkill.FamilyPet.Event_PetLevelChanged += OnPetSkillUnlock;
		}
		UpdateAll();
	}

	private void UpdateAll()
	{
		if (mFamilyPetSkill != null)
		{
			UpdateSkillUnlockState();
		}
	}

	private void UpdateSkillUnlockState()
	{
		skillNameLabel.text = mFamilyPetSkill.SkillName;
		skillDescriptionLabel.text = mFamilyPetSkill.SkillDescription;
		// Everything is hidden first so that switching from locked to unlocked, or back, leaves no
		// stale label or sprite visible.
		skillLockedLabel.gameObject.SetActive(value: false);
		skillUnlockedLabel.gameObject.SetActive(value: false);
		skillUnlockSprite.gameObject.SetActive(value: false);
		skillLockSprite.gameObject.SetActive(value: false);
		if (mFamilyPetSkill == null)
		{
			return;
		}
		if (mFamilyPetSkill.IsUnlocked)
		{
			skillUnlockedLabel.gameObject.SetActive(value: true);
			skillUnlockSprite.gameObject.SetActive(value: true);
			// An evolved level above zero gets the evolved text; otherwise the text names the
			// skill level, taken from a shared constant, at which it will evolve.
			if (mFamilyPetSkill.EvolvedLevel > 0)
			{
				skillUnlockedLabel.text = LocalizationTool.GetText("pet_skill_enolved");
			}
			else
			{
				skillUnlockedLabel.text = string.Format(LocalizationTool.GetText("pet_skill_will_evolve_"), Constant.FAMILY_PET_EVOLVE_SKILL_LEVEL);
			}
		}
		else
		{
			skillLockedLabel.gameObject.SetActive(value: true);
			// A locked skill shows the level at which it unlocks, put into the localized format
			// string.
			skillLockedLabel.text = string.Format(LocalizationTool.GetText("pet_skill_unlocked_level_"), mFamilyPetSkill.UnlockLevel);
			skillLockSprite.gameObject.SetActive(value: true);
		}
	}

	private void OnPetSkillUnlock()
	{
		if (mFamilyPetSkill != null)
		{
			UpdateSkillUnlockState();
		}
	}
}

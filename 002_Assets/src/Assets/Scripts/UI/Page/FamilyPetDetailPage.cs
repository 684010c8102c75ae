/*
 * Detail view for a single family pet: image, level, growth progress, skill, halo progress and
 * activation, and whether it is shown in the scene. Init must run first; it hides the page and
 * hooks the player's shown-pet event. ShowPetDetail moves all pet event handlers from the previous
 * pet to the new one, so each label and slider redraws when level, exp, halo exp or halo time
 * change. It then redraws everything and hides the general page. Level-up effects compare new
 * levels against a per-pet map of last known levels for the current family.
 */
using UnityEngine;
using System;
using System.Collections.Generic;


public class FamilyPetDetailPage : MonoBehaviour
{

	public GameObject pageObject;
	public UILabel titleLabel;
	public UISprite petSprite;
	public UILabel unknownLabel;

	public UILabel petDescriptionLabel;

	public UILabel petLevelLabel;
	public UISprite checkShowInSceneSprite;

	public UILabel growthTipLabel;
	public UISlider growthExpSlider;
	public UILabel growExpLabel;
	public UIButtonStateEx growthFeedButton;
	public UILabel growFeedLabel;

	public FamilyPetSkillItem skillItem1;
	public FamilyPetSkillItem skillItem2;

	public UILabel haloTipLabel;
	public UISlider haloExpSlider;
	public UILabel haloExpLabel;
	public UIButtonStateEx haloFeedButton;
	public UIButtonStateEx haloActiveButton;
	public UISprite haloActiveSprite;
	public UISprite haloActiveAnimSprite;
	public UILabel haloActiveTipLabel;

	public FamilyPetHaloItem haloItem;

	public TextRiseUpVFX textRiseUpVfx;
	public GameObject haloFxObject;
	public ParticleSystem levelUpParticle;

	private FamilyPet mCurrentPet;

	private int mLastPetFamilyId;
	/// <summary>
	/// Last level seen for each PetId, so a level change can tell a summon (from 0) apart from an
	/// ordinary level-up.
	/// </summary>
	private Dictionary<int, int> mPetIdToLastLevel = new Dictionary<int, int> ();

	/// <summary>
	/// Limits the first build of mPetIdToLastLevel to the first ShowPetDetail call; later rebuilds
	/// happen only on a family change.
	/// </summary>
	private bool mInited = false;

	public void Init ()
	{
		skillItem2.gameObject.SetActive (false);
		petDescriptionLabel.text = string.Empty;

		pageObject.SetActive (false);

		Player.Instance.Event_PetIdShowedChanged += UpdateCheckShowInSceneSprite;
	}

	public void ShowPetDetail (FamilyPet whichPet)
	{
		// This unsubscribe list mirrors the subscribe list below. A handler added to only one of
		// them would leave an old pet driving this page, or register it twice.
		if (mCurrentPet != null) {
			mCurrentPet.Event_PetLevelChanged -= UpdatePetImage;
			mCurrentPet.Event_PetLevelChanged -= UpdatePetNameAndLevel;
			mCurrentPet.Event_PetLevelChanged -= UpdateGrowthTip;
			mCurrentPet.Event_PetExpChanged -= UpdateLevelExp;
			mCurrentPet.Event_PetLevelChanged -= UpdateHalo;
			mCurrentPet.Event_PetLevelChanged -= UpdateHaloExp;
			mCurrentPet.Event_PetHaloExpChanged -= UpdateHaloExp;
			mCurrentPet.Event_PetLevelChanged -= CheckIfNeedPlayLevelFx;
			mCurrentPet.Event_PetHaloTimeChanged -= UpdateHaloExp;
		}

		mCurrentPet = whichPet;

		if (mCurrentPet != null) {
			mCurrentPet.Event_PetLevelChanged += UpdatePetImage;
			mCurrentPet.Event_PetLevelChanged += UpdatePetNameAndLevel;
			mCurrentPet.Event_PetLevelChanged += UpdateGrowthTip;
			mCurrentPet.Event_PetExpChanged += UpdateLevelExp;
			mCurrentPet.Event_PetLevelChanged += UpdateHalo;
			// UpdateHaloExp is hooked to three events because its output depends on level
			// (unlock), halo exp and halo time.
			mCurrentPet.Event_PetLevelChanged += UpdateHaloExp;
			mCurrentPet.Event_PetHaloExpChanged += UpdateHaloExp;
			mCurrentPet.Event_PetLevelChanged += CheckIfNeedPlayLevelFx;
			mCurrentPet.Event_PetHaloTimeChanged += UpdateHaloExp;
		}

		if (!mInited) {
			InitPetIdToLastLevelInfo ();

			mInited = true;
		}

		// From here on a non-null pet is required, since Skill1 and every update method
		// dereference mCurrentPet.
		skillItem1.Reset (mCurrentPet.Skill1);
		haloItem.Reset (mCurrentPet);

		UpdateAll ();

		pageObject.SetActive (true);
		// The detail page and the general page are shown one at a time: showing this page hides
		// the general one, and ButtonClose reverses it.
		UISystem.Instance.familyUI.familyPetTowerContent.generalPage.pageObject.SetActive (false);
	}

	private void UpdateTitle ()
	{
		titleLabel.text = mCurrentPet.Name;
		petDescriptionLabel.text = LocalizationTool.GetText (string.Format ("family_pet_description_{0}", mCurrentPet.PetId));
	}

	private void UpdatePetImage ()
	{
		petSprite.spriteName = mCurrentPet.SpriteName;
		petSprite.MakePixelPerfect ();

		// Level 0 is the unsummoned state: the sprite is drawn as a black silhouette and the
		// unknown label appears.
		if (mCurrentPet.Level > 0) {
			unknownLabel.gameObject.SetActive (false);
			petSprite.color = Color.white;
		} else {
			unknownLabel.gameObject.SetActive (true);
			petSprite.color = Color.black;
		}
	}

	private void UpdatePetNameAndLevel ()
	{
		petLevelLabel.text = string.Format (LocalizationTool.GetText ("pet_level_"), mCurrentPet.Level) + " " + mCurrentPet.Name;
	}

	private void UpdateGrowthTip ()
	{
		// The cost of the next step comes from CurrentGrowData. The text embeds the resource name,
		// then its id padded to five digits inside [e] tags, so id 12 becomes [e]00012[/e].
		Resource resource = GameSystem.Resources [(ResourceId)mCurrentPet.CurrentGrowData.Resource];
		int resourceNum = mCurrentPet.CurrentGrowData.ResourceNum;

		// Level 0 uses summon wording and the donate button; maximum level switches to the
		// max-level texts.
		if (mCurrentPet.Level > 0) {
			if (mCurrentPet.Level < Constant.FAMILY_PET_MAX_LEVEL) {
				growthTipLabel.text = string.Format (LocalizationTool.GetText ("pet_exp_require_"), string.Format ("{0}[e]{1:00000}[/e] x{2}", resource.NameText, Convert.ToInt32 (resource.Id), resourceNum));
				growFeedLabel.text = LocalizationTool.GetText ("button_feed");
			} else {
				growthTipLabel.text = LocalizationTool.GetText ("pet_reach_max_level");
				growFeedLabel.text = LocalizationTool.GetText ("pet_grow_max");
			}
		} else {
			growthTipLabel.text = string.Format (LocalizationTool.GetText ("pet_summon_require_"), string.Format ("{0}[e]{1:00000}[/e] x{2}", resource.NameText, Convert.ToInt32 (resource.Id), resourceNum));
			growFeedLabel.text = LocalizationTool.GetText ("button_donate");
		}
	}

	private void UpdateLevelExp ()
	{
		int resourceNum = mCurrentPet.CurrentGrowData.ResourceNum;

		// Progress is Exp divided by the current step's cost, so 30 of 120 gives 0.25. At maximum
		// level the bar is forced to full below.
		growthExpSlider.value = Convert.ToSingle (mCurrentPet.Exp) / resourceNum;

		if (mCurrentPet.Level < Constant.FAMILY_PET_MAX_LEVEL) {
			growthFeedButton.Press = true;
			growExpLabel.gameObject.SetActive (true);
			growExpLabel.text = string.Format ("{0}/{1}", mCurrentPet.Exp, resourceNum);
		} else {
			growthFeedButton.Press = false;
			growExpLabel.gameObject.SetActive (true);
			growExpLabel.text = string.Format ("{0}/{1}", resourceNum, resourceNum);
			growthExpSlider.value = 1;
		}
	}

	private void UpdateHalo ()
	{
		if (!mCurrentPet.HaloUnlock) {
			haloTipLabel.text = string.Format (LocalizationTool.GetText ("pet_halo_require_level_"), Constant.FAMILY_PET_UNLOCK_HALO_LEVEL);
		} else {
			Resource resource = GameSystem.Resources [(ResourceId)mCurrentPet.FamilyPetData.HaloNeedResource];
			int resourceNum = mCurrentPet.FamilyPetData.HaloNeedNum;

			haloTipLabel.text = string.Format (LocalizationTool.GetText ("pet_halo_require_"), string.Format ("{0}[e]{1:00000}[/e] x{2}", resource.NameText, Convert.ToInt32 (resource.Id), resourceNum));
		}
	}

	private void UpdateHaloExp ()
	{
		int resourceNum = mCurrentPet.FamilyPetData.HaloNeedNum;

		if (mCurrentPet.HaloActive) {
			haloExpLabel.gameObject.SetActive (false);
			haloActiveTipLabel.gameObject.SetActive (true);
			haloActiveAnimSprite.gameObject.SetActive (true);
			haloActiveSprite.gameObject.SetActive (true);

			haloActiveButton.gameObject.SetActive (false);
			haloFeedButton.gameObject.SetActive (true);

			// Times is multiplied by 3600*1000, so it counts hours and the timestamps count
			// milliseconds. Multiplying by 10000 turns milliseconds into TimeSpan ticks. With
			// Times 2 and activation 30 minutes ago: 7,200,000 - 1,800,000 = 5,400,000 ms, shown
			// as 1 h 30 min. Only Hours and Minutes are shown, so whole days do not appear.
			TimeSpan residueTime = new TimeSpan ((mCurrentPet.LastHaloActiveTime + mCurrentPet.FamilyPetData.Times * 3600 * 1000 - GameSystem.GetCurrentServerTimeLong ()) * 10000);
			haloActiveTipLabel.text = string.Format (LocalizationTool.GetText ("halo_duration_"), residueTime.Hours, residueTime.Minutes);

			haloFeedButton.Press = false;
			haloExpSlider.value = 1;

			haloFxObject.SetActive (true);
		} else {
			haloExpLabel.gameObject.SetActive (true);
			haloActiveTipLabel.gameObject.SetActive (false);
			haloActiveAnimSprite.gameObject.SetActive (false);
			haloActiveSprite.gameObject.SetActive (false);

			haloExpLabel.text = string.Format ("{0}/{1}", mCurrentPet.HaloExp, resourceNum);
			haloExpSlider.value = Convert.ToSingle (mCurrentPet.HaloExp) / resourceNum;

			// An unlocked halo with enough exp swaps the feed button for the activate button.
			// Otherwise the feed button shows, pressed only when the halo is unlocked.
			if (mCurrentPet.CanActiveHalo ()) {
				haloActiveButton.gameObject.SetActive (true);
				haloFeedButton.gameObject.SetActive (false);
			} else {
				haloActiveButton.gameObject.SetActive (false);
				haloFeedButton.gameObject.SetActive (true);

				if (mCurrentPet.HaloUnlock) {
					haloFeedButton.Press = true;
				} else {
					haloFeedButton.Press = false;
				}
			}

			haloFxObject.SetActive (false);
		}
	}

	private void UpdateCheckShowInSceneSprite ()
	{
		if (mCurrentPet != null) {
			// The check mark appears only when this pet is the shown one, the shown id is not 0
			// (which ShowInSceneOnClick uses to clear it), and the pet's level is above 0.
			if (Player.PetIdShowed == mCurrentPet.PetId && Player.PetIdShowed != 0 && mCurrentPet.Level > 0) {
				checkShowInSceneSprite.gameObject.SetActive (true);
			} else {
				checkShowInSceneSprite.gameObject.SetActive (false);
			}
		} else {
			checkShowInSceneSprite.gameObject.SetActive (false);
		}
	}

	private void UpdateAll ()
	{
		UpdateTitle ();
		UpdatePetImage ();
		UpdatePetNameAndLevel ();
		UpdateLevelExp ();
		UpdateHalo ();
		UpdateHaloExp ();
		UpdateGrowthTip ();
		UpdateCheckShowInSceneSprite ();
	}

	#region level fx

	private void InitPetIdToLastLevelInfo ()
	{
		// Takes a snapshot of every family pet's level, tagged with the family id, so a family
		// change triggers a fresh snapshot instead of effects.
		mLastPetFamilyId = mCurrentPet.FamilyId;

		mPetIdToLastLevel.Clear ();
		for (int i = 0; i < Player.Family.PetList.Count; i++) {
			mPetIdToLastLevel.Add (Player.Family.PetList [i].PetId, Player.Family.PetList [i].Level);
		}
	}

	private void CheckIfNeedPlayLevelFx ()
	{
		if (mCurrentPet != null) {
			// After a family switch the map is rebuilt, and no effect plays for this change.
			if (mLastPetFamilyId != mCurrentPet.FamilyId) {
				InitPetIdToLastLevelInfo ();
			} else {
				if (mPetIdToLastLevel.ContainsKey (mCurrentPet.PetId)) {
					// The effect plays only while the page is active in the hierarchy. The stored
					// level is updated either way, so a level gained while hidden never fires
					// later.
					if (mCurrentPet.Level > mPetIdToLastLevel [mCurrentPet.PetId] && pageObject.activeInHierarchy) {
						// Going from 0 plays the summoned text: 0 to 1 shows summoned, 3 to 4
						// shows level up.
						if (mPetIdToLastLevel [mCurrentPet.PetId] == 0) {
							PlayLevelUpFx (LocalizationTool.GetText ("pet_summoned"));
						} else {
							PlayLevelUpFx (LocalizationTool.GetText ("level_up"));
						}
					}

					mPetIdToLastLevel [mCurrentPet.PetId] = mCurrentPet.Level;
				}
			}
		}
	}

	private void PlayLevelUpFx (string levelUpText)
	{
		SoundSystem.Instance.PlayUISFX (sfxClipName.sfx_levelup);

		levelUpParticle.Play ();

		textRiseUpVfx.PlayTextAnimation (levelUpText, TextRiseUpVFX.PositiveColor);
	}

	#endregion

	#region click

	public void ButtonClose ()
	{
		pageObject.SetActive (false);
		// Hands control back to the general page, which refreshes its list before showing.
		UISystem.Instance.familyUI.familyPetTowerContent.generalPage.ShowPetGeneral ();
	}

	public void FeedPetForLevelOnClick ()
	{
		SoundSystem.Instance.PlayUISFX (sfxClipName.sfx_button_press);

		if (mCurrentPet != null) {
			// At maximum level the feed dialog is replaced by a message, matching the unpressed
			// state set in UpdateLevelExp.
			if (mCurrentPet.Level < Constant.FAMILY_PET_MAX_LEVEL) {
				UISystem.Instance.familyUI.familyPetTowerContent.petFeedDialog.ShowDialog (mCurrentPet, PetFeedType.growth);
			} else {
				UISystem.ShowDialog (LocalizationTool.GetText ("pet_reach_max_level"), null, ConfirmStyle.NoButton, XiaoChanStyle.naughty);
			}
		}
	}

	public void FeedPetForHaloOnClick ()
	{
		SoundSystem.Instance.PlayUISFX (sfxClipName.sfx_button_press);

		if (mCurrentPet != null && mCurrentPet.HaloUnlock) {
			UISystem.Instance.familyUI.familyPetTowerContent.petFeedDialog.ShowDialog (mCurrentPet, PetFeedType.halo);
		}
	}

	public void ActivePetHaloOnClick ()
	{
		SoundSystem.Instance.PlayUISFX (sfxClipName.sfx_button_press);

		if (mCurrentPet != null) {
			// ActiveHalo runs only when the dialog reports true; this method does not redraw the
			// page itself.
			UISystem.ShowDialog (LocalizationTool.GetText ("confirm_active_pet_halo"), null, ConfirmStyle.YesNo, XiaoChanStyle.auto, (flag) => {
				if (flag) {
					mCurrentPet.ActiveHalo ();
				}
			}
			);
		}
	}

	public void ShowInSceneOnClick ()
	{
		SoundSystem.Instance.PlayUISFX (sfxClipName.sfx_button_press);

		if (mCurrentPet != null) {
			// Clicking acts as a toggle. Clicking the pet already shown clears PetIdShowed to 0.
			// Showing another pet requires at least FAMILY_PET_UNLOCK_HALO_LEVEL; below that a
			// message appears instead.
			if (Player.PetIdShowed == mCurrentPet.PetId) {
				Player.PetIdShowed = 0;
			} else {
				if (mCurrentPet.Level >= Constant.FAMILY_PET_UNLOCK_HALO_LEVEL) {
					Player.PetIdShowed = mCurrentPet.PetId;
				} else {
					UISystem.ShowDialog (LocalizationTool.GetText ("pet_show_in_scene_require_level"), null, ConfirmStyle.NoButton, XiaoChanStyle.naughty);
				}
			}
		}
	}

	#endregion

}

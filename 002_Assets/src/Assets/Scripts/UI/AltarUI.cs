/*
 * Drives the altar page, where the player picks a hero and sees that hero's portrait, level, soul
 * count and sacrifice button. Start registers the page with UISystem and hides it. Init must run
 * to count the NPC tip texts. The first time the page is shown, SetHero(null) puts it in its empty
 * state. SetHero is the hub: it moves the event subscriptions to the chosen hero and refreshes the
 * portrait, cost, item, NPC and button. After that, the hero's sacrifice and buff events keep the
 * cost and button current.
 */
using System;
using UnityEngine;
using GOLib.Tool;

public class AltarUI : BaseUI
{
    public UILabel titleLabel;
    public UITexture heroTexture;
    public UISprite npcSprite;
    public UILabel npcTipLabel;
    public UILabel heroNameLabel;
    public UILabel heroNameShadowLabel;
    public UILabel levelLabel;
    public SacrificeItem sacrificeItem;
    public HeroSoulIconItem heroSoulIconItem;
    public UILabel heroSoulInfoLabel;
    public UILabel heroSoulUseTipLabel;
    public UIButtonStateEx sacrifyButton;
    public TextRiseUpVFX textRiseUpVFX;

    /// <summary>
    /// Update runs this each frame, but only while the page is visible; this class never assigns
    /// it.
    /// </summary>
    public Action UpdateAction;

    private Hero mHero;
	/// <summary>
	/// UpdateNpc picks one of these sprites at random, and the same index also chooses the tip
	/// text.
	/// </summary>
	string[] npcSpriteArray = {"soldier_2004", "soldier_2004_1", "soldier_2004_2" };
	/// <summary>
	/// Handed to the hero chooser so the pick is tagged with the altar storage type.
	/// </summary>
	AltarStorage mAltarStorage = new AltarStorage();
    /// <summary>
    /// Number of consecutive sacrifice_tip_N keys. It starts at 1 so UpdateNpc shows
    /// sacrifice_tip_1 even before Init has counted the keys.
    /// </summary>
    int npcWordCount = 1;
    bool isFirstOpen = true;

    void Start()
    {
        UISystem.Instance.altarUI = this;

        pageGameObject.SetActive(false);
    }

	void Update()
	{
		if (IsVisible)
		{
			if (null != UpdateAction) 
			{
				UpdateAction();
			}
		}
	}

    public void Init()
    {
        npcWordCount = 0;
        // Counts upward from key 1 and stops at the first missing key. With tips 1, 2 and 4, the
        // count is 2 and tip 4 is never shown.
        for (int i = 1; LocalizationTool.HasKey(string.Format("sacrifice_tip_{0}", i)); ++i)
        {
            ++npcWordCount;
        }
    }

    public override void SetPageVisible(bool visible, int popStackCount = 0, int changeVisibleCount = 0)
    {
        if (visible)
        {
            // Only the first opening clears the hero; later openings keep whichever hero was last
            // set.
            if (isFirstOpen)
            {
                SetHero(null);
                isFirstOpen = false;
            }
            UpdateNpc();
            UpdateTitle();
        }
        base.SetPageVisible(visible, popStackCount, changeVisibleCount);
    }

    public void SetHero(Hero whichHero)
    {
		// The previous hero is unhooked first; otherwise its sacrifice events would keep updating
		// this page after another hero is chosen.
		if (null != mHero) 
		{
			mHero.Event_Sacrifice -= OnHeroSacrifice;
            mHero.Event_SacrificeBuffChanged -= UpdateButton;
		}
        mHero = whichHero;
		if (null != mHero) 
		{
			mHero.Event_Sacrifice += OnHeroSacrifice;
            mHero.Event_SacrificeBuffChanged += UpdateButton;
		}
        UpdateHero();
        UpdateCost();
        RefreshSacrificeItem();
        UpdateNpc();
        // Null is passed because UpdateButton ignores its argument and reads mHero; the parameter
        // is what lets it serve as the buff-changed handler.
        UpdateButton(null);
    }

    public void HeroOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        UISystem.Instance.heroChoosingUI.EnterMeWithStorage(mAltarStorage);
    }

    public void SacrificeOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
		if (null != mHero) 
		{
			int code = 0;
			// CanSacrifice fills code. Codes 1 and 2 show a dialog, and any other refusal code
			// shows nothing.
			if(mHero.CanSacrifice(out code))
			{
				mHero.Sacrifice();
			}else if(code == 1) ///有加成
			{
                UISystem.ShowDialog(LocalizationTool.GetText("sacrifice_buff_already_gained"), null, ConfirmStyle.NoButton, XiaoChanStyle.naughty);
            }
			else if(code == 2) ///魂魄不足
			{
                UISystem.ShowDialog(LocalizationTool.GetText("soul_not_enough"), null, ConfirmStyle.NoButton, XiaoChanStyle.naughty);
            }
		}
    }

    public void CloseOnClick()
    {
        SetPageVisible(false);
    }

    public void HelpOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        UISystem.ShowHelpTipDialog(LocalizationTool.GetText("help_tip_altar"), LocalizationTool.GetText("help_title_altar"));
    }

    ///前往武将养成
    public void GoHeroTrainOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        // Training opens only when the level is above zero and the building is not under
        // construction. Construction is checked next, even at level 0, and anything left (level 0,
        // not building) gets the unavailable dialog.
        if (GameSystem.Buildings[BuildingId.HeroTrainHouse].Level > 0 && GameSystem.Buildings[BuildingId.HeroTrainHouse].BuildState != BuildingState.Construction)
        {
            SetPageVisible(false);
            UISystem.Instance.heroTrainingUI.SetPageVisible(true);
        }
        else if (GameSystem.Buildings[BuildingId.HeroTrainHouse].BuildState == BuildingState.Construction)
        {
            UISystem.ShowDialog(LocalizationTool.GetText("hero_train_in_construction"), null, ConfirmStyle.NoButton, XiaoChanStyle.normal);
        }
        else
        {
            UISystem.ShowDialog(LocalizationTool.GetText("hero_train_unavailable"), null, ConfirmStyle.NoButton, XiaoChanStyle.normal);
        }
    }

    void UpdateNpc()
    {
        int npcNameMaxIndex = npcSpriteArray.Length - 1;
        int npcIndex = 0;

        if (npcNameMaxIndex >= 0)
        {
            npcIndex = RandomTool.IntRange(0, npcNameMaxIndex);
            npcSprite.spriteName = npcSpriteArray[npcIndex];
            npcSprite.MakePixelPerfect();
        }
        if (npcWordCount > 0)
        {
            // The tip follows the sprite index, wrapped into the counted range and made 1-based.
            // With 2 tips, index 2 gives 2 % 2 + 1, so sacrifice_tip_1. If Init found no tips, the
            // label keeps its old text.
            npcTipLabel.text = LocalizationTool.GetText(string.Format("sacrifice_tip_{0}", (npcIndex % npcWordCount) + 1));
        }
    }

    void UpdateButton(Hero h)
    {
        if (mHero != null)
        {
            // The pressed state is the inverse of HasSacrificeBuff; with no hero it is false.
            sacrifyButton.Press = !mHero.HasSacrificeBuff;
        }else
        {
            sacrifyButton.Press = false;
        }
    }

    void UpdateHero()
    {
        if (null != mHero)
        {
            heroNameLabel.text = mHero.NameText;
            heroNameShadowLabel.text = mHero.NameText;
            levelLabel.gameObject.SetActive(true);
            levelLabel.text = string.Format(LocalizationTool.GetText("hero_level_"), mHero.Level);
            heroTexture.gameObject.SetActive(true);
            ArtResManager.LoadHeroImage(mHero.SpriteNameText, heroTexture);
        }
        else
        {
            heroNameLabel.text = LocalizationTool.GetText("choose_hero");
            heroNameShadowLabel.text = LocalizationTool.GetText("choose_hero");
            levelLabel.gameObject.SetActive(false);
            heroTexture.gameObject.SetActive(false);
        }
    }

    void UpdateCost()
    {
        if (null != mHero)
        {
            heroSoulIconItem.gameObject.SetActive(true);
            heroSoulInfoLabel.gameObject.SetActive(true);
            heroSoulUseTipLabel.gameObject.SetActive(true);
            heroSoulIconItem.RefreshHeroSoulIcon(mHero.Id);

            // Shown as the soul's name, a colon, then the count.
            heroSoulInfoLabel.text = mHero.HeroSoul.NameText + ":" + mHero.HeroSoul.Count;
        }
        else
        {
            heroSoulIconItem.gameObject.SetActive(false);
            heroSoulInfoLabel.gameObject.SetActive(false);
            heroSoulUseTipLabel.gameObject.SetActive(false);
        }
    }

    public void UpdateTitle()
    {
        titleLabel.text = string.Format(LocalizationTool.GetText("altar_title_"), GameSystem.Buildings[BuildingId.Altar].Level);
    }

    void RefreshSacrificeItem()
    {
		sacrificeItem.Reset(mHero);
    }

    void OnHeroSacrifice(bool success)
    {
        UpdateCost();
		// The cost refreshes even while hidden, so it is current on the next open; the floating
		// text plays only while visible.
		if (IsVisible) 
		{
			if (success) 
			{
				textRiseUpVFX.PlayTextAnimation(LocalizationTool.GetText("hero_sacrifice_success"), TextRiseUpVFX.PositiveColor);
			} 
			else 
			{
				textRiseUpVFX.PlayTextAnimation(LocalizationTool.GetText("hero_sacrifice_failed"), TextRiseUpVFX.NegativeColor);
			}
		}
    }

	/// <summary>
	/// A minimal IHeroStorage that only reports the altar storage type. It holds no heroes, its
	/// three mutators are no-ops and Sort always returns 0.
	/// </summary>
	class AltarStorage : IHeroStorage
	{
		public int MaxHeroCount { get { return 0; } }
		public System.Collections.Generic.IList<Hero> Heros { get { return null; } }
		/// <summary>
		/// global:: is needed because this property's own name hides the HeroStorageType type
		/// inside the class.
		/// </summary>
		public HeroStorageType HeroStorageType { get { return global::HeroStorageType.altar; } }
		public int Id { get { return 0; } }
		public void AddHero (Hero whichHero){}
		public void RemoveHero (Hero whichHero){}
		public void SetHerosToList (System.Collections.Generic.List<Hero> whichList){}
        public int Sort(Hero a, Hero b) { return 0; }
	}
}

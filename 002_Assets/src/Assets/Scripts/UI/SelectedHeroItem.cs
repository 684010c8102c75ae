/*
 * A slot showing one hero picked on the hero choosing screen. An empty slot hides both image and
 * name. Assigning HeroChoosingIntermediate refreshes the slot at once, and Start refreshes it once
 * more. Clicking a filled slot plays the click sound and passes its entry to
 * heroChoosingUI.TrySelectOneMoreHero with false.
 */
using UnityEngine;
public class SelectedHeroItem : MonoBehaviour
{
    public UITexture heroTexture;
    public UILabel heroNameLabel;

    HeroChoosingIntermediate mHeroChoosingIntermediate;
    public HeroChoosingIntermediate HeroChoosingIntermediate
    {
        get { return mHeroChoosingIntermediate; }
        set
        {
            mHeroChoosingIntermediate = value;
            UpdateAll();
        }
    }

    void Start()
    {
        UpdateAll();
    }

    void UpdateAll()
    {
        // No entry means both the image and the name are hidden.
        if (mHeroChoosingIntermediate == null)
        {
            heroTexture.gameObject.SetActive(false);
            heroNameLabel.gameObject.SetActive(false);
        }
        else
        {
            heroTexture.gameObject.SetActive(true);
            heroNameLabel.gameObject.SetActive(true);
            ArtResManager.LoadHeroImage(mHeroChoosingIntermediate.Hero.SpriteNameText, heroTexture);
            heroNameLabel.text = mHeroChoosingIntermediate.Hero.NameText;
			heroTexture.gameObject.SetActive (false);
			heroTexture.gameObject.SetActive (true);
        }
    }

    public void ItemOnClick()
    {
        if(mHeroChoosingIntermediate != null)
        {
            SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
            UISystem.Instance.heroChoosingUI.TrySelectOneMoreHero(this.HeroChoosingIntermediate, false);
        }
    }
}

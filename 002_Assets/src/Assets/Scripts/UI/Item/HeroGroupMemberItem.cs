/*
 * Shows one member slot of a hero group. Reset looks the hero up: a hero that is found gets its
 * portrait, its name and a forbidden mark when it cannot be dispatched, and any other id shows the
 * empty-slot sprite. A click plays the button sound and opens the hero description dialog only for
 * a known hero.
 */
using UnityEngine;
/// <summary>
/// 武将编队成员子项
/// </summary>
public class HeroGroupMemberItem : MonoBehaviour
{
    public UILabel heroNameLabel;
    public UITexture heroTexture;
    public UISprite noHeroSprite;
    public UISprite forbiddenSprite;

    private HeroId mHeroId;

    public void Reset(HeroId heroId)
    {
        Hero hero = null;
        mHeroId = heroId;
        if (GameSystem.Heros.TryGetValue(heroId, out hero))
        {
            this.noHeroSprite.gameObject.SetActive(false);
            this.heroTexture.gameObject.SetActive(true);

            this.heroNameLabel.text = hero.NameText;
            ArtResManager.LoadHeroImage(hero.SpriteNameText, heroTexture, true, 1.0f);

            // Dispatch possibility is checked with a null second argument, and only the
            // undispatchable result shows the forbidden mark.
            if (HeroDispatch.DiapatchPossibility(hero, null) == HerpDispatchPossibility.undispatchable)
            {
                this.forbiddenSprite.gameObject.SetActive(true);
            }
            else
            {
                this.forbiddenSprite.gameObject.SetActive(false);
            }
        }
        else
        {
            this.noHeroSprite.gameObject.SetActive(true);
            this.heroTexture.gameObject.SetActive(false);
            this.forbiddenSprite.gameObject.SetActive(false);
            this.heroNameLabel.text = string.Empty;
        }
    }


    public void ItemOnClick ()
    {
        // The sound plays on every click, including on empty slots, which open nothing.
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);

        if (mHeroId != HeroId.None)
        {
            Hero hero = null;
            if (GameSystem.Heros.TryGetValue(this.mHeroId, out hero))
            {
                UISystem.ShowHeroDescDialog(hero);
            }
        }
    }
}

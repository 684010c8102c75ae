/*
 * Pops up a gained hero-soul notice with the soul's icon, hero name and count, then runs an
 * optional close callback once.
 */
using UnityEngine;

public class RewardHeroSoulDialog : BaseUI
{
    public System.Action closeCallback;
    public HeroSoulIconItem heroSoulIconItem;
    public UILabel heroNameLabel;
    public UILabel gainLabel;

    public override void SetPageVisible(bool visible, int popStackCount = 0, int changeVisibleCount = 0)
    {
        base.SetPageVisible(visible, popStackCount, changeVisibleCount);
    }

    public void SetContent(HeroId whichId, int gainedCount, System.Action closeCallback = null)
    {
        // An unknown soul id shows nothing and leaves any stored callback untouched.
        if (!GameSystem.HeroSouls.ContainsKey(whichId))
        {
            return;
        }
        // A null argument keeps the callback from an earlier call rather than clearing it.
        if (closeCallback != null)
        {
            this.closeCallback = closeCallback;
        }
        SetPageVisible(true);
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_gain_resource);
        heroSoulIconItem.RefreshHeroSoulIcon(whichId);
        gainLabel.text = string.Format(LocalizationTool.GetText("gain_random_hero_soul_"), gainedCount, GameSystem.HeroSouls[whichId].NameText);
        heroNameLabel.text = GameSystem.Heros[whichId].NameText;
    }

    public void CloseOnClick()
    {
        SetPageVisible(false);
        if (this.closeCallback != null)
        {
            this.closeCallback();
        }
        // Cleared after each close, so the callback runs at most once.
        this.closeCallback = null;
    }
}

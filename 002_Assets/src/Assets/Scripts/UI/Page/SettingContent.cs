/*
 * Settings page with toggles for music, sound and two graphics options. Start sets each button's
 * pressed state from the current setting; for music and sound, pressed means not muted. Each
 * toggle handler plays a click, flips its button and flips its setting. Only music and sound are
 * saved to PlayerProfile here. Showing the page replays the title fade and roller slide tweens.
 */
using UnityEngine;

public class SettingContent : MonoBehaviour
{

    public TweenAlpha title;
    public TweenPosition rollerUp;
    public TweenPosition rollerDown;
	public UIButtonState musicButton;
	public UIButtonState soundButton;
    public UIButtonStateEx pmButton;
    public UIButtonStateEx sunShineButton;


    public GameObject page;

    void Start()
    {
        musicButton.Press = ! SoundSystem.Instance.MusicMute;
        soundButton.Press = ! SoundSystem.Instance.SoundMute;
        pmButton.Press = Player.EnableGraphicPM;
        sunShineButton.Press = Player.EnableGraphicSunShine;
    }

    /// <summary>
    /// Showing starts the tweens before the page is activated. Hiding only deactivates the page,
    /// with no tween.
    /// </summary>
    public void SetPageVisible(bool flag)
    {
        if (flag)
        {
            StartAnimation();

        }
        page.SetActive(flag);
    }

    /// <summary>
    /// All three tweens go back to their start before playing, so each show replays them in full;
    /// both rollers use ease-out.
    /// </summary>
    void StartAnimation()
    {
        title.ResetToBeginning();
        rollerUp.ResetToBeginning();
        rollerDown.ResetToBeginning();

        rollerUp.method = UITweener.Method.EaseOut;
        rollerDown.method = UITweener.Method.EaseOut;

        title.PlayForward();
        rollerDown.PlayForward();
        rollerUp.PlayForward();
    }

    /// <summary>
    /// The button and the setting are flipped separately, so they stay matched only because Start
    /// synced them.
    /// </summary>
    public void ButtonMusicOnClick()
    {

        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        musicButton.Press = !musicButton.Press;
        SoundSystem.Instance.MusicMute = !SoundSystem.Instance.MusicMute;
        PlayerProfile.SaveMusicMute(SoundSystem.Instance.MusicMute);
    }

    public void ButtonSoundOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        soundButton.Press = !soundButton.Press;
        SoundSystem.Instance.SoundMute = !SoundSystem.Instance.SoundMute;
        PlayerProfile.SaveSoundMute(SoundSystem.Instance.SoundMute);
    }

    public void ButtonPMOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        pmButton.Press = !pmButton.Press;
        Player.EnableGraphicPM = !Player.EnableGraphicPM;
    }
    
    public void ButtonSunShineOnCLick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        sunShineButton.Press = !sunShineButton.Press;
        Player.EnableGraphicSunShine = !Player.EnableGraphicSunShine;
    }

    public void ButtonCloseOnClick()
    {
        SetPageVisible(false);
    }
}

/*
 * Tracks audio state without producing sound: BGM calls record the current track and count
 * restarts, UI effect calls append to a playing list, and NPC voice calls keep the last clip name.
 * A lazily created singleton reads both mute flags from PlayerProfile once at construction, and
 * the setters change only the in-memory flags. Sound mute blocks effects and voices and empties
 * the playing list, while music mute does not stop BGM from being recorded.
 */
using System.Collections.Generic;

/// <summary>
/// 声音系统。此平台没有声音设备：只记录应该播放的背景音乐、音效和语音，静音设置存在 PlayerProfile
/// </summary>
public class SoundSystem
{
    public const string BGM_MAIN = "bgm_main";
    public const string BGM_PREBATTLE = "bgm_prebattle";
    public const string BGM_ATTACK_CITY_WAR = "bgm_attack_city_war";

    private static SoundSystem instance;
    public static SoundSystem Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new SoundSystem();
            }
            return instance;
        }
    }

    private bool musicMute;
    private bool soundMute;
    private List<string> playingSFX = new List<string>();

    private SoundSystem()
    {
        musicMute = PlayerProfile.LoadMusicMute();
        soundMute = PlayerProfile.LoadSoundMute();
    }

    #region 状态
    /// <summary>当前背景音乐（静音时仍记录，取消静音后就是它在放）</summary>
    public string CurrentBGM { get; private set; }
    /// <summary>背景音乐从头开始播放的次数</summary>
    public int BGMStartCount { get; private set; }
    public string LastSFX { get; private set; }
    public string LastNPCSound { get; private set; }
    public IList<string> PlayingSFX { get { return playingSFX; } }

    public bool MusicMute
    {
        get { return musicMute; }
        set { musicMute = value; }
    }

    public bool SoundMute
    {
        get { return soundMute; }
        set
        {
            soundMute = value;
            if (soundMute)
            {
                playingSFX.Clear();
            }
        }
    }
    #endregion

    #region 背景音乐
    public void PlayBgmMain()
    {
        PlayBGM(BGM_MAIN, false);
    }

    public void PlayBgmPrebattle(bool restart = true)
    {
        PlayBGM(BGM_PREBATTLE, restart);
    }

    public void PlayBgmAttackCityWar()
    {
        PlayBGM(BGM_ATTACK_CITY_WAR, false);
    }

    private void PlayBGM(string clip, bool restart)
    {
        // The same clip without restart is a no-op, so calling PlayBgmMain twice leaves
        // BGMStartCount at 1, while PlayBgmPrebattle restarts by default and adds 1 on each call.
        if (CurrentBGM == clip && !restart)
        {
            return;
        }
        CurrentBGM = clip;
        BGMStartCount++;
    }
    #endregion

    #region 音效
    public void PlayUISFX(string clip)
    {
        if (soundMute)
        {
            return;
        }
        LastSFX = clip;
        // Duplicates are kept, and StopUISFX removes every entry equal to the clip at once.
        playingSFX.Add(clip);
    }

    public void StopUISFX(string clip)
    {
        playingSFX.RemoveAll(c => c == clip);
    }

    /// <summary>新手引导步骤的语音</summary>
    public void PlayNPCSound(int tutorialId)
    {
        PlayNPCSound(string.Format("sound_npc_tutorial_{0}", tutorialId));
    }

    public void PlayNPCSound(string clip)
    {
        if (soundMute)
        {
            return;
        }
        LastNPCSound = clip;
    }
    #endregion
}

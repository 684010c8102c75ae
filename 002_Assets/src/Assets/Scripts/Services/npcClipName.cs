/// <summary>
/// NPC（小蝉）语音名
/// </summary>
public static class npcClipName
{
    /// <summary>
    /// Each constant's value equals its own name and serves as the clip name.
    /// </summary>
    public const string sound_npc_xiaochan_10 = "sound_npc_xiaochan_10";
    public const string sound_npc_xiaochan_11 = "sound_npc_xiaochan_11";
}

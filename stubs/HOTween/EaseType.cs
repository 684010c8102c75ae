// Stand-in for HOTween's EaseType (the eases the game uses).
namespace Holoville.HOTween
{
    public enum EaseType
    {
        Linear,
        EaseOutSine,
        EaseInOutSine,
        EaseOutCirc,
        EaseInBack,
        /// <summary>HOTween's default ease.</summary>
        EaseOutExpo,
    }
}

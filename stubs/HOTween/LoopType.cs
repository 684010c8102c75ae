// Stand-in for HOTween's LoopType.
namespace Holoville.HOTween
{
    /// <summary>
    /// HOTween's own LoopType also has Incremental, which this stub lacks.
    /// </summary>
    public enum LoopType
    {
        /// <summary>Each loop starts again from the start value.</summary>
        Restart,
        /// <summary>Loops go forward and backward in turn.</summary>
        Yoyo,
    }
}

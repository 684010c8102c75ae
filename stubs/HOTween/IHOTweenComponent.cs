// Stand-in for HOTween's IHOTweenComponent: what a tween callback can read about its tween.
namespace Holoville.HOTween
{
    public interface IHOTweenComponent
    {
        /// <summary>Duration of one loop, delay excluded.</summary>
        float duration { get; }
        /// <summary>Time elapsed in the current loop, delay excluded.</summary>
        float elapsed { get; }
        bool isComplete { get; }
    }
}

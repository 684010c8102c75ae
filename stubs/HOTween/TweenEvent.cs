// Stand-in for HOTween's TweenEvent: passed to OnStart/OnUpdate/OnComplete callbacks that take one.
namespace Holoville.HOTween
{
    public class TweenEvent
    {
        public IHOTweenComponent tween { get; private set; }

        internal TweenEvent(IHOTweenComponent tween)
        {
            this.tween = tween;
        }
    }
}

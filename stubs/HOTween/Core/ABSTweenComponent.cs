// Stand-in for HOTween's ABSTweenComponent: play state shared by tweens (pause, play, kill, completion, times).
namespace Holoville.HOTween.Core
{
    public abstract class ABSTweenComponent : IHOTweenComponent
    {
        public float duration { get; protected set; }
        public float elapsed { get; protected set; }
        public bool isComplete { get; protected set; }
        public bool isPaused { get; protected set; }
        public bool destroyed { get; protected set; }

        public void Play()
        {
            isPaused = false;
        }

        public void Pause()
        {
            isPaused = true;
        }

        /// <summary>Stops the tween for good; the target keeps its current values.</summary>
        public void Kill()
        {
            destroyed = true;
            HOTween.Remove(this);
        }
    }
}

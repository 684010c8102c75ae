// Stand-in for HOTween (Holoville.HOTween): tweens over the engine stand-in's frames.
namespace Holoville.HOTween { }

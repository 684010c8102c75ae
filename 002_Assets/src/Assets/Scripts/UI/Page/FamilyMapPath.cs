/*
 * Holds a HOTween path with a depth and a walk time that defaults to 10.
 */
using Holoville.HOTween;
using Holoville.HOTween.Path;

public class FamilyMapPath
{
    public HOPath hoPath;                // 路径方向
    public int depth;                    // 深度
    public float walkTime = 10;        // 行走时间	
}

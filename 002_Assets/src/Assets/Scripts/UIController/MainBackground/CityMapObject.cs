/*
 * Moves the object along cityMapPath's HOPaths one after another with HOTween, each road taking
 * its roadWalkTime entry, and restarts from road 0 after the last one. It can optionally face
 * along the path, fade in on the first road and out on the last, and flip its x scale when its
 * horizontal direction reverses. Subclasses hook in by overriding WalkStart, WalkUpdate and
 * WalkComplete.
 */
using UnityEngine;
using Holoville.HOTween;
using Holoville.HOTween.Core;
using Holoville.HOTween.Plugins;

public class CityMapObject : MonoBehaviour 
{
    public CityMapPath cityMapPath;
    /// <summary>
    /// Must have the same length as cityMapPath.paths; otherwise Start logs an error and the object
    /// never walks.
    /// </summary>
    public float[] roadWalkTime;  // time for each road
    public bool orientToPath = false;
    public bool fadeInOut = true;   // fade in/out when start/end walk
    public bool autoFlip = false;

    // anim
    protected int roadIndex = 0;
    protected Vector3 prePos;
    protected Vector3 prePosDiff;
    protected Vector3 initScale;

    // Use this for initialization
    protected virtual void Start()
    {
        initScale = transform.localScale;

        if (roadWalkTime.Length == cityMapPath.paths.Length)
        {
            StartWalk();
        }
        else
        {
            Debug.LogError("CityMapObject --- [walkTime array element count should = waypoint array element count]");
        }
    }

    /// <summary>
    /// Restores initScale to undo any flips, and clears prePosDiff so the first update of a loop
    /// cannot trigger a flip.
    /// </summary>
    public void StartWalk()
    {
        roadIndex = 0;
        prePos = transform.localPosition;
        prePosDiff = Vector3.zero;
        transform.localScale = initScale;
        WalkOnRoad(roadIndex);
    }

    /// <summary>
    /// Reads the roadIndex field rather than index; every caller passes roadIndex, so the two
    /// match.
    /// </summary>
    void WalkOnRoad(int index)
    {
        // Moves into the path's parent and onto its start point, so the local-space path tween
        // lines up with the road.
        transform.parent = cityMapPath.paths[roadIndex].transform.parent;
        transform.position = cityMapPath.paths[roadIndex].transform.position;

        PlugVector3Path plugVector3Path = cityMapPath.paths[roadIndex].MakeLocalAbsPlugVector3Path().Is2D(false);

        if (orientToPath == true)
        {
            plugVector3Path = plugVector3Path.OrientToPath();
        }

        HOTween.To(transform, roadWalkTime[roadIndex], new TweenParms()
            .Prop("localPosition", plugVector3Path, true)
            .Ease(EaseType.Linear)
            .OnStart(WalkStart)
            .OnUpdate(WalkUpdate)
            .OnComplete(WalkComplete)
        );
    }

    protected virtual void WalkStart(TweenEvent data)
    {
        prePos = transform.localPosition;

        if (fadeInOut)
        {
            // With only one road, road 0 is also the last, and the fade-in branch wins.
            if (roadIndex == 0)
            {
                TweenAlphaAddon tweenAlphaAddon = TweenAlphaAddon.Begin(gameObject, roadWalkTime[roadIndex], 1);
                tweenAlphaAddon.from = 0;
            }
            else if (roadIndex == cityMapPath.paths.Length - 1)
            {
                TweenAlphaAddon tweenAlphaAddon = TweenAlphaAddon.Begin(gameObject, roadWalkTime[roadIndex], 0);
                tweenAlphaAddon.from = 1;
            }
        }
    }

    protected virtual void WalkUpdate(TweenEvent data)
    {
        Vector3 posDiff = transform.localPosition - prePos;

        if (autoFlip == true)
        {
            // Flips only when the x movement changes sign between updates, giving a negative
            // product; a frame with no x movement never flips.
            bool doFlip = posDiff.x * prePosDiff.x < 0 ? true : false;
            if (doFlip == true)
            {
                Vector3 scale = transform.localScale;
                scale.x = -scale.x;
                transform.localScale = scale;
            }
        }

        prePos = transform.localPosition;
        prePosDiff = posDiff;
    }

    protected virtual void WalkComplete(TweenEvent data)
    {
        // After the last road, StartWalk resets state and begins again at road 0.
        roadIndex++;
        if (roadIndex < cityMapPath.paths.Length)
        {
            WalkOnRoad(roadIndex);
        }
        else
        {
            StartWalk();
        }
    }
}

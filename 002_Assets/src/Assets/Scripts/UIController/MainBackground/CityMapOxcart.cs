/*
 * Path walker that cycles leg frames every 0.3 s and scales itself between roadScales entries road
 * by road. It looks nearer or farther as it moves.
 */
using UnityEngine;
using Holoville.HOTween;
using Holoville.HOTween.Core;
using Holoville.HOTween.Plugins;

public class CityMapOxcart : CityMapObject 
{
    public GameObject[] legs;
    /// <summary>
    /// Needs one more entry than there are paths: road i tweens from roadScales[i] to roadScales[i
    /// + 1].
    /// </summary>
    public Vector3[] roadScales;  // scale.z  = [0]   --->  [1]  --->  [2] ........   scale.z = 1 ui position_z = 0
                                  //          scale.x  = [0]   --->  [1]  --->  [2] ........   scale.x = 1 ui scale = (1, 1, 1)
    int legIndex = 0;
    int animDirection = 1;

    // Use this for initialization
    protected override void Start() 
    {
        base.Start();

        TweenValue tv = gameObject.AddComponent<TweenValue>();
        EventDelegate.Add(tv.onFinished, PlayWalkAnimation);
        // With the wrong count only the leg animation is skipped; the base class still walks the
        // paths.
        if (roadScales.Length == cityMapPath.paths.Length + 1)
        {
            PlayWalkAnimation();
        }
        else
        {
            Debug.LogError("CityMapOxcart --- [scale array element count should = waypoint array element count + 1]");
        }

    }

    // Update is called once per frame
    void Update()
    {
    }

    void PlayWalkAnimation()
    {
        for (int i = 0; i < legs.Length; i++)
        {
            legs[i].SetActive(i == legIndex);
        }
        legIndex += animDirection;
        // The leg index wraps forward; with 2 legs it alternates 0,1,0,1.
        legIndex = legIndex % legs.Length;

        // wait animation
        TweenValue tv = TweenValue.Begin(gameObject, 0.3f, 1);
        tv.from = 0;
    }

    protected override void WalkStart(TweenEvent data)
    {
        base.WalkStart(data);
        // Runs over the same time as the road; for example, road 1 scales from roadScales[1] to
        // roadScales[2].
        TweenScale ts = TweenScale.Begin(gameObject, roadWalkTime[roadIndex], roadScales[roadIndex + 1]);
        ts.from = roadScales[roadIndex];
    }
}

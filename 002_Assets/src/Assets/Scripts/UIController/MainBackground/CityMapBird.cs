/*
 * Path walker from CityMapObject that also flaps its wings by showing one wing object at a time.
 * The TweenValue's onFinished calls PlayWingAnimation again every 0.2 s, so the flapping loops
 * forever.
 */
using UnityEngine;

public class CityMapBird : CityMapObject 
{
    public GameObject[] wings;
    int wingIndex = 0;
    int animDirection = 1;

    // Use this for initialization
    protected override void Start () 
    {
        base.Start();

        TweenValue tv = gameObject.AddComponent<TweenValue>();
        EventDelegate.Add(tv.onFinished, PlayWingAnimation);
        PlayWingAnimation();
    }

    // Update is called once per frame
    void Update () 
    {
    }

    void PlayWingAnimation()
    {
        for (int i = 0; i < wings.Length; i++)
        {
            wings[i].SetActive(i == wingIndex);
        }
        // The index bounces between the ends; with 3 wings it runs 0,1,2,1,0,1,... as the
        // direction flips at 0 and at the last index.
        wingIndex += animDirection;
        if (wingIndex == 0 || wingIndex == wings.Length - 1 )
        {
            animDirection = -animDirection;
        }

        TweenValue tv = TweenValue.Begin(gameObject, 0.2f, 1);
        tv.from = 0;
    }
}

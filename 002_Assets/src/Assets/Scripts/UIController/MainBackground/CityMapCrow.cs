/*
 * Crow that stays in place and cycles its wing and eye frames every 0.5 s. It loops by having the
 * TweenValue's onFinished call PlayFlyAnimation again.
 */
using UnityEngine;

public class CityMapCrow : MonoBehaviour 
{
    public GameObject[] wings;
    public GameObject[] eyes;

    int wingIndex = 0;
    int eyeIndex = 0;

    int wingAnimDirection = 1;
    int eyeAnimDirection = 1;

    // Use this for initialization
    void Start()
    {
        TweenValue tv = gameObject.AddComponent<TweenValue>();
        EventDelegate.Add(tv.onFinished, PlayFlyAnimation);
        PlayFlyAnimation();
    }

    // Update is called once per frame
    void Update() 
    {
    }

    void PlayFlyAnimation()  // wing & eye
    {
        for (int i = 0; i < wings.Length; i++)
        {
            wings[i].SetActive(i == wingIndex);
        }
        wingIndex += wingAnimDirection;
        // The modulo wraps forward, so 3 wings run 0,1,2,0. Wings and eyes advance independently,
        // so with different counts their frames drift apart.
        wingIndex = wingIndex % wings.Length;

        for (int i = 0; i < eyes.Length; i++)
        {
            eyes[i].SetActive(i == eyeIndex);
        }
        eyeIndex += eyeAnimDirection;
        eyeIndex = eyeIndex % eyes.Length;

        // wait animation
        TweenValue tv = TweenValue.Begin(gameObject, 0.5f, 1);
        tv.from = 0;
    }
}

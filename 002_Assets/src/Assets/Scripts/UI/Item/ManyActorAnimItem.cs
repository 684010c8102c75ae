/*
 * Cycles through spriteNames on two sets of sprites at a fixed frame rate. The dynamicSprites set
 * gets its atlas from the faction dynamic atlas at Start. Each frame change sets the same sprite
 * name on every sprite in both arrays and resizes it to native size.
 */
using UnityEngine;
using GOLib.Tool;

/// <summary>
/// 使用动态图集的多帧精灵动画.
/// </summary>
public class ManyActorAnimItem : MonoBehaviour
{
    public UISprite[] dynamicSprites;

    public UISprite[] sprites;

	public string[] spriteNames;
	
	private int index;
	
	public int frame = 15;
	
	private float deltaT;
	
	private float interval;

    // Use this for initialization
    void Start()
    {
        // Only dynamicSprites are handed to the dynamic atlas provider; the plain sprites keep
        // their own atlas.
        DynamicAtlasProvider.Instance.ProvideAtlasForPrefab(DynamicAtlasEnum.Faction, this.gameObject, dynamicSprites, null);

        deltaT = 0f;

        // A frame rate of 0 or less falls back to 10, giving an interval of 0.1 seconds; the
        // default 15 gives about 0.067 seconds.
        if (frame <= 0)
        {
            frame = 10;
        }
        interval = 1f / frame;
    }

    // Update is called once per frame
    void Update()
    {
        deltaT += Time.deltaTime;
        if (deltaT >= interval)
        {
            // The accumulator resets to zero rather than subtracting the interval, so at most one
            // frame advances per Update and leftover time is dropped.
            deltaT = 0f;
            index++;
            // After the last name the index wraps to 0. Since the index advances before use, the
            // first change shows index 1.
            if (index >= spriteNames.Length)
            {
                index = 0;
            }
            if(sprites != null)
            {
                foreach (UISprite item in sprites)
                {
                    item.spriteName = spriteNames[index];
                    item.MakePixelPerfect();
                }
            }
            if (dynamicSprites != null)
            {
                foreach (UISprite item in dynamicSprites)
                {
                    item.spriteName = spriteNames[index];
                    item.MakePixelPerfect();
                }
            }

        }
    }
}

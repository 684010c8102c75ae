/*
 * Editor helper, run from the component's context menu, that fills a sprite provider's
 * DynamicSprites array. It first finds the component on providerObject that implements
 * IDynamicSpritesProvider. It then gathers every UISprite under providerObject that uses
 * targetAtlas, including inactive ones. The search runs again on each Attach, so a provider added
 * or removed since the last run is picked up.
 */
using UnityEngine;
using System.Collections.Generic;

public class DynamicSpritesAttacher : MonoBehaviour
{
    public UIAtlas targetAtlas;
    public GameObject providerObject;
    private IDynamicSpritesProvider mProvider;

    public DynamicSpritesAttacher()
    {

    }

    /// <summary>
    /// Resets mProvider to null first, so a failed search never leaves an earlier provider in
    /// place. Only the first component that implements the interface is used.
    /// </summary>
    void SearchIDynamicSpritesProvider()
    {
        mProvider = null;

        if (providerObject == null)
            return;

        MonoBehaviour[] mbs = providerObject.GetComponents<MonoBehaviour>();

        if (mbs != null)
        {
            for (int i = 0; i < mbs.Length; i++)
            {
                if (mbs[i] is IDynamicSpritesProvider)
                {
                    mProvider = mbs[i] as IDynamicSpritesProvider;
                    Debug.LogWarning("search success, IDynamicSpritesProvider found");
                    break;
                }
            }
        }
    }

    [ContextMenu("Start Attach")]
    public void Attach()
    {
        SearchIDynamicSpritesProvider();

        if (targetAtlas == null)
        {
            Debug.LogWarning("no target atlas, break");
            return;
        }

        if (mProvider == null)
        {
            Debug.LogWarning("no provider, break");
            return;
        }

        Debug.LogWarning("Attach Start");
        List<UISprite> sprites = new List<UISprite>();

        // search UISprite

        GameObject go = providerObject as GameObject;
        // Passing true includes inactive children, and providerObject's own UISprite if it has
        // one.
        UISprite[] uiSprites = go.GetComponentsInChildren<UISprite>(true);
        for (int i = 0; i < uiSprites.Length; i++)
        {
            if (uiSprites[i].atlas == targetAtlas)
            {
                sprites.Add(uiSprites[i]);
            }
        }

        // Replaces the whole array, sized to the match count. If no sprite uses targetAtlas, the
        // provider gets an empty array.
        mProvider.DynamicSprites = new UISprite[sprites.Count];
        for (int i = 0; i < sprites.Count; i++)
        {
            mProvider.DynamicSprites[i] = sprites[i];
        }

        Debug.LogWarning(string.Format("Attach End, {0} Sprites found", sprites.Count));
    }
}

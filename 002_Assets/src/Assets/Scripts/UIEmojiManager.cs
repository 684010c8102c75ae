/*
 * Keeps a pool of NGUI sprites under one manager object, which is found in the scene or created on
 * first use, and maps emoji codes to sprite names in a resource atlas. Callers take a sprite
 * through RequestSprite and return it through RecycleSprite, which hides it and reparents it under
 * the manager. The static hasDestroyed flag, set once the manager is destroyed, stops creation of
 * a new manager, new sprites and atlas loading. The atlas is loaded at most once into a static
 * field shared by all calls.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Emoji manager
/// Use for creating and managing emoji.
/// </summary>
public class UIEmojiManager : MonoBehaviour
{
    private static UIEmojiManager instance;
    private static bool hasDestroyed = false;
    private static UIAtlas mAtlas;
    private List<UISprite> mRecycledSpriteList = new List<UISprite>();

    public static UIEmojiManager Instance
    {
        get
        {
            if (instance == null)
            {
                // Reuses a manager already in the scene before creating one; after destruction
                // this getter can return null.
                instance = GameObject.FindObjectOfType(typeof(UIEmojiManager)) as UIEmojiManager;
                if (instance == null && !hasDestroyed)
                {
                    instance = new GameObject("UIEmojiManager").AddComponent<UIEmojiManager>();
                }
            }
            return instance;
        }
    }

    void Start()
    {
        // Deactivating the manager's object keeps the pooled sprites under it hidden.
        this.gameObject.SetActive(false);
        if (!hasDestroyed &&  mRecycledSpriteList.Count < 5)
        {
            // Starting at Count - 1 means an empty list yields eleven sprites, with i running from
            // -1 to 9.
            for (int i = mRecycledSpriteList.Count - 1; i < 10; ++i)
            {
                UISprite sp = NGUITools.AddWidget<UISprite>(this.gameObject);
                sp.name = "_emoji";
                mRecycledSpriteList.Add(sp);
            }
        }

    }

    public void Init()
    {
    }

    void OnDestroy()
    {
        hasDestroyed = true;
    }

    public static UISprite RequestSprite()
    {
        return Instance.GetAvailableSprite();
    }

    private UISprite GetAvailableSprite()
    {
        UISprite sp = null;
        if (mRecycledSpriteList.Count > 0)
        {
            // Takes from the end so the removal does not shift the list.
            sp = mRecycledSpriteList[mRecycledSpriteList.Count - 1];
            mRecycledSpriteList.RemoveAt(mRecycledSpriteList.Count - 1);
        }
        else if (!hasDestroyed)
        {
            sp = NGUITools.AddWidget<UISprite>(this.gameObject);
            sp.name = "_emoji";
        }
        return sp;
    }

    public static void RecycleSprite(UISprite sp)
    {
        UIEmojiManager.Instance.RecycledUnusedSprite(sp);
    }

    private void RecycledUnusedSprite(UISprite sp)
    {
        if (sp != null)
        {
            sp.gameObject.SetActive(false);
            sp.transform.parent = this.transform;
            mRecycledSpriteList.Add(sp);
        }
    }

    public static void TranslateEmojiCode(int emojiCode, int emojiLevel, out string spriteName, out UIAtlas atlas)
    {
        if (emojiLevel >= 0)
        {
            if (mAtlas == null && !hasDestroyed)
            {
                mAtlas = Resources.Load<UIAtlas>("Atlas/Resource");
            }
            // The format pads to at least four digits: code 7 gives resource_0007, and 12345 gives
            // resource_12345.
            spriteName = string.Format("resource_{0:#0000}", emojiCode);
            atlas = mAtlas;
        }
        else {
            if (mAtlas == null && !hasDestroyed)
            {
                mAtlas = Resources.Load<UIAtlas>("Atlas/Resource");
            }
            // Negative levels ignore the code and map to the fixed name resource_1000.
            spriteName = string.Format("resource_{0}", 1000);
            atlas = mAtlas;
        }
    }
}

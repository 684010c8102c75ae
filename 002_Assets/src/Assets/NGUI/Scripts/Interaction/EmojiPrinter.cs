/*
 * Places UISprite children over the glyph quads that a label reserves for emoji codes. Each fill
 * begins with FreeAllSprites, which rewinds the used-sprite cursor and clears the recorded
 * corners. Each emoji met while printing then calls RecordNewEmoji, which takes the next pooled
 * sprite or requests a new one and sets its atlas and sprite name. After the label shifts its
 * vertices, ApplyVertsOffset recopies the corners and PrintEmoji sizes and places the sprites.
 * Sprites left beyond the cursor are released the next time the panel reports a geometry update.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class EmojiPrinter
{
	private UILabelWithEmoji mLabel;
	private UIPanel mPanel;
	private bool mNeedRecycle = false;
	/// <summary>
	/// Pooled sprites: entries up to mUsedIndex belong to the current fill, and later ones are left
	/// over from an earlier fill until RecycleUnusedSprites runs.
	/// </summary>
	private List<UISprite> mUsedEmojiSpriteList = new List<UISprite>();
	/// <summary>
	/// Four corners per emoji in record order, so emoji i owns entries 4*i to 4*i+3.
	/// </summary>
	private BetterList<Vector3> mSpriteVertsList = new BetterList<Vector3>();
	/// <summary>
	/// For each emoji, the quad index into the label's vertex list that its corners are copied
	/// from.
	/// </summary>
	private List<int> mVertsIndexList = new List<int>();
	/// <summary>
	/// -1 means no pooled sprite is in use for the current fill.
	/// </summary>
	private int mUsedIndex = -1;
	private int mEmojiLevel = 0;

	public EmojiPrinter(UILabelWithEmoji whichLabel)
	{
		mLabel = whichLabel;
		// Inactive children are included, so "_emoji" sprites already under the label are reused
		// instead of duplicated.
		UISprite[] childSprites = mLabel.GetComponentsInChildren<UISprite>(true);
		if(childSprites != null && childSprites.Length > 0)
		{
			for(int i = 0; i < childSprites.Length; i++)
			{
				if(childSprites[i].name == "_emoji")
				{
					mUsedEmojiSpriteList.Add(childSprites[i]);
				}
			}
		}
	}
	
	public BetterList<Vector3> SpriteVertsList
	{
		get
		{
			return mSpriteVertsList;
		}
	}
	
	public int EmojiLevel
	{
		get
		{
			return mEmojiLevel;
		}
		
		set
		{
			mEmojiLevel = value;
		}
	}

	/// <summary>
	/// Editor pool: returns an inactive "_emoji" child if there is one, otherwise adds a new widget
	/// under the label.
	/// </summary>
	UISprite RequestSpriteInEditor()
	{
		UISprite[] childSprites = mLabel.GetComponentsInChildren<UISprite>(true);
		if(childSprites != null && childSprites.Length > 0)
		{
			for(int i = 0; i < childSprites.Length; i++)
			{
				if(!childSprites[i].gameObject.activeSelf && childSprites[i].name == "_emoji")
				{
					return childSprites[i];
				}
			}
		}
		
		UISprite newSprite = NGUITools.AddWidget<UISprite>(mLabel.gameObject);
		newSprite.name = "_emoji";
		return newSprite;
	}

	void RecycleSpriteInEditor(UISprite sp)
	{
		if(sp != null)
		{
			sp.gameObject.SetActive(false);
			GameObject.DestroyImmediate(sp.gameObject);
		}
	}
	
	public void RecordNewEmoji(int emojiCode, Vector2 v1, Vector2 v2, Vector2 v3, Vector2 v4, int vertsIndex)
	{
		mNeedRecycle = true;
		// Reuse the next pooled sprite while one is left; with 3 pooled and mUsedIndex at 2 the
		// pool is exhausted, so a new sprite is obtained and appended at index 3.
		if(mUsedIndex < mUsedEmojiSpriteList.Count - 1)
		{
			mUsedIndex++;
		}
		else
		{
			UISprite oneNewSprite = null;
			if(Application.isPlaying)
				oneNewSprite = UIEmojiManager.RequestSprite();
			else
				oneNewSprite = RequestSpriteInEditor();
			mUsedIndex++;
			mUsedEmojiSpriteList.Add(oneNewSprite);
		}
		
		// Reparenting and resetting scale puts a sprite obtained from the manager under this label
		// at unit scale.
		mUsedEmojiSpriteList[mUsedIndex].transform.parent = mLabel.transform;
		mUsedEmojiSpriteList[mUsedIndex].transform.localScale = Vector3.one;
		string emojiId;
		UIAtlas atlas = null;
		// The sprite name and atlas are chosen from both the code and the current level.
		UIEmojiManager.TranslateEmojiCode(emojiCode, mEmojiLevel, out emojiId, out atlas);
		mUsedEmojiSpriteList[mUsedIndex].atlas = atlas;
		mUsedEmojiSpriteList[mUsedIndex].spriteName = emojiId;
		mSpriteVertsList.Add(v1);
		mSpriteVertsList.Add(v2);
		mSpriteVertsList.Add(v3);
		mSpriteVertsList.Add(v4);
		mVertsIndexList.Add(vertsIndex);
	}
	
	public void ApplyVertsOffset(BetterList<Vector3> verts)
	{
		for(int i = 0; i < mVertsIndexList.Count; i++)
		{
			// Quad q starts at verts index q*4; for example quad 5 gives entries 20 to 23, copied
			// into this emoji's slots 4*i to 4*i+3.
			mSpriteVertsList.buffer[i * 4] = verts.buffer[mVertsIndexList[i] * 4];
			mSpriteVertsList.buffer[i * 4 + 1] = verts.buffer[mVertsIndexList[i] * 4 + 1];
			mSpriteVertsList.buffer[i * 4 + 2] = verts.buffer[mVertsIndexList[i] * 4 + 2];
			mSpriteVertsList.buffer[i * 4 + 3] = verts.buffer[mVertsIndexList[i] * 4 + 3];
		}
	}
	
	public void RecycleUnusedSprites()
	{
		// The flag limits this to one pass per fill, although the panel raises the event on every
		// geometry update.
		if(mNeedRecycle == true)
		{
			mNeedRecycle = false;
			// Sprites past mUsedIndex were not used in this fill; they go back to the manager at
			// runtime or are destroyed in the editor, then are removed from the pool.
			for(int i = mUsedIndex + 1; i < mUsedEmojiSpriteList.Count; i++)
			{
				if(Application.isPlaying)
					UIEmojiManager.RecycleSprite(mUsedEmojiSpriteList[i]);
				else
					RecycleSpriteInEditor(mUsedEmojiSpriteList[i]);
			}
			if(mUsedIndex < mUsedEmojiSpriteList.Count - 1)
			{
				mUsedEmojiSpriteList.RemoveRange(mUsedIndex + 1, mUsedEmojiSpriteList.Count - mUsedIndex - 1);
			}
		}
	}
	
	public void FreeAllSprites()
	{
		mUsedIndex = -1;
		mSpriteVertsList.Clear();
		mVertsIndexList.Clear();
		mNeedRecycle = true;
		// The handler is moved only when the label's panel changes, so it stays subscribed to the
		// current panel alone.
		if(mPanel != mLabel.panel)
		{
			if(mPanel != null)
			{
				mPanel.onGeometryUpdated -= RecycleUnusedSprites;
			}
			mPanel = mLabel.panel;
			if(mPanel != null)
			{
				mPanel.onGeometryUpdated += RecycleUnusedSprites;
			}
		}
	}
	
	public void PrintEmoji()
	{
		for(int i = 0; i <= mUsedIndex; i++)
		{
			// Corners 0 and 2 are treated as opposite corners; the sprite is centred between them
			// and takes the horizontal span as its width.
			float left = mSpriteVertsList.buffer[4 * i].x;
			float right = mSpriteVertsList.buffer[4 * i + 2].x;
			float bottom = mSpriteVertsList.buffer[4 * i].y;
			float top = mSpriteVertsList.buffer[4 * i + 2].y;
			
			mUsedEmojiSpriteList[i].transform.localPosition = new Vector3((left + right) / 2f, (bottom + top) / 2f, 0f);
			mUsedEmojiSpriteList[i].width = Convert.ToInt32(Mathf.Abs(left - right));
			UISpriteData spData = mUsedEmojiSpriteList[i].GetAtlasSprite();
			if(spData != null)
			{
				// Height keeps the atlas sprite's aspect ratio using integer division: a 32x24
				// sprite at width 20 gets 24*20/32 = 15.
				mUsedEmojiSpriteList[i].height = spData.height * mUsedEmojiSpriteList[i].width / spData.width;
			}
			else
			{
				mUsedEmojiSpriteList[i].height = mUsedEmojiSpriteList[i].width;
			}
			mUsedEmojiSpriteList[i].depth = mLabel.EmojiDepth;
			// Deactivating and then reactivating makes the sprite go through disable and enable
			// even if it was already active.
			mUsedEmojiSpriteList[i].gameObject.SetActive(false);
			mUsedEmojiSpriteList[i].gameObject.SetActive(true);
		}
	}
}

/*
 * A UILabel whose fill also drives an EmojiPrinter, so emoji codes in the text appear as separate
 * sprites that follow the label's alignment and use its emoji depth. Changing any emoji setting
 * flags the label for processing. SyncExtraInfoToNGUIText pushes the enable flag to NGUIText and
 * the level to the printer.
 */
using UnityEngine;

[ExecuteInEditMode]
[AddComponentMenu("NGUI/UI/NGUI Label With Emoji")]
public class UILabelWithEmoji : UILabel
{
	private EmojiPrinter mEmojiPrinter;
	[HideInInspector][SerializeField]private int mEmojiLevel = 0;
	[SerializeField][HideInInspector]private bool mEnableEmoji = true;
	/// <summary>
	/// Depth assigned to every emoji sprite in PrintEmoji.
	/// </summary>
	[HideInInspector][SerializeField]private int mEmojiDepth = 15;
	
	public bool supportEmoji
	{
		get
		{
			return mEnableEmoji;
		}
		
		set
		{
			if(mEnableEmoji != value)
			{
				mEnableEmoji = value;
				// Flags the label as needing processing so the new value takes effect.
				shouldBeProcessed = true;
			}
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
			if(mEmojiLevel != value)
			{
				mEmojiLevel = value;
				shouldBeProcessed = true;
			}
		}
	}
	
	public int EmojiDepth
	{
		get
		{
			return mEmojiDepth;
		}
		set
		{
			if(mEmojiDepth != value)
			{
				mEmojiDepth = value;
				shouldBeProcessed = true;
			}
		}
	}
	
	/// <summary>
	/// Created lazily on the first fill; the level set here is refreshed later by
	/// SyncExtraInfoToNGUIText.
	/// </summary>
	void InitEmojiSprites()
	{
		if(mEmojiPrinter == null)
		{
			mEmojiPrinter = new EmojiPrinter(this);
			mEmojiPrinter.EmojiLevel = mEmojiLevel;
		}
	}
	
	public override void OnFill (BetterList<Vector3> verts, BetterList<Vector2> uvs, BetterList<Color32> cols)
	{
		if (!isValid) return;
		
		InitEmojiSprites();

		int start = verts.size;
		
		Color col = color;
		col.a = finalAlpha;
		
		if (mFont != null && mFont.premultipliedAlphaShader) col = NGUITools.ApplyPMA(col);
		
		if (QualitySettings.activeColorSpace == ColorSpace.Linear)
		{
			col.r = Mathf.GammaToLinearSpace(col.r);
			col.g = Mathf.GammaToLinearSpace(col.g);
			col.b = Mathf.GammaToLinearSpace(col.b);
		}

		string txt = processedText;
		int oldVertCount = verts.size;
		
		UpdateNGUIText();
		
		NGUIText.tint = col;
		// Must come before printing: it rewinds the sprite cursor and clears the recorded corners,
		// so this fill's emojis are recorded from index 0.
		mEmojiPrinter.FreeAllSprites();
		NGUIText.PrintWithEmoji(txt, verts, uvs, cols, transform, mEmojiPrinter);
		
		// Reset the text object as we won't need it anymore
		NGUIText.bitmapFont = null;
		NGUIText.dynamicFont = null;
		
		// ApplyOffset shifts the new vertices for alignment, and the emoji corners are recopied
		// afterwards so the sprites follow the shifted quads.
		Vector2 effect = ApplyOffset(verts, oldVertCount);
		
		mEmojiPrinter.ApplyVertsOffset(verts);
		// Runs before the packed-font early return and before any shadow copies are appended, so
		// emoji placement does not depend on the font shader or the effect style.
		mEmojiPrinter.PrintEmoji();
		
		// Dynamic fonts may need additional attention as they may contain multiple atlases
		if (mFont != null && mFont.packedFontShader) return;
		
		if (effectStyle != Effect.None)
		{
			int end = verts.size;

			// The effect distance replaces the value returned by ApplyOffset.
			effect.x = mEffectDistance.x;
			effect.y = mEffectDistance.y;

			ApplyShadow(verts, uvs, cols, start, end, effect.x, -effect.y);

			if (effectStyle == Effect.Outline || effectStyle == Effect.Outline8)
			{
				// Each following pass covers the range from the previous end to the current vertex
				// count.
				start = end;
				end = verts.size;
				ApplyShadow(verts, uvs, cols, start, end, -effect.x, effect.y);

				start = end;
				end = verts.size;
				ApplyShadow(verts, uvs, cols, start, end, effect.x, effect.y);

				start = end;
				end = verts.size;
				ApplyShadow(verts, uvs, cols, start, end, -effect.x, -effect.y);

				if (effectStyle == Effect.Outline8)
				{
					start = end;
					end = verts.size;
					ApplyShadow(verts, uvs, cols, start, end, -effect.x, 0f);

					start = end;
					end = verts.size;
					ApplyShadow(verts, uvs, cols, start, end, effect.x, 0f);

					start = end;
					end = verts.size;
					ApplyShadow(verts, uvs, cols, start, end, 0f, effect.y);

					start = end;
					end = verts.size;
					ApplyShadow(verts, uvs, cols, start, end, 0f, -effect.y);
				}
			}
		}
		
		if (onPostFill != null)
			onPostFill(this, start, verts, uvs, cols);
	}

	protected override void SyncExtraInfoToNGUIText()
	{
		NGUIText.enableEmoji = mEnableEmoji;

		// The printer exists only after the first fill, hence the null check.
		if(mEmojiPrinter != null)
		{
			mEmojiPrinter.EmojiLevel = mEmojiLevel;
		}
	}
}

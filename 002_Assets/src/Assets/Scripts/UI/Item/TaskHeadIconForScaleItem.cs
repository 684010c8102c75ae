/*
 * Fits a task head icon into a fixed length along one axis while keeping its aspect ratio. An
 * atlas name is drawn with iconSprite and a hero image with iconTexture.
 */
using UnityEngine;

public class TaskHeadIconForScaleItem : MonoBehaviour {
	
	public UISprite iconSprite;
	public UITexture iconTexture;
	
	public bool baseOnWidth;
	private int originalLength;
	private bool isInited;
	
	/// <summary>
	/// Records iconSprite's width or height only on the first call, so later resizes keep the first
	/// length as the reference.
	/// </summary>
	private void Init()
	{
		if(!this.isInited)
		{
			if(this.baseOnWidth)
			{
				this.originalLength = this.iconSprite.width;
			}
			else
			{
				this.originalLength = this.iconSprite.height;
			}
			
			this.isInited = true;
		}
	}
	
	public void Reset(string spriteName,UIAtlas atlas)
	{
		this.Init();
		
		int width = 1;
		int height = 1;
		UIWidget widget;
		if(atlas!=null)
		{
			this.iconSprite.gameObject.SetActive(true);
		    this.iconTexture.gameObject.SetActive(false);
			
			this.iconSprite.atlas = atlas;
			this.iconSprite.spriteName = spriteName;
			
			if(this.iconSprite.GetAtlasSprite()!=null)
			{
				width = this.iconSprite.GetAtlasSprite().width;
				height = this.iconSprite.GetAtlasSprite().height;
			}
			
			widget = this.iconSprite;
		}
		else
		{
			this.iconSprite.gameObject.SetActive(false);
		    this.iconTexture.gameObject.SetActive(true);
			
			ArtResManager.LoadHeroImage(spriteName,this.iconTexture,false,1.0f);
			
			// Texture images are treated as square, so both sides end up equal to the reference
			// length.
			width = this.originalLength;
			height = this.originalLength;
			
			widget = this.iconTexture;
		}
		
		// With baseOnWidth, a length of 100 and a 200x300 atlas sprite give width 100 and height
		// 150. A missing atlas sprite keeps 1x1, which gives a square.
		if(this.baseOnWidth)
		{
			widget.width = this.originalLength;
			widget.height = System.Convert.ToInt32(height * this.originalLength/System.Convert.ToSingle(width));
		}
		else
		{
			widget.height = this.originalLength;
			widget.width = System.Convert.ToInt32(width * this.originalLength/System.Convert.ToSingle(height));
		}
	}
}

/*
 * Shows a resource icon with a rate; setting VassalResource or Rate redraws that part at once, and
 * the rate gets a leading plus, so 5 becomes "+5".
 */
using UnityEngine;

public class VassalResourceRateItem : MonoBehaviour {

	public UISprite resourceSprite;
	public UILabel rateLabel;
	
	private Resource vassalResource;
	public Resource VassalResource
	{
		get{return vassalResource;}
		set{
			vassalResource = value;
			UpdateResourceSprite();
		}
	}
	
	private int rate;
	public int Rate
	{
		get{return rate;}
		set{
			rate = value;
			UpdateRate();
		}
	}
	
	private void UpdateResourceSprite()
	{
		resourceSprite.spriteName = VassalResource.SpriteNameText;
		resourceSprite.MakePixelPerfect();
	}

	private void UpdateRate()
	{
		rateLabel.text = "+"+Rate.ToString();
	}
	
}

/*
 * Shows a VIP level as a digit sprite named digit_{level}, so 3 uses "digit_3", beside a VIP
 * sprite; a negative level leaves every part hidden, and wholeSprite is always hidden here.
 */
using UnityEngine;

// 代表vip等级的挂件
public class VipItem : MonoBehaviour 
{
	public UISprite digitSprite;
	public UISprite vipSprite;
	public UISprite wholeSprite;
	
	private int vipLevel;
	public int VipLevel 
	{
		get { return vipLevel; }
		set 
		{
			vipLevel = value;
			UpdateVipLevel();
		}
	}
	
	private void UpdateVipLevel()
	{
		// default 是空, 还没得到vip等级，就只空着。
		digitSprite.gameObject.SetActive(false);
		vipSprite.gameObject.SetActive(false);
		wholeSprite.gameObject.SetActive(false);
		
		if(vipLevel < 0)
		{
			// just do nothing, still default.
		}
		else
		{
			digitSprite.gameObject.SetActive(true);
			vipSprite.gameObject.SetActive(true);
			digitSprite.spriteName = string.Format("digit_{0}", vipLevel);
			digitSprite.MakePixelPerfect();
		}
	}
}

/*
 * Marks one event slot. Reset shows or hides the object sprite and copies another sprite's name
 * and size into it. FinishEvent shows the done mark only for a slot that was reset as active.
 */
using UnityEngine;

public class TeamEventObject : MonoBehaviour {
	public UISprite objectSprite;
	public UISprite doneSprite;
	
	// 成员变量
	private bool mHasEvent = false;
	
	// 成员方法
	// 初始化
	public void Reset(bool isActive, UISprite sprite)
	{
		mHasEvent = isActive;
		doneSprite.gameObject.SetActive(false);
		objectSprite.gameObject.SetActive(isActive);
		if( sprite != null )
		{
			objectSprite.spriteName = sprite.spriteName;
			objectSprite.width = sprite.width;
			objectSprite.height = sprite.height;
		}
	}
	
	// 更新
	public void FinishEvent()
	{
		doneSprite.gameObject.SetActive(true && mHasEvent);
	}
}

/*
 * A selectable area button. Setting AreaId writes the id followed by localized "area" text into
 * the label. Clicking makes this item the single static current item: the previous item's
 * foreground highlight is hidden and this one's is shown before the click event is raised.
 */
using UnityEngine;
using System;
public class AreaItem : MonoBehaviour {
	#region .:::Member::.
	#region Const
	#endregion

	#region Event

	public Action<AreaItem> Event_AreaButtonOnClick;
	#endregion
	
	public static AreaItem currentAreaItem;
	
	#region Labels
	public UILabel areaName;
	#endregion

	#region AreaStatus
	[HideInInspector]
	public int areaId;
	#endregion

	#region UI
	public GameObject foreground;
	public UISprite[] sprites;
	#endregion
	#endregion

	#region .:::Method::.
	void Start () {
		
	}
	public int AreaId{
		set{
			areaId=value;
			areaName.text=string.Format("{0}{1}",areaId,TextManager.GetText("area"));
		}
		get{
			return areaId;
		}
	}
	public string AreaName{
		set{
			areaName.text=value;
		}
		get{
			return areaName.text;
		}
	}
	/// <summary>
	/// The previously selected item is always deselected first, so at most one foreground is
	/// active. Assigning null clears the highlight entirely.
	/// </summary>
	public static AreaItem CurrentAreaItem{
		set{
			if(currentAreaItem!=null){
				currentAreaItem.foreground.SetActive(false);
			}
			currentAreaItem=value;
			if(currentAreaItem!=null){
				currentAreaItem.foreground.SetActive(true);
			}
		}
		get{
			return currentAreaItem;
		}
	}
	#region .:::Private::.
	/// <summary>
	/// The press sound plays on every click, but selection and the event happen only when a handler
	/// is attached.
	/// </summary>
	public void OnClick(){
		SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
		
		if(Event_AreaButtonOnClick!=null){
			CurrentAreaItem=this;
			Event_AreaButtonOnClick(this);
		}
		
	}
	#endregion
	
	#endregion


}

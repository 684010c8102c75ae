/*
 * Tutorial marker that starts hidden. When shown, it lifts highlightItem above other UI by giving
 * it a UIPanel at depth 981. Show either adds that panel or saves the existing panel's depth, and
 * Hide restores the saved depth or destroys the added panel. After each switch, every child UIRect
 * is told its parent changed so it re-finds its panel.
 */
using UnityEngine;

public class TutorialIndicator : MonoBehaviour {
	public int index;
	public GameObject highlightItem;
	
	private bool activeSetByOtherPlace = false;

	private bool alreayPanel;

	private bool panelPrepared;

	private int originPanelDepth;

	void Awake ()
	{
		if(!activeSetByOtherPlace) {
			gameObject.SetActive(false);
		}
	}
	
	void Start () {
	
		name = string.Format("{0}.IndicatorItem", index);
	}
	
	void Update () {
	}
	
	public void Show()
	{
		// The flag is set before activation because activating an object that has not yet awoken
		// runs Awake, which would otherwise hide it again.
		activeSetByOtherPlace = true;
		gameObject.SetActive(true);
		panelPrepared = true;
		
		if( highlightItem != null )
		{
			UIPanel panel = highlightItem.GetComponent<UIPanel>();
			if( panel == null )
			{
				alreayPanel = false;
				panel = highlightItem.AddComponent<UIPanel>();
				panel.depth = 981;
			}
			else{
				alreayPanel = true;
				originPanelDepth = panel.depth;
				panel.depth = 981;
			}
			
			UIRect[] children = highlightItem.GetComponentsInChildren<UIRect>(true);
			foreach(UIRect widget in children)
			{
				widget.ParentHasChanged();
			}
		}
	}
	
	public void Hide()
	{
		activeSetByOtherPlace = true;
		gameObject.SetActive(false);
		
		if( highlightItem != null )
		{
			UIPanel panel = highlightItem.GetComponent<UIPanel>();


			if(alreayPanel) {
				
				panel.depth = originPanelDepth;
			} else if(panelPrepared) {
				
				DestroyImmediate(panel);			
			}
			
			UIRect[] children = highlightItem.GetComponentsInChildren<UIRect>(true);
			foreach(UIRect widget in children)
			{
				widget.ParentHasChanged();
			}
		}
	}
}

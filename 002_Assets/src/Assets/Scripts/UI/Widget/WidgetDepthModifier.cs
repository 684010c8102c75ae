/*
 * From the context menu, adds addDepth to every child widget's depth, inactive ones included; 5
 * applied twice gives +10.
 */
using UnityEngine;

public class WidgetDepthModifier : MonoBehaviour {
	
	public int addDepth;
	
	[ContextMenu("Apply Depth")]
	public void ApplyDepth()
	{
		SetDepth(addDepth);
	}
	
	private void SetDepth(int amount)
	{
		foreach(UIWidget widget in this.GetComponentsInChildren<UIWidget>(true))
		{
			widget.depth += amount;
		}
	}
}

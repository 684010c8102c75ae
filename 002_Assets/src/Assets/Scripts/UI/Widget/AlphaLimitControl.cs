/*
 * Holds a list of UI widgets set in the inspector.
 */
using UnityEngine;
using System.Collections.Generic;

public class AlphaLimitControl : MonoBehaviour {
	
	public List<UIWidget> widgetList = new List<UIWidget>();
}

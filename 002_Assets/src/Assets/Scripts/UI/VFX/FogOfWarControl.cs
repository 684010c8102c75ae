/*
 * Holds the player character and the fog mesh renderers for other components to use.
 */
using UnityEngine;
using System.Collections.Generic;

public class FogOfWarControl : MonoBehaviour {
	
	// 相对于主角的位置，设一下。以便根据主角修改雾的位置。
	[HideInInspector]
	public Character player;
	
	public List <MeshRenderer> fogOfWarMeshRenderers;
}

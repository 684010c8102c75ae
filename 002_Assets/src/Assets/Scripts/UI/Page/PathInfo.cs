/*
 * Holds per-path settings: a walker depth and a walk time, defaulting to 20.
 */
using UnityEngine;

public class PathInfo : MonoBehaviour
{
	
	public int walkerDepth;
	public float walkTime = 20f;
	
}

/*
 * Shifts the depth of every child UISprite by the change in RootDepth, keeping their relative
 * order; AnimLayerCount counts those sprites.
 */
using UnityEngine;
public class AnimDepth : MonoBehaviour {
	private int rootDepth=0;
	public int RootDepth{
		set{
			UISprite[] children=gameObject.GetComponentsInChildren<UISprite>();
			foreach(UISprite spr in children){
				spr.depth+=(value-rootDepth);
			}
			rootDepth=value;
		}
	}
	public int AnimLayerCount{
		get{
			return gameObject.GetComponentsInChildren<UISprite>().Length;
		}
	}
	public void Start(){
	}
}

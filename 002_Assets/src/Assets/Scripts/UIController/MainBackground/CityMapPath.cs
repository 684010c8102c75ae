using UnityEngine;
using Holoville.HOTween;
using Holoville.HOTween.Core;
using Holoville.HOTween.Path;
using Holoville.HOTween.Plugins;

public class CityMapPath : MonoBehaviour 
{
    /// <summary>
    /// Roads in walking order. CityMapObject walks paths[0] first and loops after the last.
    /// </summary>
    public HOPath[] paths;

	// Use this for initialization
	void Start () 
    {
        
    }
	
	// Update is called once per frame
	void Update () 
    {
    }
}

/*
 * Holds references to the page root and loading content; Start and Update are empty.
 */
using UnityEngine;

using GOLib;

public class GameLaunchUI : MonoBehaviour 
{
    public GameObject pageObject;   // 界面根对象
    public GameObject loadingContent; // 加载界面
   
    void Start ()
    {
    }
	
	void Update () 
    {
	}
}

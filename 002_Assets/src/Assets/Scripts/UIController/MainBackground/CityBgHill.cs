/*
 * Holds the hill sprites of the city background; it runs no per-frame logic.
 */
using UnityEngine;
using GOLib;
using GOLib.Common;

public class CityBgHill : MonoBehaviour {

    public UISprite[] hillSprites;


    void Start () 
    {
        
    }

    void Update () 
    {
        
    }
}

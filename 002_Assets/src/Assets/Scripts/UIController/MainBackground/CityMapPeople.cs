/*
 * Walks the CityMapObject paths unchanged and adds no behaviour of its own.
 */
using UnityEngine;
using Holoville.HOTween;
using Holoville.HOTween.Core;

public class CityMapPeople : CityMapObject 
{
}

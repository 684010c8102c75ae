// Stand-in for the ProFlares plug-in's ProFlareElement: one element of a flare.
using UnityEngine;

[System.Serializable]
public class ProFlareElement
{
    /// <summary>Anamorphic stretch of the element.</summary>
    public Vector3 Anamorphic;
}

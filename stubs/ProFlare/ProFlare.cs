// Stand-in for the ProFlares lens-flare plug-in's ProFlare component: holds its flare elements, draws nothing.
using System.Collections.Generic;
using UnityEngine;

public class ProFlare : MonoBehaviour
{
    public List<ProFlareElement> Elements = new List<ProFlareElement>();
}

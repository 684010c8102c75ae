// Stand-in for HOTween's HOPath component: a path drawn in the editor, its points in the object's local space.
using UnityEngine;
using Holoville.HOTween.Plugins;

namespace Holoville.HOTween.Path
{
    public class HOPath : MonoBehaviour
    {
        public Vector3[] Points = new Vector3[0];

        /// <summary>A path plug-in through the points, as absolute local positions.</summary>
        public PlugVector3Path MakeLocalAbsPlugVector3Path()
        {
            return new PlugVector3Path((Vector3[])Points.Clone());
        }
    }
}

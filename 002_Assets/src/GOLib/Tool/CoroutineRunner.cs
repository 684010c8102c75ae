/*
 * The host component for CoroutineTool; its destruction sets HasDestroyed, which stops any further
 * coroutines from being started.
 */
namespace GOLib.Tool
{
    using UnityEngine;

    /// <summary>
    /// CoroutineTool 的常驻协程宿主
    /// </summary>
    public class CoroutineRunner : MonoBehaviour
    {
        private void OnDestroy()
        {
            CoroutineTool.HasDestroyed = true;
        }
    }
}

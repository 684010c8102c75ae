/*
 * A component holding an integer and a list of Unity objects, both filled in the editor for other
 * code to read.
 */
namespace GOLib.Common
{
    using UnityEngine;

    /// <summary>
    /// 挂在对象上的标记：在编辑器里填的数值和关联对象
    /// </summary>
    public class Tag : MonoBehaviour
    {
        public int intValue;
        public Object[] UnityObjectValues = new Object[0];
    }
}

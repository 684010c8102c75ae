/*
 * Static helpers grouped in nested classes: random ints delegated to GOLib, an offset that moves
 * mouse positions to a screen-center origin, and a linear membership test that accepts null.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 常用工具
/// </summary>
public static class Tool
{
    public static class RandomTool
    {
        /// <summary>[min, max] 闭区间的整数</summary>
        public static int IntRange(int min, int max)
        {
            return GOLib.Tool.RandomTool.IntRange(min, max);
        }
    }

    public static class UnityTool
    {
        /// <summary>屏幕坐标（左下角为原点）转换成以屏幕中心为原点</summary>
        public static Vector3 ConvertMousePositionToCenterBased(Vector3 mousePosition)
        {
            // For a 1280x720 screen, (640, 360, z) becomes (0, 0, z) and (0, 0, z) becomes (-640,
            // -360, z); z passes through unchanged.
            return new Vector3(mousePosition.x - Screen.width * 0.5f, mousePosition.y - Screen.height * 0.5f, mousePosition.z);
        }
    }

    public static class CollectionTool
    {
        public static bool Contains<T>(IEnumerable<T> collection, T item)
        {
            if (collection == null)
            {
                return false;
            }
            foreach (T t in collection)
            {
                // The default comparer matches null items against null entries and compares by
                // value for types that override Equals.
                if (EqualityComparer<T>.Default.Equals(t, item))
                {
                    return true;
                }
            }
            return false;
        }
    }
}

/*
 * Keeps a pool of list-item components in two caller-owned lists: usedList holds items in use,
 * recycledList holds hidden ones parked under a recycle node. AddNewPrefabItem takes from
 * recycledList before instantiating the prefab, and every recycle path goes through Recycle, which
 * reparents, deactivates and appends. Both lists are used as stacks, so the last item added is the
 * first one recycled or reused.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 列表条目的复用池：用过的条目放到回收节点下隐藏，需要时再取出
/// </summary>
public static class PrefabHelper
{
    /// <summary>取一个条目（优先从回收列表取，没有则用 prefab 新建）挂到 parent 下</summary>
    public static T AddNewPrefabItem<T>(Transform parent, List<T> usedList, List<T> recycledList, GameObject prefab) where T : Component
    {
        T item;
        if (recycledList.Count > 0)
        {
            // Reuses the last recycled item; the local scale is reset to one because assigning
            // transform.parent keeps the world scale, which can leave a different local scale
            // under the new parent.
            item = recycledList[recycledList.Count - 1];
            recycledList.RemoveAt(recycledList.Count - 1);
            item.transform.parent = parent;
            item.transform.localScale = Vector3.one;
            item.gameObject.SetActive(true);
        }
        else
        {
            item = NGUITools.AddChild(parent.gameObject, prefab).GetComponent<T>();
        }
        usedList.Add(item);
        return item;
    }

    /// <summary>回收最后一个在用的条目</summary>
    public static void RecyclePrefabItem<T>(Transform recycleParent, List<T> usedList, List<T> recycledList) where T : Component
    {
        if (usedList.Count == 0)
        {
            return;
        }
        T item = usedList[usedList.Count - 1];
        usedList.RemoveAt(usedList.Count - 1);
        Recycle(recycleParent, item, recycledList);
    }

    /// <summary>回收所有在用的条目</summary>
    public static void RecycleAllPrefabItem<T>(Transform recycleParent, List<T> usedList, List<T> recycledList) where T : Component
    {
        while (usedList.Count > 0)
        {
            RecyclePrefabItem(recycleParent, usedList, recycledList);
        }
    }

    /// <summary>预先在回收节点下建好 count 个条目</summary>
    public static void CachePrefabItem<T>(Transform recycleParent, List<T> recycledList, GameObject prefab, int count) where T : Component
    {
        // The loop starts at the current pool size, so count is a total target: with 3 already
        // pooled and count 5, only 2 are created, and a count at or below the pool size creates
        // none.
        for (int i = recycledList.Count; i < count; i++)
        {
            T item = NGUITools.AddChild(recycleParent.gameObject, prefab).GetComponent<T>();
            Recycle(recycleParent, item, recycledList);
        }
    }

    private static void Recycle<T>(Transform recycleParent, T item, List<T> recycledList) where T : Component
    {
        item.transform.parent = recycleParent;
        item.gameObject.SetActive(false);
        recycledList.Add(item);
    }
}

/*
 * Keeps the registered InputChild items and moves NGUI's selected object among them. Tab steps
 * cycle by TabIndex. Arrow steps cycle within the same Row (ordered by Col) or the same Col
 * (ordered by Row). When no item lies further in the chosen direction, the step wraps to the
 * opposite end. When nothing active is selected, a navigation key in Update or the delayed
 * SelectDefault picks the item with the lowest TabIndex.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class InputController : MonoBehaviour
{
    /// <summary>
    /// Filled by InputChild.OnEnable and emptied by OnDisable. Order here does not matter, because
    /// every query sorts it.
    /// </summary>
    protected readonly List<InputChild> Children = new List<InputChild>();

    public bool DisableOnPause = true;
    /// <summary>
    /// Read by SelectDefault. When false, the first selection waits for a navigation key in Update.
    /// </summary>
    public bool SelectOnAwake = true;

    void Start()
    {
    }

    void OnEnable()
    {
        // SelectDefault runs 0.25 s later, by which time children enabled in the same frame have
        // registered.
        Invoke("SelectDefault", 0.25f);
    }

    public void Add(InputChild child)
    {
        Children.Add(child);
    }

    public void Remove(InputChild child)
    {
        Children.Remove(child);
    }

    public void GoInvoke(InputChild child)
    {
        // Activation sends OnPress(true) to the child's object and all of its descendants.
        child.gameObject.BroadcastMessage("OnPress", true);
    }

    public void GoNext(InputChild child)
    {
        // OrderBy is stable, so equal TabIndexes keep list order. Items sharing the current
        // TabIndex are never picked as next.
        var ordered = Children.OrderBy(o => o.TabIndex);
        // With TabIndexes 1, 3, 5: from 3 this picks 5; from 5 nothing is larger, so it wraps to
        // 1.
        var next = ordered.FirstOrDefault(o => o.TabIndex > child.TabIndex)
                   ?? ordered.FirstOrDefault();
        UICamera.selectedObject = next != null ? next.gameObject : null;
    }

    public void GoBack(InputChild child)
    {
        var ordered = Children.OrderBy(o => o.TabIndex);
        // Mirror of GoNext. With 1, 3, 5: from 1 nothing is smaller, so it wraps to 5.
        var back = ordered.LastOrDefault(o => o.TabIndex < child.TabIndex)
                   ?? ordered.LastOrDefault();
        UICamera.selectedObject = back != null ? back.gameObject : null;
    }

    public void GoLeft(InputChild child)
    {
        // Only items in the same Row are candidates, the current one included. A lone item in its
        // row therefore reselects itself.
        var ordered = Children.Where(o => o.Row == child.Row)
                              .OrderBy(o => o.Col);
        var left = ordered.LastOrDefault(o => o.Col < child.Col)
                   ?? ordered.LastOrDefault();

        UICamera.selectedObject = left != null ? left.gameObject : null;
    }

    public void GoRight(InputChild child)
    {
        var ordered = Children.Where(o => o.Row == child.Row)
                              .OrderBy(o => o.Col);
        var right = ordered.FirstOrDefault(o => o.Col > child.Col)
                   ?? ordered.FirstOrDefault();

        UICamera.selectedObject = right != null ? right.gameObject : null;
    }

    public void GoUp(InputChild child)
    {
        // Up means a smaller Row. With Rows 0, 2, 4 in this Col, going up from 0 wraps to 4.
        var ordered = Children.Where(o => o.Col == child.Col)
                              .OrderBy(o => o.Row);
        var up = ordered.LastOrDefault(o => o.Row < child.Row)
                   ?? ordered.LastOrDefault();

        UICamera.selectedObject = up != null ? up.gameObject : null;
    }

    public void GoDown(InputChild child)
    {
        // Down means a larger Row. With Rows 0, 2, 4, going down from 4 wraps to 0.
        var ordered = Children.Where(o => o.Col == child.Col)
                              .OrderBy(o => o.Row);
        var down = ordered.FirstOrDefault(o => o.Row > child.Row)
                   ?? ordered.FirstOrDefault();

        UICamera.selectedObject = down != null ? down.gameObject : null;
    }

    #region Unity Methods

    void Update()
    {
        // Only runs while the selection is empty or inactive; otherwise the selected child's OnKey
        // handles navigation.
        if (UICamera.selectedObject == null || !NGUITools.GetActive(UICamera.selectedObject))
        {
            if (Input.GetKeyDown(KeyCode.LeftArrow) ||
                Input.GetKeyDown(KeyCode.RightArrow) ||
                Input.GetKeyDown(KeyCode.UpArrow) ||
                Input.GetKeyDown(KeyCode.DownArrow) ||
                Input.GetKeyDown(KeyCode.Tab))
            {
                var first = Children.OrderBy(o => o.TabIndex).FirstOrDefault();
                if (first != null)
                    UICamera.selectedObject = first.gameObject;
            }
        }
    }

    void SelectDefault()
    {
        if (SelectOnAwake)
        {
            // An existing active selection is kept, so re-enabling the controller does not move
            // focus.
            if (UICamera.selectedObject == null || !NGUITools.GetActive(UICamera.selectedObject))
            {
                var next = Children.OrderBy(o => o.TabIndex).FirstOrDefault();
                if (next != null)
                    UICamera.selectedObject = next.gameObject;
            }
        }
    }

    #endregion
}

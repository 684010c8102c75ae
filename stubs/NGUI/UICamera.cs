// Stand-in for NGUI's UICamera: who is selected, and the touch an event handler reads.
using UnityEngine;

public class UICamera : MonoBehaviour
{
    /// <summary>
    /// One touch (or the mouse): where it is and how far it moved since it was pressed.
    /// </summary>
    public class MouseOrTouch
    {
        public Vector2 pos;
        public Vector2 lastPos;
        public Vector2 delta;
        public Vector2 totalDelta;
        public GameObject current;
        public GameObject pressed;
    }

    static GameObject mSelected;

    /// <summary>
    /// The touch being handled (the player sets it while it sends press, drag and click messages).
    /// </summary>
    public static MouseOrTouch currentTouch = new MouseOrTouch();

    /// <summary>
    /// World position of the last touch.
    /// </summary>
    public static Vector3 lastWorldPosition = Vector3.zero;

    /// <summary>
    /// The object with the keyboard focus; changing it sends OnSelect(false) to the old and OnSelect(true) to the new.
    /// </summary>
    public static GameObject selectedObject
    {
        get
        {
            if (mSelected == null) mSelected = null;
            return mSelected;
        }
        set
        {
            if (mSelected == value) return;
            GameObject old = mSelected;
            mSelected = value;
            if (old != null) old.SendMessage("OnSelect", false, SendMessageOptions.DontRequireReceiver);
            if (value != null) value.SendMessage("OnSelect", true, SendMessageOptions.DontRequireReceiver);
        }
    }
}

/*
 * Makes a UI object keyboard-navigable. While enabled, it registers with the scene's
 * InputController and turns key events it receives into navigation calls on that controller. Tab
 * moves by TabIndex and Shift+Tab moves back. Arrows move within the Row/Col grid unless
 * enableArraowKey is off. Return or Space activates the item, and hovering selects it.
 */
using UnityEngine;

public class InputChild : MonoBehaviour
{
    public int Col = 0;
    public int Row = 0;
    public int TabIndex = 0;
    public bool enableArraowKey = true;
 
                
    private InputController controller;

    public void Awake()
    {
        // Looked up in Awake because OnEnable runs right after and already needs the controller to
        // register with.
        controller = FindObjectOfType<InputController>();
    }

    void OnEnable()
    {
        controller.Add(this);
    }

    void OnDisable()
    {
        // Clears the selection when it points here, so navigation does not start from a disabled
        // item.
        controller.Remove(this);
        if (UICamera.selectedObject == gameObject)
            UICamera.selectedObject = null;
    }

    void OnHover(bool isHover)
    {
        if (enabled && isHover)
            UICamera.selectedObject = gameObject;
        else
            if (UICamera.selectedObject == gameObject)
                UICamera.selectedObject = null;
    }

    void OnKey(KeyCode key)
    {

        // Keys are ignored while this component is disabled or its object is inactive in the
        // hierarchy.
        if (enabled && NGUITools.GetActive(gameObject))
        {
            switch (key)
            {
                case KeyCode.Tab:
                    // Either Shift key turns Tab into a backward step.
                    if (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift))
                        controller.GoBack(this);
                    else
                        controller.GoNext(this);
                    break;
                case KeyCode.Return:
                case KeyCode.Space:
                    controller.GoInvoke(this);
                    break;
                case KeyCode.LeftArrow:
                    if (enableArraowKey) controller.GoLeft(this);
                    break;
                case KeyCode.RightArrow:
                    if (enableArraowKey) controller.GoRight(this);
                    break;
                case KeyCode.UpArrow:
                    if (enableArraowKey) controller.GoUp(this);
                    break;
                case KeyCode.DownArrow:
                    if (enableArraowKey) controller.GoDown(this);                    
                    break;
            }
        }
    }
}

/*
 * Offers a choice between two family team tabs. Each choice fakes a click on the matching tab
 * toggle, calls the family UI's handler for that tab, then hides the dialog page.
 */
using System;
using UnityEngine;
using System.Reflection;

public class ChooseFamilyTeamTypeDialog : MonoBehaviour {

    public GameObject pageObject;
    public UIToggle teamToggle;
    public UIToggle fightTeamToggle;

    public void ShowDialog()
    {
        pageObject.SetActive(true);
    }

    public void GoToFamilyTeamTypeA()
    {
        // Sending OnClick to the toggle selects it as a user click would, so the tab highlight
        // matches the page the family UI switches to.
        teamToggle.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
        UISystem.Instance.familyUI.FamilyTeamTabOnClick();
        pageObject.SetActive(false);
    }

    public void GoToFamilyTeamTypeB()
    {
        fightTeamToggle.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
        UISystem.Instance.familyUI.FamilyFightTeamTabOnClick();
        pageObject.SetActive(false);
    }

    public void CloseOnClick () {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        pageObject.SetActive(false);
    }
    //通过方法名调用私有方法
    private void InvokeMethod(object obj, string methodName)
    {
        Type type = obj.GetType();
        MethodInfo m = type.GetMethod(methodName, BindingFlags.NonPublic | BindingFlags.Instance);
        m.Invoke(obj, null);
    }
}

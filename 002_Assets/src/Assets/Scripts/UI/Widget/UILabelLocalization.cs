/*
 * Sets the UILabel on the same GameObject to the localized text for localizeKey. Start does this
 * only when the UI system exists and reports localization initialized. Otherwise the label keeps
 * its text until something calls BindText.
 */
using System;
using UnityEngine;
using SimpleJson;

/// <summary>
/// This is a component that lets us localize the text of a UILabel, among other things.
/// </summary>
public class UILabelLocalization : MonoBehaviour
{
    private static bool loaded = false;
	
	
	public string localizeKey;
	
    static UILabelLocalization()
    {
    }
    void Start()
    {
        // Any exception is logged as a warning instead of stopping Start. A missing UILabel in
        // BindText is one example.
        try
        {
            if (UISystem.Instance != null && UISystem.Instance.IsLocalLizationInited)
            {
                BindText();
            }
        }
        catch (System.Exception e)
        {
            Debug.LogWarning("UILabelLocalization error : " + e);
        }
    }

    public void BindText()
    {
        UILabel text = GetComponent<UILabel>();
        text.text = LocalizationTool.GetText(localizeKey);
    }

    void Awake()
    {
        if (!loaded)
        {
            loaded = true;
        }
    }

    static private void OnInit()
    {
        if (loaded) return;
        loaded = true;
    }

    static public void Init()
    {

    }
}

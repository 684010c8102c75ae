/*
 * Fills its label from the Privacy text resource, turning literal backslash-n sequences into line
 * breaks; closing hides the page held by UISystem.
 */
using UnityEngine;

public class ProvicyDialog : BaseUI
{
    public UILabel privacyLabel;

	void Start () {

        TextAsset textAsset = Resources.Load("Privacy") as TextAsset;
        privacyLabel.text = textAsset.text.Replace("\\n", "\n");
	}
	
	void Update () {
	
	}

    public void OnCloseButtonClick(GameObject sender)
    {
        UISystem.Instance.provicyDialog.pageGameObject.SetActive(false);
    }
}

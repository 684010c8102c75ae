/*
 * Shows a page of notices. Start registers the page with UISystem, hides it and binds its
 * localized labels, either at once or when text data finishes loading. SetContent stores the JSON
 * notice array and flattens it into one label. Show and CloseOnClick toggle the page, and showing
 * it records on the initial UI that the notice was seen.
 */
using System;
using SimpleJson;
using UnityEngine;

/// <summary>
/// 通知界面
/// </summary>
public class NoticeUI : BaseUI
{
    public Action<bool> Event_HasUnreadMail;
    public UILabel contentLabel;
    public GameObject rollerDown;

    public static NoticeUI instance;
    SimpleJson.JsonArray mNoticeData;
    public SimpleJson.JsonArray NoticeData => mNoticeData;

    // Use this for initialization
    void Start()
    {
        UISystem.Instance.noticeUI = this;

        pageGameObject.SetActive(false);

        // Binding needs the text data, so if it is not loaded yet the binding waits for the loaded
        // event.
        if (DataManager.textDataLoaded)
        {
            InitLocalization();
        }
        else
        {
            DataManager.Event_TextData_Loaded += InitLocalization;
        }
    }
    private void InitLocalization()
    {
        // The true argument includes inactive children, which matters because the page has just
        // been deactivated.
        UILabelLocalization[] texts = this.pageGameObject.GetComponentsInChildren<UILabelLocalization>(true);
        if (texts != null)
        {
            for (int i = 0; i < texts.Length; i++)
            {
                texts[i].BindText();
            }
        }
    }

    public void Init()
    {
    }

    public void SetContent(JsonArray noticeData)
    {
        // A null array is ignored, and the previous notices and text stay.
        if (noticeData == null)
            return;

        mNoticeData = noticeData;

        contentLabel.text = string.Empty;
        // Each notice adds its title, one line break, its content and two line breaks. Two notices
        // give title one, content one, a blank line, then title two, content two and a blank line.
        foreach (JsonObject data in mNoticeData)
        {
            contentLabel.text = string.Format("{0}{1}\n", contentLabel.text, data["title"].ToString());
            contentLabel.text = string.Format("{0}{1}\n\n", contentLabel.text, data["content"].ToString());
        }
    }

    public void Show(bool show, bool initialShow)
    {
        if (show)
        {
            UISystem.Instance.initialUI.HasShowNotice = true;
            SetPageVisible(show);
        }
        else
        {
            SetPageVisible(show);
        }

    }

    /// <summary>
    /// Places the roller at y 355 and tweens it down to y −385 over half a second. RollAnimEnd does
    /// the reverse.
    /// </summary>
    private void RollAnimStart()
    {
        rollerDown.transform.localPosition = new Vector3(rollerDown.transform.localPosition.x, 355f, rollerDown.transform.localPosition.z);

        TweenPosition.Begin(rollerDown, 0.5f, new Vector3(rollerDown.transform.localPosition.x, -385f, rollerDown.transform.localPosition.z));
    }

    private void RollAnimEnd()
    {
        rollerDown.transform.localPosition = new Vector3(rollerDown.transform.localPosition.x, -385f, rollerDown.transform.localPosition.z);

        TweenPosition tp = TweenPosition.Begin(rollerDown, 0.5f, new Vector3(rollerDown.transform.localPosition.x, 355f, rollerDown.transform.localPosition.z));
        // The finished callback is added as one-shot, so it runs once for this tween.
        EventDelegate.Add(tp.onFinished, RollAnimEndFinished, true);
    }

    private void RollAnimEndFinished()
    {
    }

    public override void SetPageVisible(bool visible, int popStackCount = 0, int changeVisibleCount = 0)
    {
        base.SetPageVisible(visible, popStackCount, changeVisibleCount);
        if (visible)
        {

        }
    }

    public void CloseOnClick()
    {
        Show(false, false);
    }
}

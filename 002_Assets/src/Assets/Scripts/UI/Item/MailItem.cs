/*
 * Shows one mail row with title, send time, sender, an unread background and an attachment marker.
 * Clicks are forwarded to Event_OnClick.
 */
using UnityEngine;
using System;

public class MailItem : MonoBehaviour {
    public Action<MailItem> Event_OnClick;
	public GameObject unreadBG;
	public UILabel titleLabel;
    public UILabel timeLabel;
    public UILabel nameLabel;
    public GameObject attachmentIcon;
    private MailData mailData;

    public MailData MailData
    {
        get{return mailData;}
        set{
            mailData = value;
            // Assigning null stores it but skips Refresh, so the row keeps its old text.
            if(mailData != null) {
                Refresh();
            }
        }
    }

    public void Refresh()
    {
        titleLabel.text = mailData.title;
        // The mail's begin time is formatted by CommonTools.TimeToFormat.
        timeLabel.text = CommonTools.TimeToFormat(mailData.begin, true, true, true, false);
        nameLabel.text = mailData.from;
        RefreshReadState();

        // The attachment marker shows only for unread mail that has an attachment; reading the
        // mail hides it.
        if(!mailData.read && mailData.hasAttachment) 
        {
            attachmentIcon.SetActive(true);
        }
        else 
        {
            attachmentIcon.SetActive(false);
        }
    }

    public void RefreshReadState()
    {
        this.unreadBG.SetActive(!mailData.read);
    }
    public void OnClick()
    {
        //按钮声音
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        // Listeners receive this row, so one handler can serve many rows.
        if(Event_OnClick != null) Event_OnClick(this);
    }
}

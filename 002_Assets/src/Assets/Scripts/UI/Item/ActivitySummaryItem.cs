/*
 * Shows one activity tab. Setting ActivityId picks the icon and the localized name from the id's
 * integer value; the owner toggles the selector and the notify dot, and clicks are forwarded
 * through Event_OnClick.
 */
using System;
using UnityEngine;

public class ActivitySummaryItem : MonoBehaviour
{
    public UISprite[] activityAtlasSprites;
    public Action<ActivitySummaryItem> Event_OnClick;

    public UISprite icon;
    public UILabel nameLabel;
    public GameObject selector;
    public GameObject notifyDot;
    
    private ActivityId activityId;

    public UISprite[] DynamicSprites
    {
        get { return activityAtlasSprites; }
    }

    /// <summary>
    /// Keys use the enum's integer, e.g. id 3 gives "activity_icon_3" and "activity_name_3";
    /// MakePixelPerfect resizes the icon to the new sprite.
    /// </summary>
    public ActivityId ActivityId
    {
        get { return activityId; }
        set
        {
            activityId = value;

            icon.spriteName = "activity_icon_" + (int)activityId;
            icon.MakePixelPerfect();
            nameLabel.text = LocalizationTool.GetText("activity_name_" + (int)activityId);
        }
    }

    public void ShowDot(bool show)
    {
        notifyDot.SetActive(show);
    }

    public void Select(bool select)
    {
        selector.SetActive(select);
    }

    public void ItemOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        if (Event_OnClick != null)
        {
            Event_OnClick(this);
        }
    }
}

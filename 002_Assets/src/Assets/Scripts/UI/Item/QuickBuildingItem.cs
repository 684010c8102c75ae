/*
 * Shows a building's icon and level as a shortcut and reports clicks to the building screen; the
 * chosen highlight is switched through IsChoosed.
 */
using UnityEngine;

/// <summary>
/// 建筑界面底部的快捷建筑图标，点击后建筑列表定位到该建筑
/// </summary>
public class QuickBuildingItem : MonoBehaviour
{
    public UISprite iconSprite;
    public UILabel levelLabel;
    public GameObject choosedObject;

    private Building mBuilding;
    private bool mIsChoosed = false;

    public Building Building
    {
        get
        {
            return mBuilding;
        }
        set
        {
            // Only the level event is followed, and the icon is set once per assignment.
            if (mBuilding != null)
            {
                mBuilding.Event_LevelChanged -= OnBuildingLevelChanged;
            }
            mBuilding = value;
            if (mBuilding != null)
            {
                mBuilding.Event_LevelChanged += OnBuildingLevelChanged;
                iconSprite.spriteName = mBuilding.BuildingData.Image;
                // The handler is called directly to draw the initial level.
                OnBuildingLevelChanged(mBuilding);
            }
        }
    }

    public bool IsChoosed
    {
        get
        {
            return mIsChoosed;
        }
        set
        {
            mIsChoosed = value;
            choosedObject.SetActive(mIsChoosed);
        }
    }

    private void OnBuildingLevelChanged(Building whichBuilding)
    {
        levelLabel.text = whichBuilding.Level.ToString();
    }

    public void QuickBuildingItemOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        UISystem.Instance.buildingUI.QuickBuildingItemOnClick(this);
    }

    void OnDestroy()
    {
        // Clearing through the setter removes the level subscription.
        Building = null;
    }
}

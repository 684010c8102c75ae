/*
 * List item that shows a building's image and the building level the city's next level-up needs,
 * with a state sprite and level text that change with whether that requirement is met. The
 * Building setter moves a level-changed subscription to the new building and refreshes, so the
 * item redraws itself whenever that building levels up. Start asks for the dynamic Building atlas
 * for dynamicSprites and re-sizes the image once it has loaded. Clicking jumps to the building
 * page centred on this building.
 */
using UnityEngine;

public class CityLevelUpBuildingItem : MonoBehaviour
{
    public UISprite buildingSprite;
    public UISprite stateSprite;
    public UILabel titleLabel;
    public UISprite[] dynamicSprites;
    private Building building;

    public Building Building
    {
        get
        {
            return building;
        }
        set
        {
            // Unsubscribes from the previous building before subscribing to the new one, so the
            // item only ever listens to the building it currently shows.
            if (building != null)
            {
                building.Event_LevelChanged -= BuildingLevelChanged;
            }
            building = value;
            if (building != null)
            {
                building.Event_LevelChanged += BuildingLevelChanged;
            }
            Refresh();
        }
    }

    // Use this for initialization
    void Start()
    {
        DynamicAtlasProvider.Instance.ProvideAtlasForPrefab(DynamicAtlasEnum.Building, gameObject, dynamicSprites, OnAtlasLoaded);
    }

    private void OnAtlasLoaded()
    {
        buildingSprite.MakePixelPerfect();
    }

    /// <summary>
    /// Needs building to be set, since it reads its data and Id directly.
    /// </summary>
    public void Refresh()
    {
        buildingSprite.spriteName = building.BuildingData.Image;
        buildingSprite.MakePixelPerfect();

        int needLv = City.GetNeedBuildingLevel((int)building.Id);
        // When CheckUpgradeRequire passes, the level text gets one colour and the state sprite
        // ui_component_0008; otherwise another colour and ui_component_0009. The [-] tags close
        // the two colour tags.
        if (City.CheckUpgradeRequire((int)building.Id, needLv))
        {
            stateSprite.spriteName = "ui_component_0008";
            titleLabel.text = string.Format("[723602]{0}[5e8621]{1}[-][-]", building.NameText, string.Format(LocalizationTool.GetText("level_"), needLv));
        }
        else
        {
            stateSprite.spriteName = "ui_component_0009";
            titleLabel.text = string.Format("[723602]{0}[BB0000]{1}[-][-]", building.NameText, string.Format(LocalizationTool.GetText("level_"), needLv));
        }
    }

    public void ItemOnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        // Pops pages back down to the main UI before opening the building page, then centres on
        // this item's building.
        UISystem.PopPageStopAt(UISystem.Instance.mainUI);
        UISystem.Instance.buildingUI.SetPageVisible(true, 0, 0);
        UISystem.Instance.buildingUI.CenterOnBuildingItem(building);
    }

    void BuildingLevelChanged(Building building)
    {
        Refresh();
    }

    void OnDestroy()
    {
        if (building != null)
        {
            // Removes the handler so a destroyed item is not called back by a building that
            // outlives it.
            building.Event_LevelChanged -= BuildingLevelChanged;
        }
    }

}

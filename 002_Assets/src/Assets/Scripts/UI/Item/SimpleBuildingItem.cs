/*
 * Shows a building's image and name and opens its description dialog when clicked. Setting
 * Building updates the sprite and label at once, so it expects a non-null building. Start asks
 * DynamicAtlasProvider to supply the building atlas to the listed sprites. Once the atlas arrives,
 * the image is resized to pixel-perfect.
 */
using UnityEngine;

public class SimpleBuildingItem : MonoBehaviour
{

    public UISprite buildingSprite;
    public UILabel nameLabel;
    public UISprite[] dynamicSprites;
    Building building;
    public Building Building
    {
        get { return building; }
        set
        {
            building = value;
            buildingSprite.spriteName = building.BuildingData.Image;
            buildingSprite.MakePixelPerfect();
            nameLabel.text = building.NameText;
        }
    }
    void Start()
    {
        DynamicAtlasProvider.Instance.ProvideAtlasForPrefab(DynamicAtlasEnum.Building, this.gameObject, dynamicSprites, () => {
            buildingSprite.MakePixelPerfect();
        });
    }

    void Update()
    {

    }


    void OnClick()
    {
        UISystem.ShowBuildingDescDialog(building);
    }
}

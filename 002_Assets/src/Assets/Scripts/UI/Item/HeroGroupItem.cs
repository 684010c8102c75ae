/*
 * Shows one hero group as a card: the name and picture of where the group is stored, plus one
 * member slot per hero. Reset fills the card: it hides both pictures, shows the soldier or
 * building one according to the storage type, and then fills the member slots in order. Building
 * sprites come from a dynamic atlas requested in Start and are resized once loading finishes.
 * Clicking the card opens hero choosing with this group as its storage.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 武将编队子项
/// </summary>
public class HeroGroupItem : MonoBehaviour
{
    public List<HeroGroupMemberItem> memberItemList;
    public UILabel nameLabel;
    public UISprite soldierSprite;
    public UISprite buildingSprite;
    public UISprite[] dynamicSprites;

    private HeroGroup mHeroGroup;

    public HeroGroup HeroGroup
    {
        get
        {
            return this.mHeroGroup;
        }
    }

    private void Start()
    {
        // Requests the building atlas for the dynamic sprites and calls OnLoadAtlasFinish once it
        // has loaded, so the building sprite can be resized to the final texture.
        DynamicAtlasProvider.Instance.ProvideAtlasForPrefab(DynamicAtlasEnum.Building, buildingSprite.gameObject
            , dynamicSprites, this.OnLoadAtlasFinish);
    }

    private void OnLoadAtlasFinish()
    {
        buildingSprite.MakePixelPerfect();
    }

    public void Reset(HeroGroup pHeroGroup)
    {
        mHeroGroup = pHeroGroup;

        if (mHeroGroup != null)
        {
            // Both pictures are hidden first, so that only the one matching this storage type
            // shows again and nothing from a previous group is left.
            buildingSprite.gameObject.SetActive(false);
            soldierSprite.gameObject.SetActive(false);

            switch (mHeroGroup.heroStorageType)
            {
                case HeroStorageType.invadeSoldier:
                case HeroStorageType.attackCityPreparedSoldier:

                    // The name is read through the indexer, while the picture is set only when
                    // TryGetValue finds the soldier.
                    this.nameLabel.text = GameSystem.Soldiers[(SoldierId)mHeroGroup.storageId].NameText;

                    Soldier soldier = null;
                    if (GameSystem.Soldiers.TryGetValue((SoldierId)mHeroGroup.storageId, out soldier))
                    {
                        soldierSprite.gameObject.SetActive(true);
                        soldierSprite.spriteName = soldier.SpriteNameText;
                        soldierSprite.MakePixelPerfect();
                    }
                    break;

                case HeroStorageType.building:

                    this.nameLabel.text = GameSystem.Buildings[(BuildingId)mHeroGroup.storageId].NameText;

                    Building building = null;
                    if (GameSystem.Buildings.TryGetValue((BuildingId)mHeroGroup.storageId, out building))
                    {
                        buildingSprite.gameObject.SetActive(true);
                        buildingSprite.spriteName = building.BuildingData.Image;
                        buildingSprite.MakePixelPerfect();
                    }
                    break;

                default:
                    this.nameLabel.text = string.Empty;
                    break;
            }

            // The first heroIdList.Count slots show heroes and the remaining slots are emptied
            // with HeroId.None. For example, 2 heroes in 5 slots leave slots 3 to 5 empty.
            // heroIdList must not exceed memberItemList in length.
            int i = 0;
            for (; i < mHeroGroup.heroIdList.Count; i++)
            {
                this.memberItemList[i].Reset(mHeroGroup.heroIdList[i]);
            }
            for (; i < this.memberItemList.Count; i++)
            {
                this.memberItemList[i].Reset(HeroId.None);
            }
        }
    }

    public void ItemOnClick()
    {
        // Wraps this group in a HeroGroupStorage and hands it to the hero choosing UI.
        HeroGroupStorage storageGroup = new HeroGroupStorage(this.mHeroGroup);
        UISystem.Instance.heroChoosingUI.EnterMeWithStorage(storageGroup);
    }
}

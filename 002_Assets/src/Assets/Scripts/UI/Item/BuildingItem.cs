/*
 * Displays one building's sprite, name, level and under-construction marker, redrawing when its
 * level changes or a build starts or finishes. LevelUpAnimation redraws and starts a timer that
 * Update turns into a scale pulse. A negative timer means no animation is running.
 */
using UnityEngine;

/// <summary>
/// 建筑界面里的一个建筑：图片、名字、等级、建造中标记；升级时播放放大动画
/// </summary>
public class BuildingItem : MonoBehaviour
{
    private const float PI = (float)System.Math.PI;

    public UISprite buildingSprite;
    public UILabel nameLabel;
    public UILabel levelLabel;
    public GameObject constructionObject;

    public float levelUpAnimationTime = 0.4f;
    public float levelUpScale = 1.2f;

    private Building mBuilding;
    private float mAnimationTimer = -1f;

    public Building Building
    {
        get
        {
            return mBuilding;
        }
        set
        {
            // All three handlers move from the old building to the new one before the redraw.
            if (mBuilding != null)
            {
                mBuilding.Event_LevelChanged -= OnBuildingChanged;
                mBuilding.Event_BuildStart -= OnBuildingChanged;
                mBuilding.Event_BuildFinish -= OnBuildingChanged;
            }
            mBuilding = value;
            if (mBuilding != null)
            {
                mBuilding.Event_LevelChanged += OnBuildingChanged;
                mBuilding.Event_BuildStart += OnBuildingChanged;
                mBuilding.Event_BuildFinish += OnBuildingChanged;
            }
            Refresh();
        }
    }

    /// <summary>
    /// Adapts the building events' parameter to the parameterless Refresh.
    /// </summary>
    private void OnBuildingChanged(Building whichBuilding)
    {
        Refresh();
    }

    private void Refresh()
    {
        if (mBuilding == null)
        {
            return;
        }
        buildingSprite.spriteName = mBuilding.BuildingData.Image;
        nameLabel.text = mBuilding.NameText;
        levelLabel.text = string.Format(LocalizationTool.GetText("level_"), mBuilding.Level);
        constructionObject.SetActive(mBuilding.BuildState == BuildState.InConstruction);
    }

    /// <summary>
    /// 升级完成：建筑图片放大再恢复
    /// </summary>
    public void LevelUpAnimation()
    {
        Refresh();
        // Calling this again mid-animation restarts the pulse from the beginning.
        mAnimationTimer = 0f;
    }

    public void BuildingItemOnClick()
    {
        UISystem.ShowBuildingDescDialog(mBuilding);
    }

    void Update()
    {
        if (mAnimationTimer < 0f)
        {
            return;
        }
        mAnimationTimer += Time.deltaTime;
        float factor = Mathf.Clamp01(mAnimationTimer / levelUpAnimationTime);
        // Scale follows half a sine wave. With the defaults, at 0.2 s the factor is 0.5 and the
        // scale peaks at 1.2, then returns to about 1 at 0.4 s.
        buildingSprite.transform.localScale = Vector3.one * (1f + (levelUpScale - 1f) * Mathf.Sin(factor * PI));
        if (factor >= 1f)
        {
            // Set back to idle after the final frame, whose scale is essentially 1.
            mAnimationTimer = -1f;
        }
    }

    void OnDestroy()
    {
        Building = null;
    }
}

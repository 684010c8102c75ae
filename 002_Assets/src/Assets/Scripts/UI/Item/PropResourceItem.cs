/*
 * Shows one warehouse resource and routes clicks according to its kind. Assigning Resource
 * subscribes to count changes, which update the label and hand the item back to the workshop
 * screen once the count drops to zero.
 */
using UnityEngine;

/// <summary>
/// 工坊仓库里的一种物品：图标、品质框、数量；点击道具弹出使用对话框，英魂弹出分解对话框，其它物品（及行军中才能用的行军令）弹出说明
/// </summary>
public class PropResourceItem : MonoBehaviour
{
    public UISprite iconSprite;
    public UISprite outlineSprite;
    public UILabel countLabel;

    private Resource mResource;

    public Resource Resource
    {
        get
        {
            return mResource;
        }
        set
        {
            if (mResource != null)
            {
                // The handler is removed from the previous resource. Assigning null leaves the
                // icon and label as they were.
                mResource.Event_CountChanged -= OnCountChanged;
            }
            mResource = value;
            if (mResource != null)
            {
                mResource.Event_CountChanged += OnCountChanged;
                iconSprite.spriteName = mResource.SpriteNameText;
                // Quality is 1-based: quality 1 uses the first outline sprite in heroUI's list.
                outlineSprite.spriteName = UISystem.Instance.heroUI.outlineSpriteList[mResource.ResourceData.Quality - 1].spriteName;
                OnCountChanged(mResource);
            }
        }
    }

    private void OnCountChanged(Resource whichResource)
    {
        countLabel.text = whichResource.ResourceCount.ToString();
        // A count at or below zero returns this item to the workshop for recycling.
        if (whichResource.ResourceCount <= 0)
        {
            UISystem.Instance.workshopUI.RecyclePropResourceItem(this);
        }
    }

    public void ItemOnClick()
    {
        if (mResource == null)
        {
            return;
        }
        // Props with the march effect fall through to the description dialog instead of the use
        // dialog.
        if (mResource is ResourceAgentForProp && ((ResourceAgentForProp)mResource).Prop.PropData.Effect != Prop.EFFECT_MARCH)
        {
            // Captured in a local so the callback acts on the resource shown at click time, even
            // if this item is reassigned before the player confirms.
            Resource prop = mResource;
            UISystem.ShowPropDialog(prop, delegate(bool flag)
            {
                if (flag)
                {
                    // Confirming applies the effect for one unit.
                    prop.DoEffect(1);
                }
            });
        }
        else if (mResource is ResourceAgentForHeroSoul)
        {
            UISystem.Instance.workshopUI.resolveHeroSoulDialog.ShowResolveHeroSoulDialog(((ResourceAgentForHeroSoul)mResource).HeroSoul.Hero.Id);
        }
        else
        {
            UISystem.ShowResourceDescDialog(mResource);
        }
    }

    void OnDestroy()
    {
        Resource = null;
    }
}

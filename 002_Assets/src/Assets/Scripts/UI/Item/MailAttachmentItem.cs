/*
 * Shows one mail attachment: an icon built from the object id and item type under iconRoot, plus a
 * label with the count or, for heroes, the name. For a hero with dialog, a flowing-light effect is
 * shown. Clicking shows the item's info dialog only when the attachment has dialog.
 */
using UnityEngine;

public class MailAttachmentItem : MonoBehaviour {
    public UILabel nameLabel;
    public GameObject liuguangVFXObject; 	//当被附件还有对话消息时, 要有提示,用流光提示.
    public Transform iconRoot;				//icon的父节点

    private Hero mHero;
    private Resource mResource;
    private Soldier mSoldier;
    private Prop mProp;
	private BaseAdaptedItemData mItemData;

    //是否有额外的对话信息
    private bool mHasDialog;

    /// <summary>
    /// Can be called again on the same item; the effect is switched off and the dialog flag
    /// replaced on each call.
    /// </summary>
    public void Reset(int objId, ItemType type, int count = 0, bool hasDialog = false)
    {
		mItemData = ItemHelper.CreateAdaptedItemData(objId, type);
		ItemHelper.GetIconItem(mItemData, iconRoot);
		
		liuguangVFXObject.SetActive (false);
        mHasDialog = hasDialog;
        // Resource and YuanBao share one lookup. Types with no case here leave the label as it
        // was.
        switch(type) 
        {
            case ItemType.Resource:
            case ItemType.YuanBao:
                mResource = GameSystem.Resources[(ResourceId)objId];
                if (mResource != null)
                {
                    nameLabel.gameObject.SetActive(true);
                    nameLabel.text = count.ToString();
                }
                break;
            case ItemType.Prop:
                mProp = null;
                mResource = null;
                // Props use TryGetValue, so an unknown prop id leaves the label as it was and
                // mResource null.
                GameSystem.Props.TryGetValue((PropId)objId, out mProp);
                if (mProp != null)
                {
                    nameLabel.gameObject.SetActive(true);
                    nameLabel.text = count.ToString();
                    mResource = mProp.Resource;
                }
                break;
            case ItemType.HeroSoul:
                // Hero souls show the count without any lookup.
                nameLabel.gameObject.SetActive(true);
                nameLabel.text = count.ToString();
                break;
            case ItemType.Hero:
                mHero = GameSystem.Heros[(HeroId)objId];
                if(mHero != null)
                {
                    nameLabel.gameObject.SetActive(true);
                    // Heroes show their name, not the count, and only heroes turn on the effect.
                    nameLabel.text = mHero.NameText;
                    if (hasDialog)
                    {
                        liuguangVFXObject.SetActive(true);
                    }
                }
                break;
            case ItemType.Soldier:
                mSoldier = GameSystem.Soldiers[(SoldierId)objId];
                if(mSoldier != null)
                {
                    nameLabel.gameObject.SetActive(true);
                    nameLabel.text = count.ToString();
                }
                break;
        }
    }
    /****Button 事件相应****/
    public void ItemOnClick()
    {
        //当item 表示的附件带有人物对话信息时, 显示对话, 否则什么都不作
        if (mItemData != null && mHasDialog)
        {
            mItemData.ShowInfoDialog();
        }
    }
}

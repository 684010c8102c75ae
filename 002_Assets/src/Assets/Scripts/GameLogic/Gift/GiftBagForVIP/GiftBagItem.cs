/*
 * Displays one reward entry in a gift bag. Init builds adapted item data from a table id and item
 * type, puts its icon under rootIcon, and fills the name and count labels. A switch on the type
 * then overrides those labels, turns the glow on for heroes and attaches a click handler for
 * heroes and hero souls. ItemOnClick runs that handler. The static RewardParseAndReceive hands a
 * reward JSON object to ItemHelper.ReceiveItems.
 */
using SimpleJson;
using UnityEngine;

public class GiftBagItem : MonoBehaviour {

    /// <summary>
    /// 物品名字
    /// </summary>
    public UILabel itemTitleLabel;
    /// <summary>
    /// 物品根节点
    /// </summary>
    public Transform rootIcon;
    /// <summary>
    /// 物品数量
    /// </summary>
    public UILabel moneyNumberLabel;
    /// <summary>
    /// 物品光 效果
    /// </summary>
    public GameObject fx_liuguang;

    /// <summary>
    /// 点击方法
    /// </summary>
    private System.Action Event_OnClick;
    /// <summary>
    /// 物品数据
    /// </summary>
    private BaseAdaptedItemData mItemData;


    // Use this for initialization
    void Start()
    {
  
	}

    /// <summary>
    /// 根据物品的表格ID类型和数量 初始化
    /// </summary>
    /// <param name="objId">物品表格ID</param>
    /// <param name="rewardType">ItemType</param>
    /// <param name="num">数量</param>
    public void Init(int objId, ItemType rewardType, int num = 0)
    {
        mItemData = ItemHelper.CreateAdaptedItemData(objId, rewardType);

        ItemHelper.GetIconItem(mItemData, rootIcon);

        itemTitleLabel.text = mItemData.Name;

        moneyNumberLabel.text = num.ToString();

        // The handler is cleared on every Init, so an item first set up as a hero and then reused
        // for another type stops opening the hero dialog.
        Event_OnClick = null;

        // The glow starts off, and only the Hero case turns it back on.
        fx_liuguang.SetActive(false);
        switch (rewardType)
        {
            case ItemType.Resource:
            case ItemType.YuanBao:
                itemTitleLabel.text = mItemData.Name;
                moneyNumberLabel.text = num.ToString();
                break;
            case ItemType.Hero:
                itemTitleLabel.text = mItemData.Name;
                moneyNumberLabel.text = num.ToString();
                Event_OnClick = ShowHeroInfo;
                fx_liuguang.SetActive(true);
                break;
            case ItemType.Soldier:
                // Soldier keeps the default name and count written before the switch.
                break;
            case ItemType.AP:
                itemTitleLabel.text = TextManager.GetText("ap");
                moneyNumberLabel.text = num.ToString();
                break;
            case ItemType.VIP:
                // For VIP rewards, num is the VIP level rather than a quantity. For example, num 3
                // gives the title "vip 3" and a count of "1".
                itemTitleLabel.text = string.Format("{0} {1}", "vip", num);
                moneyNumberLabel.text = "1";
                break;
            case ItemType.VipExp:
                itemTitleLabel.text = TextManager.GetText("vip_exp");
                moneyNumberLabel.text = string.Format("{0}", num);
                break;
            case ItemType.HeroSoul:
                itemTitleLabel.text = mItemData.Name;
                moneyNumberLabel.text = num.ToString();
                // HeroSoul gets the same handler, but ShowHeroInfo opens a dialog only when the
                // adapted data's type is Hero. Clicking a hero soul therefore does nothing.
                Event_OnClick = ShowHeroInfo;
                break;
            default:
                break;
        }
    }
    /// <summary>
    /// 领取对象
    /// </summary>
    public static RewardDataObject RewardParseAndReceive(JsonObject rewards)
    {
        return ItemHelper.ReceiveItems(rewards); 
    }

    /// <summary>
    /// Does nothing unless Init set a handler for the current type.
    /// </summary>
    public void ItemOnClick()
    {
        if (Event_OnClick != null)
            Event_OnClick();
    }
    /// <summary>
    /// 显示 英雄介绍
    /// </summary>
    private void ShowHeroInfo()
    {
        if (mItemData.ItemType == ItemType.Hero)
        {
            mItemData.ShowInfoDialog();
        }
    }
}

/*
 * Represents one kind of prop the player owns: its id, its PropData, the count, and a Resource
 * agent so it can be shown like a resource. DoEffect picks an action by PropData.Effect, either a
 * server request or a UI flow. Server replies come back to HandleUsePropFinish, which applies the
 * new prop count, resource counts, rewards and no-war end time.
 */
using System;
using SimpleJson;
using SLGSanGuo.DataClass;
using UnityEngine;

/// <summary>
/// 道具. 通过ResourceAgentForProp(Resource.Id = PropId + 60000)当作资源显示.
/// </summary>
public class Prop
{
    // PropData.Effect: 道具的使用效果
    public const int EFFECT_HAM = 1;                // 火腿: 恢复体力
    public const int EFFECT_RECRUIT = 2;            // 招兵令: 增加平民
    public const int EFFECT_NO_WAR = 3;             // 免战牌
    public const int EFFECT_HERO_SOUL_CHEST = 4;    // 随机英魂宝箱
    public const int EFFECT_RESOURCE_BOX = 5;       // 随机资源宝箱
    public const int EFFECT_RENAME = 6;             // 改名卡
    public const int EFFECT_TRANSFER = 7;           // 迁城令: 在世界地图上选择目标城
    public const int EFFECT_MARCH = 8;              // 行军令: 每个缩短行军Value秒, 在行军部队的加速(SpeedUpDialog)里使用

    public Action<Prop> Event_Count_Changed;

    private PropId id;
    private PropData propData;
    private int propCount;
    private Resource resource;

    /// <summary>
    /// propData can be null when no data exists for the id; DoEffect and SpriteNameText check for
    /// that.
    /// </summary>
    public Prop(PropId whichId)
    {
        id = whichId;
        propData = DataManager.GetPropData((int)whichId);
        resource = new ResourceAgentForProp(this);
    }

    public PropId Id
    {
        get { return id; }
        set { id = value; }
    }

    public PropData PropData { get { return propData; } }

    /// <summary>
    /// 道具个数, 变化时触发Event_Count_Changed.
    /// </summary>
    public int PropCount
    {
        get { return propCount; }
        set
        {
            int oldCount = propCount;
            propCount = value;
            // Setting the same value raises nothing.
            if (oldCount != propCount && Event_Count_Changed != null)
            { Event_Count_Changed(this); }
        }
    }

    public Resource Resource { get { return resource; } }

    public string NameText
    { get { return LocalizationTool.GetText(string.Format("prop_name_{0}", (int)id)); } }

    public string DescriptionText
    { get { return LocalizationTool.GetText(string.Format("prop_description_{0}", (int)id)); } }

    public string SpriteNameText
    { get { return propData != null ? propData.Image : string.Empty; } }

    /// <summary>
    /// 使用amount个道具: 按PropData.Effect向服务器发送对应请求.
    /// </summary>
    public void DoEffect(int amount)
    {
        // Nothing happens with no PropData or an amount outside 1..PropCount; holding 3, amounts 0
        // or 4 are ignored.
        if (propData == null || amount <= 0 || amount > propCount)
        { return; }
        switch (propData.Effect)
        {
            case EFFECT_HAM:
                NetworkManager.UseHamProp(id, amount, HandleUsePropFinish);
                break;
            case EFFECT_RECRUIT:
                NetworkManager.UseCivilianRecruitmentProp(id, amount, HandleUsePropFinish);
                break;
            case EFFECT_NO_WAR:
                NetworkManager.UseWarPreventionProp(id, amount, HandleUsePropFinish);
                break;
            case EFFECT_HERO_SOUL_CHEST:
                // The chest and resource box requests are sent without the amount argument.
                NetworkManager.UseRandomHeroSoulChestProp(id, HandleUsePropFinish);
                break;
            case EFFECT_RESOURCE_BOX:
                NetworkManager.UseRandomResourceProp(id, HandleUsePropFinish);
                break;
            case EFFECT_RENAME:
                // Rename and transfer only open UI here; no request is sent, and
                // HandleUsePropFinish is not called from this point.
                UISystem.ShowRenameDialog(RenameType.NewName, id);
                break;
            case EFFECT_TRANSFER:
                // 世界地图进入使用道具模式, 点击州里的城市(StateCityItem)后迁城
                UISystem.Instance.worldMapUI.MigrationPropId = id;
                UISystem.Instance.worldMapUI.PropUsingMode = true;
                UISystem.Instance.worldMapUI.EnterFromStateMap(true);
                break;
            // Effects without a case here, EFFECT_MARCH included, only log a warning.
            default:
                Debug.LogWarning(string.Format("Prop.DoEffect : prop {0} has no usable effect {1}", (int)id, propData.Effect));
                break;
        }
    }

    /// <summary>
    /// 道具使用的回调: propNum为剩余道具数, res为变化后的资源, reward为获得的物品, outPkTime为免战结束时间.
    /// </summary>
    private void HandleUsePropFinish(JsonObject data)
    {
        int code = Convert.ToInt32(data["code"]);
        Debug.Log(string.Format("HandleUsePropFinish --------------- with code:{0} data:{1}", code, data));
        // A non-OK code leaves every local value untouched.
        if (NetworkManager.CODE_OK != code)
        { return; }
        object value = null;
        if (data.TryGetValue("propNum", out value))
        { PropCount = Convert.ToInt32(value); }
        if (data.TryGetValue("res", out value))
        {
            // Each entry carries rid and num, and num is written as the new absolute count of that
            // resource.
            foreach (JsonObject json in value as JsonArray)
            { GameSystem.SetResourceCount((ResourceId)Convert.ToInt32(json["rid"]), Convert.ToInt32(json["num"])); }
        }
        if (data.TryGetValue("reward", out value))
        {
            RewardDataObject received = ItemHelper.ReceiveItems(value as JsonObject, true, true);
            // 英魂宝箱: 显示获得的英魂
            foreach (RewardData reward in received.rewardList)
            {
                // Only hero souls from the hero soul chest open the soul reward dialog; other
                // rewards are just received.
                if (reward.type == ItemType.HeroSoul && propData.Effect == EFFECT_HERO_SOUL_CHEST)
                { UISystem.Instance.rewardHeroSoulDialog.SetContent((HeroId)reward.id, reward.num); }
            }
        }
        // Applied whenever the reply carries outPkTime, whatever the prop's effect.
        if (data.TryGetValue("outPkTime", out value))
        { Player.SetOutPKTime(Convert.ToInt64(value)); }
    }
}

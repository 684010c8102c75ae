/*
 * Tracks one family pet's level, growth exp, halo exp and last halo activation time, each behind a
 * setter that raises its own Action event. FeedForExp, FeedForHalo and ActiveHalo send a request
 * through NetworkManager and change local state only inside the callback when the code equals
 * CODE_OK, which is also when they deduct the spent resource through GameSystem. Table data is
 * fetched from DataManager by PetId on each access, and Skill1 is created once on first use. When
 * a reply lacks new totals, level and halo exp are advanced locally from the amount fed.
 */
using System;
using SimpleJson;
using SLGSanGuo.DataClass;

/// <summary>
/// 家族兽核(宠物): 喂养升级(成长), 喂养光环, 激活光环.
/// 等级/经验/光环由推送 donateGrow / donateHalo / startHalo 与喂养请求的返回更新.
/// </summary>
public class FamilyPet
{
    public Action Event_PetLevelChanged;
    public Action Event_PetExpChanged;
    public Action Event_PetHaloExpChanged;
    public Action Event_PetHaloTimeChanged;
    public Action Event_FeedForLevelSuccess;
    public Action Event_FeedForHaloSuccess;

    private int level;
    private int exp;
    private int haloExp;
    private long lastHaloActiveTime;
    private FamilyPetSkill skill1;

    public FamilyPet(int petId, int familyId)
    {
        PetId = petId;
        FamilyId = familyId;
    }

    #region 属性

    public int PetId { get; private set; }

    /// <summary>
    /// 所属家族
    /// </summary>
    public int FamilyId { get; private set; }

    public FamilyPetData FamilyPetData
    {
        get { return DataManager.GetFamilyPetData(PetId); }
    }

    public string Name
    {
        get { return LocalizationTool.GetText(string.Format("family_pet_name_{0}", PetId)); }
    }

    /// <summary>
    /// 进化后(技能进化等级)换成第二形态的图
    /// </summary>
    public string SpriteName
    {
        // Switches to Pet2 once the level reaches FAMILY_PET_EVOLVE_SKILL_LEVEL and uses Pet1
        // below it.
        get { return level >= Constant.FAMILY_PET_EVOLVE_SKILL_LEVEL ? FamilyPetData.Pet2 : FamilyPetData.Pet1; }
    }

    /// <summary>
    /// 等级, 0 为未召唤
    /// </summary>
    public int Level
    {
        get { return level; }
        set
        {
            level = value;
            if (Event_PetLevelChanged != null)
                Event_PetLevelChanged();
        }
    }

    /// <summary>
    /// 当前等级已喂养的成长资源数
    /// </summary>
    public int Exp
    {
        get { return exp; }
        set
        {
            exp = value;
            if (Event_PetExpChanged != null)
                Event_PetExpChanged();
        }
    }

    /// <summary>
    /// 光环已喂养的资源数
    /// </summary>
    public int HaloExp
    {
        get { return haloExp; }
        set
        {
            haloExp = value;
            if (Event_PetHaloExpChanged != null)
                Event_PetHaloExpChanged();
        }
    }

    /// <summary>
    /// 上次激活光环的服务器时间(毫秒)
    /// </summary>
    public long LastHaloActiveTime
    {
        get { return lastHaloActiveTime; }
        set
        {
            lastHaloActiveTime = value;
            if (Event_PetHaloTimeChanged != null)
                Event_PetHaloTimeChanged();
        }
    }

    /// <summary>
    /// 当前等级升到下一级(0级为召唤)所需的成长资源
    /// </summary>
    public FamilyPetGrowData CurrentGrowData
    {
        get
        {
            FamilyPetGrowDatas growDatas = DataManager.GetFamilyPetGrowDatas(PetId);
            FamilyPetGrowData data;
            // The row keyed by the current level holds the cost of leaving that level, so level 0
            // gives the summon cost.
            if (growDatas.dict.TryGetValue(level, out data))
                return data;
            // 满级: 取最高一级的数据
            foreach (FamilyPetGrowData d in growDatas.list)
            {
                // Picks the highest row level not above the current level. With rows 0-9 and level
                // 10, row 9 is returned; with no row at or below the level, the result is null.
                if (d.Level <= level && (data == null || d.Level > data.Level))
                    data = d;
            }
            return data;
        }
    }

    public bool HaloUnlock
    {
        get { return level >= Constant.FAMILY_PET_UNLOCK_HALO_LEVEL; }
    }

    /// <summary>
    /// 光环激活后持续 FamilyPetData.Times 小时
    /// </summary>
    public bool HaloActive
    {
        get
        {
            // A time of 0 means never activated. Activated at time T with Times set to 2, the halo
            // stays active until T + 7,200,000 ms of server time.
            return lastHaloActiveTime > 0 &&
                lastHaloActiveTime + FamilyPetData.Times * 3600 * 1000L > GameSystem.GetCurrentServerTimeLong();
        }
    }

    public FamilyPetSkill Skill1
    {
        get
        {
            // Created on first access with this pet and the table's Skill1, then reused; it does
            // not change if the table row changes afterwards.
            if (skill1 == null)
                skill1 = new FamilyPetSkill(this, FamilyPetData.Skill1, 1);
            return skill1;
        }
    }

    #endregion

    public bool CanActiveHalo()
    {
        // Requires all three conditions: the halo is unlocked, not currently running, and has
        // enough fed resource for HaloNeedNum.
        return HaloUnlock && !HaloActive && haloExp >= FamilyPetData.HaloNeedNum;
    }

    #region 喂养

    /// <summary>
    /// 捐献成长资源(召唤/升级)
    /// </summary>
    public void FeedForExp(int resourceNum)
    {
        // The resource id is read from the grow row of the level before feeding, so the deduction
        // in the callback uses that row even if the reply changes the level.
        ResourceId resourceId = (ResourceId)CurrentGrowData.Resource;
        NetworkManager.FeedPetForLevel(PetId, resourceNum, (JsonObject data) =>
        {
            // On any code other than OK nothing changes locally: no resources are deducted and no
            // events fire.
            if (Convert.ToInt32(data["code"]) != NetworkManager.CODE_OK)
                return;
            GameSystem.ChangeResourceCount(resourceId, -resourceNum);
            // When the reply carries level, its level and resourceNum are applied directly;
            // otherwise AddExp estimates the growth from the table.
            if (data.ContainsKey("level"))
            {
                Level = Convert.ToInt32(data["level"]);
                Exp = Convert.ToInt32(data["resourceNum"]);
            }
            else
            {
                AddExp(resourceNum);
            }
            if (Event_FeedForLevelSuccess != null)
                Event_FeedForLevelSuccess();
        });
    }

    /// <summary>
    /// 捐献光环资源
    /// </summary>
    public void FeedForHalo(int resourceNum)
    {
        ResourceId resourceId = (ResourceId)FamilyPetData.HaloNeedResource;
        NetworkManager.FeedPetForHalo(PetId, resourceNum, (JsonObject data) =>
        {
            if (Convert.ToInt32(data["code"]) != NetworkManager.CODE_OK)
                return;
            GameSystem.ChangeResourceCount(resourceId, -resourceNum);
            // Uses the server's spiritNum total when present and otherwise adds the amount fed to
            // the local value.
            HaloExp = data.ContainsKey("spiritNum") ? Convert.ToInt32(data["spiritNum"]) : haloExp + resourceNum;
            if (Event_FeedForHaloSuccess != null)
                Event_FeedForHaloSuccess();
        });
    }

    /// <summary>
    /// 激活光环, 光环经验清零并开始计时
    /// </summary>
    public void ActiveHalo()
    {
        NetworkManager.ActivePetHalo(PetId, (JsonObject data) =>
        {
            if (Convert.ToInt32(data["code"]) != NetworkManager.CODE_OK)
                return;
            // Falls back to the client's estimate of server time when the reply carries no time.
            long time = data.ContainsKey("time") ? Convert.ToInt64(data["time"]) : GameSystem.GetCurrentServerTimeLong();
            // HaloExp is reset before LastHaloActiveTime, so listeners of the time event already
            // see the zero.
            HaloExp = 0;
            LastHaloActiveTime = time;
            Player.RenewHaloEffectList(PetId, FamilyPetData.Frequency, time);
        });
    }

    private void AddExp(int resourceNum)
    {
        int newExp = exp + resourceNum;
        int newLevel = level;
        // Consumes each level's ResourceNum in turn. From level 1 with exp 30, feeding 80 where
        // level 1 needs 100 gives 110, which leaves 10 exp at level 2 if level 2 needs more than
        // 10.
        while (newLevel < Constant.FAMILY_PET_MAX_LEVEL)
        {
            FamilyPetGrowData data;
            // Stops at the first level with no grow row or with more cost than the exp left, so
            // leftover exp stays in that level.
            if (!DataManager.GetFamilyPetGrowDatas(PetId).dict.TryGetValue(newLevel, out data) || newExp < data.ResourceNum)
                break;
            newExp -= data.ResourceNum;
            newLevel++;
        }
        // Exp is set before Level, so Level listeners already see the new exp; Level is assigned
        // only if it actually rose.
        Exp = newExp;
        if (newLevel != level)
            Level = newLevel;
    }

    #endregion
}

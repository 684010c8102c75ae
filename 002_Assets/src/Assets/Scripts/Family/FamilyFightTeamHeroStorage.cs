/*
 * Records which heroes a player picks for one soldier type when joining a family fight team,
 * capped at that soldier's HeroMaxCount. The cap is looked up from the soldier id, so SetSoldierId
 * should come before SetHerosToList or AddHero. Every add goes through the same null, duplicate
 * and capacity checks and re-sorts the list with Soldier.SortById.
 */
using System.Collections.Generic;

/// <summary>
/// 加入家族战斗队伍时为所选兵种配置的武将. 只记录选择, 不把武将从原来的驻地移走.
/// usedSoldierDict/usedHeroDcit 是队伍中其他成员已经用掉的兵种和武将.
/// </summary>
public class FamilyFightTeamHeroStorage : IHeroStorage
{
    /// <summary>
    /// 配置对话框的武将格数, 未选兵种时的上限
    /// </summary>
    public const int HERO_SLOT_COUNT = 5;

    public Dictionary<SoldierId, Soldier> usedSoldierDict = new Dictionary<SoldierId, Soldier>();
    public Dictionary<HeroId, Hero> usedHeroDcit = new Dictionary<HeroId, Hero>();

    private List<Hero> mHeroList = new List<Hero>();
    private SoldierId mSoldierId;

    public void SetSoldierId(SoldierId soldierId)
    {
        mSoldierId = soldierId;
    }

    #region IHeroStorage
    /// <summary>
    /// 所选兵种可带的武将数
    /// </summary>
    public int MaxHeroCount
    {
        get
        {
            Soldier soldier;
            // Falls back to HERO_SLOT_COUNT when no soldier is chosen or GameSystem has no entry
            // for it. Changing the soldier later does not trim heroes already in the list.
            if (GameSystem.Soldiers != null && GameSystem.Soldiers.TryGetValue(mSoldierId, out soldier))
                return soldier.HeroMaxCount;
            return HERO_SLOT_COUNT;
        }
    }

    public IList<Hero> Heros
    {
        get { return mHeroList; }
    }

    public HeroStorageType HeroStorageType
    {
        // The global:: prefix is needed because this property has the same name as the enum type.
        get { return global::HeroStorageType.familyFightTeam; }
    }

    /// <summary>
    /// 兵种Id
    /// </summary>
    public int Id
    {
        get { return (int)mSoldierId; }
    }

    public void AddHero(Hero whichHero)
    {
        // Null heroes, heroes already in the list and adds beyond MaxHeroCount are silently
        // ignored.
        if (whichHero != null && !mHeroList.Contains(whichHero) && mHeroList.Count < MaxHeroCount)
        {
            mHeroList.Add(whichHero);
            mHeroList.Sort(Sort);
        }
    }

    public void RemoveHero(Hero whichHero)
    {
        mHeroList.Remove(whichHero);
    }

    public void SetHerosToList(List<Hero> whichList)
    {
        // The list is rebuilt through AddHero, so with a cap of 3, a five-hero input keeps the
        // first three after dropping duplicates, and then sorted.
        mHeroList.Clear();
        if (whichList != null)
        {
            foreach (Hero hero in whichList)
                AddHero(hero);
        }
    }

    public int Sort(Hero a, Hero b)
    {
        return Soldier.SortById(a, b);
    }
    #endregion
}

/*
 * Wraps a HeroGroup so hero selection can edit it like any other IHeroStorage. The constructor
 * resolves saved ids into Hero objects, and each add, remove or replace updates the Hero list and
 * the group's id list together. Capacity is looked up on each check from the building or soldier
 * the group is saved for.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// 把武将阵容(HeroGroup)当作武将存放处, 供选择武将界面编辑. 只改阵容, 不派遣武将.
/// </summary>
public class HeroGroupStorage : IHeroStorage
{
    private HeroGroup heroGroup;
    private List<Hero> heroList = new List<Hero>();

    public HeroGroupStorage(HeroGroup whichGroup)
    {
        heroGroup = whichGroup;
        // Ids with no entry in GameSystem.Heros are skipped, so heroList can be shorter than
        // heroGroup.heroIdList.
        foreach (HeroId heroId in heroGroup.heroIdList)
        {
            Hero hero;
            if (GameSystem.Heros.TryGetValue(heroId, out hero))
            { heroList.Add(hero); }
        }
    }

    public HeroGroup HeroGroup { get { return heroGroup; } }

    /// <summary>
    /// 阵容对应的军队或建筑能容纳的武将数.
    /// </summary>
    public int MaxHeroCount
    {
        get
        {
            // Any type other than building is looked up as a soldier; a building or soldier that
            // is not found gives 0, which makes AddHero reject every hero.
            if (heroGroup.heroStorageType == HeroStorageType.building)
            {
                Building building = GameSystem.GetBuilding((BuildingId)heroGroup.storageId);
                return building != null ? building.HeroMaxCount : 0;
            }
            Soldier soldier = GameSystem.GetSoldier((SoldierId)heroGroup.storageId);
            return soldier != null ? soldier.HeroMaxCount : 0;
        }
    }

    public IList<Hero> Heros { get { return heroList.AsReadOnly(); } }

    public HeroStorageType HeroStorageType { get { return HeroStorageType.heroGroup; } }

    public int Id { get { return heroGroup.storageId; } }

    public void AddHero(Hero whichHero)
    {
        // Null, duplicate and over-capacity heroes are ignored silently; with capacity 3 and 3
        // held, a fourth is rejected.
        if (whichHero == null || heroList.Contains(whichHero) || heroList.Count >= MaxHeroCount)
        { return; }
        heroList.Add(whichHero);
        heroGroup.heroIdList.Add(whichHero.Id);
    }

    public void RemoveHero(Hero whichHero)
    {
        if (heroList.Remove(whichHero))
        { heroGroup.heroIdList.Remove(whichHero.Id); }
    }

    public void SetHerosToList(List<Hero> whichList)
    {
        heroList.Clear();
        heroGroup.heroIdList.Clear();
        if (whichList == null)
        { return; }
        // Each hero goes through AddHero, so duplicates and anything past MaxHeroCount are
        // dropped; a null list leaves the group empty.
        foreach (Hero hero in whichList)
        { AddHero(hero); }
    }

    public int Sort(Hero a, Hero b)
    {
        return Convert.ToInt32(a.Id) - Convert.ToInt32(b.Id);
    }
}

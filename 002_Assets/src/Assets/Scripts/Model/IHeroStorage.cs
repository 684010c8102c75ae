/*
 * Common contract for anything that holds heroes, so selection screens can add, remove, replace
 * and order heroes without knowing the storage kind.
 */
using System.Collections.Generic;

/// <summary>
/// 武将的存放处(建筑, 军队, 队伍, 阵容...). 武将通过Hero.IHeroStorage记住自己所在的存放处.
/// </summary>
public interface IHeroStorage
{
    int MaxHeroCount { get; }
    IList<Hero> Heros { get; }
    HeroStorageType HeroStorageType { get; }
    int Id { get; }
    void AddHero(Hero whichHero);
    void RemoveHero(Hero whichHero);
    void SetHerosToList(List<Hero> whichList);
    int Sort(Hero a, Hero b);
}

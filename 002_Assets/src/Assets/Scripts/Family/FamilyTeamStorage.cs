/*
 * Holds at most one Hero that the player has sent to family exploration, and acts as an
 * IHeroStorage so heroes move between it and other storages. AddHero first detaches the hero from
 * its previous storage, then marks it FamilyTeamIdle. RemoveHero resets the hero to Free. Both
 * fire Event_Hero_Changed with the affected hero. SetHerosToList swaps the current hero for the
 * first entry of a list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 自己派去家族探索的武将(每人一名)
/// </summary>
public class FamilyTeamStorage : IHeroStorage
{
    public Action<Hero> Event_Hero_Changed;

    private List<Hero> mHeroList = new List<Hero>();

    /// <summary>
    /// 当前派出的武将, 没有则为 null
    /// </summary>
    public Hero CurrentHero
    {
        // Only AddHero fills the list, and it caps it at MaxHeroCount (1), so the first entry is
        // the only possible hero.
        get { return mHeroList.Count > 0 ? mHeroList[0] : null; }
    }

    #region IHeroStorage
    public int MaxHeroCount
    {
        get { return 1; }
    }

    public IList<Hero> Heros
    {
        get { return mHeroList.AsReadOnly(); }
    }

    public HeroStorageType HeroStorageType
    {
        get { return global::HeroStorageType.familyTeam; }
    }

    public int Id
    {
        get { return Player.FamilyId; }
    }

    public void AddHero(Hero whichHero)
    {
        if (whichHero == null || mHeroList.Contains(whichHero))
            return;
        // A second, different hero is rejected with a warning rather than replacing the current
        // one; replacing goes through SetHerosToList, which removes the current hero first.
        if (mHeroList.Count >= MaxHeroCount)
        {
            Debug.LogWarning("FamilyTeamStorage.AddHero : already has a hero in family team");
            return;
        }
        // The hero is detached from its previous storage before being added, so it is not left
        // listed in two storages.
        if (whichHero.IHeroStorage != null)
            whichHero.IHeroStorage.RemoveHero(whichHero);
        mHeroList.Add(whichHero);
        whichHero.IHeroStorage = this;
        whichHero.State = HeroState.FamilyTeamIdle;
        if (Event_Hero_Changed != null)
            Event_Hero_Changed(whichHero);
    }

    public void RemoveHero(Hero whichHero)
    {
        if (whichHero != null && mHeroList.Remove(whichHero))
        {
            whichHero.IHeroStorage = null;
            whichHero.State = HeroState.Free;
            if (Event_Hero_Changed != null)
                Event_Hero_Changed(whichHero);
        }
    }

    public void SetHerosToList(List<Hero> whichList)
    {
        if (CurrentHero != null)
            RemoveHero(CurrentHero);
        // Only the first hero of whichList is used and extra entries are ignored. A null or empty
        // list leaves the storage empty.
        if (whichList != null && whichList.Count > 0)
            AddHero(whichList[0]);
    }

    public int Sort(Hero a, Hero b)
    {
        return Soldier.SortById(a, b);
    }
    #endregion
}

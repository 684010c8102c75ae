/*
 * Keeps the heroes dispatched to attack a city, so each hero belongs to one storage at a time and
 * its State matches where it is. AddHero and SetHerosToList first take a hero out of any storage
 * it is already in, then set the hero's back-reference to this storage and set its State.
 * RemoveHero undoes this and frees the hero. SetHerosToList replaces the whole set and fires
 * Event_Hero_Changed once, while AddHero and RemoveHero fire it for each hero.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class AttackCityStorage : IHeroStorage
{
    /// <summary>
    /// Outside code reads this list only through the read-only Heros wrapper, so it changes only
    /// through the methods below.
    /// </summary>
    List<Hero> mHeroList = null;
    /// <summary>
    /// Gets the hero that was added or removed. After SetHerosToList it gets the last hero in the
    /// new list, or null when that list is empty.
    /// </summary>
    public Action<Hero> Event_Hero_Changed;

    public AttackCityStorage()
    {
        mHeroList = new List<Hero>();
    }

    #region IHeroStorage
    public int MaxHeroCount
    {
        get
        {
            // Both AddHero and SetHerosToList check against this cap.
            return 999;
        }
    }
    public IList<Hero> Heros
    {
        get
        {
            // Callers cannot add or remove heroes through the wrapper, but later changes to
            // mHeroList still show through it.
            return mHeroList.AsReadOnly();
        }
    }
    public HeroStorageType HeroStorageType
    {
        get
        {
            return global::HeroStorageType.attackCityDispatchedSoldier;
        }
    }
    public int Id
    {
        get
        {
            return 0;
        }
    }


    public void AddHero(Hero whichHero)
    {
        // When the storage is full the hero stays in its old storage with its old state, and only
        // a warning is logged.
        if (mHeroList.Count < MaxHeroCount)
        {
            if (whichHero.IHeroStorage != null)
            {
                // If the hero is already in this storage, this call removes it, frees it and fires
                // the event. The code below then adds it back at the end of the list.
                whichHero.IHeroStorage.RemoveHero(whichHero);
                whichHero.IHeroStorage = null;
            }
            mHeroList.Add(whichHero);
            whichHero.IHeroStorage = this;
            whichHero.State = HeroState.AttackCityDispatched;
            if (Event_Hero_Changed != null)
            {
                Event_Hero_Changed(whichHero);
            }
        }
        else
        {
            Debug.LogWarning("AttackCityStorage.AddHero : already reach the max count of mHeroList");
        }
    }
    public void RemoveHero(Hero whichHero)
    {
        // A hero that is not in the list is ignored: its state is not changed and no event fires.
        if (mHeroList.Contains(whichHero))
        {
            mHeroList.Remove(whichHero);
            whichHero.IHeroStorage = null;
            whichHero.State = HeroState.Free;
            if (Event_Hero_Changed != null)
            {
                Event_Hero_Changed(whichHero);
            }
        }
    }

    public void SetHerosToList(List<Hero> whichList)
    {
        if (whichList.Count > MaxHeroCount)
        {
            Debug.LogWarning("AttackCityStorage.SetHerosToList : mHeroList hasn't enough space to store, so stopped");
            return;
        }

        // Both lists are copied before mHeroList is cleared, so the states can be set after the
        // new membership is in place.
        List<Hero> oldList = new List<Hero>();
        oldList.AddRange(mHeroList);
        List<Hero> newList = new List<Hero>();
        if (whichList != null)
        {
            newList.AddRange(whichList);
        }

        // Heroes that leave only lose their back-reference here; RemoveHero is not called, so no
        // event fires for each of them.
        foreach (Hero hero in mHeroList)
        {
            if (hero.IHeroStorage != null)
            {
                hero.IHeroStorage = null;
            }
        }
        mHeroList.Clear();
        // A hero that was already here had its back-reference cleared above, so it skips the
        // removal. A hero from another storage is removed from that storage through its
        // RemoveHero.
        foreach (Hero hero in whichList)
        {
            if (hero.IHeroStorage != null)
            {
                hero.IHeroStorage.RemoveHero(hero);
                hero.IHeroStorage = null;
            }
            mHeroList.Add(hero);
            hero.IHeroStorage = this;
        }

        // Old heroes are freed before new ones are dispatched, so a hero in both lists ends up
        // dispatched. Example: old {A,B}, new {B,C}: A becomes Free, B becomes Free and then
        // AttackCityDispatched, and C becomes AttackCityDispatched.
        for (int i = 0; i < oldList.Count; i++)
        {
            oldList[i].State = HeroState.Free;
        }
        for (int i = 0; i < newList.Count; i++)
        {
            newList[i].State = HeroState.AttackCityDispatched;
        }



        oldList.Clear();
        newList.Clear();
        oldList = null;
        newList = null;

        if (mHeroList.Count > 0)
        {
            if (Event_Hero_Changed != null) Event_Hero_Changed(mHeroList[mHeroList.Count-1]);
        }
        else
        {
            if (Event_Hero_Changed != null) Event_Hero_Changed(null);
        }
    }
    public int Sort(Hero a, Hero b)
    {
        // Any two heroes compare as equal, so sorting with this keeps no particular order.
        return 0;
    }

    #endregion
}

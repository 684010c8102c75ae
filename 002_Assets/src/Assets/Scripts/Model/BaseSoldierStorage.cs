/*
 * Keeps the heroes assigned to one Soldier and derives two numbers from them, HeroImpact (summed
 * leadership) and FightingPower, raising an event when either of them or the hero list changes.
 * The constructor chains the updates: a hero-list change recomputes HeroImpact, whose setter
 * recomputes FightingPower, and it also rewires the per-hero level and property subscriptions. A
 * population change on the Soldier is forwarded to Event_PopulationCountChanged and recomputes
 * FightingPower. AddHero, RemoveHero, RemoveAllHeroes and SetHerosToList keep each hero's
 * IHeroStorage and State in step with the list. Subclasses change only the hero state and storage
 * type they report.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using SLGSanGuo.Manager;


public class BaseSoldierStorage : IHeroStorage
{
    public Action<Hero> Event_Heros_Changed;
    public Action Event_HeroImpact_Changed;
    public Action Event_FightingPower_Changed;
    public Action Event_PopulationCountChanged;
    public Action Event_IsSelected_Changed;

    /// <summary>
    /// Protected so TempSoldierStorage can write the Soldier's population through it.
    /// </summary>
    protected Soldier mSoldier;
    private int mHeroImpact;
    private int mFightingPower;
    private bool mIsSelected;
    private ArmyGroupItem armyGroupItem;
    private ArmyInfoItem armyInfoItem;
	private List<Hero> mHeroList = new List<Hero>();
	/// <summary>
	/// Heroes that currently carry this storage's handlers, kept so those handlers can be detached
	/// before they are reattached.
	/// </summary>
	private List<Hero> heroListForLevelUpEvent = new List<Hero> ();

    public BaseSoldierStorage( Soldier pSoldier)
    {
        mSoldier = pSoldier;
		// Multicast handlers run in subscription order, so on each hero-list change
		// RenewHeroImpact runs before the subscriptions are rewired.
		Event_Heros_Changed += RenewHeroImpact;
		Event_Heros_Changed += HeroChangeHandlerForFightingPower;
        Event_PopulationCountChanged += RenewFightingPower;
        mSoldier.Event_PopulationCountChanged_NoParameter += () => { if (Event_PopulationCountChanged != null) { Event_PopulationCountChanged(); } };
    }

    public virtual HeroState HeroStateInThisStorage
    {
        get { return HeroState.InArmy; }
    }

	public ArmyGroupItem ArmyGroupItem {
		get {
			return armyGroupItem;
		}
		set {
			armyGroupItem = value;
		}
	}

	public ArmyInfoItem ArmyInfoItem {
		get {
			return armyInfoItem;
		}
		set {
			armyInfoItem = value;
		}
	}

    public virtual int PopulationCount
    {
        get
        {
            // Clamped to the Soldier's maximum: 1200 men with a cap of 1000 report 1000. The
            // setter throws here; TempSoldierStorage overrides it.
            return mSoldier.PopulationCount >= mSoldier.MaxSoldierCount ? mSoldier.MaxSoldierCount : mSoldier.PopulationCount;
        }
        set
        {
            throw new System.NotSupportedException();
        }
    }
    public int HeroImpact
    {
        get
        {
            return mHeroImpact;
        }
        set
        {
            mHeroImpact = value;
            // Recomputes power before notifying, so Event_HeroImpact_Changed listeners already see
            // the new FightingPower.
            RenewFightingPower();//当将领统帅变化时,重新计算战力.
            if (Event_HeroImpact_Changed != null)
            {
                Event_HeroImpact_Changed();
            }
        }
    }
    public int FightingPower
    {
        get
        {
            return mFightingPower;
        }
        set
        {
            mFightingPower = value;
            if (Event_FightingPower_Changed != null)
            {
                Event_FightingPower_Changed();
            }
        }
    }

    public bool IsEmpty
    {
        // Empty only when there are no soldiers and no heroes; a storage holding heroes but no men
        // is not empty.
        get { return this.PopulationCount <= 0 && this.mHeroList.Count == 0; }
    }

    public bool IsSelected
    {
        get
        {
            return mIsSelected;
        }
        set
        {
            mIsSelected = value;
            if (Event_IsSelected_Changed != null)
            {
                Event_IsSelected_Changed();
            }
        }
    }
    public int MaxHeroCount
    {
        get
        {
            return mSoldier.HeroMaxCount;
        }
    }

    public int MaxSoldierCount
    {
        get
        {
            return mSoldier.MaxSoldierCount;
        }
    }

    public IList<Hero> Heros
    {
        get
        {
            // Returns the live list, not a copy; edits made through it skip sorting, hero
            // bookkeeping and events.
            return mHeroList;
        }
    }

    public virtual HeroStorageType HeroStorageType
    {
     
        get { return HeroStorageType.invadeSoldier; }
    }



    /// <summary>
    /// 给武将枚举Id当继承HeroStorage,向HeroStorage提交harbor属性
    /// </summary>
    public int Id
    {
        get
        {
            return Convert.ToInt32(mSoldier.Id);
        }
    }

    /// <summary>
    /// 若未满员则将武将添加到此harbor中,如果武将已存在于其他harbor中则从其中移除
    /// </summary>
    /// <param name="whichHero"></param>
    public void AddHero(Hero whichHero)
    {
        // A full storage or a null hero is ignored silently. The hero is added before it leaves
        // its old storage, so re-adding a hero already here first makes a duplicate; RemoveHero
        // then drops the first copy, leaving one entry, and the event fires twice.
        if (this.mHeroList.Count < this.MaxHeroCount && whichHero != null)
        {
            this.mHeroList.Add(whichHero);
            if (whichHero.IHeroStorage != null)
            {
                whichHero.IHeroStorage.RemoveHero(whichHero);
            }
            whichHero.IHeroStorage = this;

            mHeroList.Sort(Sort);

            whichHero.State = HeroStateInThisStorage;
            if (Event_Heros_Changed != null)
            {
                this.Event_Heros_Changed(whichHero);
            }
        }
    }

    /// <summary>
    /// 从此harbor中移除武将
    /// </summary>
    /// <returns></returns>
    public void RemoveHero(Hero whichHero)
    {
        // Only a hero actually in the list is released. The event is raised without a null check,
        // because the constructor's subscriptions keep it non-null.
        if (this.mHeroList.Remove(whichHero))
        {
            whichHero.IHeroStorage = null;
            mHeroList.Sort(Sort);

            whichHero.State = HeroState.Free;
            Event_Heros_Changed(whichHero);
        }
    }

    public void RemoveAllHeroes()
    {
        List<Hero> tmpHeroList = new List<Hero>();
        tmpHeroList.AddRange(mHeroList);
        // Clearing before the loop means every handler already sees the empty list; the event
        // still fires once per hero, so HeroImpact and FightingPower are recomputed that many
        // times.
        mHeroList.Clear();
        for (int i = 0; i < tmpHeroList.Count; i++)
        {
            tmpHeroList[i].IHeroStorage = null;
            tmpHeroList[i].State = HeroState.Free;
            Event_Heros_Changed.Invoke(tmpHeroList[i]);
        }

        tmpHeroList.Clear();
        tmpHeroList = null;
    }

    /// <summary>
    /// 通过harborHost添加移除将领实现交换
    /// </summary>
    /// <param name="whichList"></param>
    public void SetHerosToList(List<Hero> whichList)
    {
        // A list longer than MaxHeroCount is rejected with a log, and nothing changes.
        if (whichList.Count > this.MaxHeroCount)
        {
            Debug.Log("SetHerosToList : The current count of ‘whichList’ Exceeded (＞﹏＜)");
            return;
        }
        List<Hero> oldHeroList = new List<Hero>();
        oldHeroList.AddRange(mHeroList);


        List<Hero> tmpList = new List<Hero>();
        if (whichList != null && whichList.Count > 0)
        {
            tmpList.AddRange(whichList);
        }


        // Old heroes are detached first without changing their State, so a hero in both lists has
        // a null IHeroStorage below and no RemoveHero call re-enters this list.
        foreach (Hero h in mHeroList)
        {
            if (h.IHeroStorage != null)
            {
                h.IHeroStorage = null;
            }
        }
        mHeroList.Clear();

        foreach (Hero hero in whichList)
        {
            if (hero.IHeroStorage != null)
            {
                // A hero from another storage is removed there first, which raises that storage's
                // own change event.
                hero.IHeroStorage.RemoveHero(hero);
                hero.IHeroStorage = null;
            }
            this.mHeroList.Add(hero);
            hero.IHeroStorage = this;
        }


        mHeroList.Sort(Sort);

        //revert state
        for (int i = 0; i < oldHeroList.Count; i++)
        {
            // All old heroes go Free before the new ones get this storage's state, so a hero in
            // both lists ends up in HeroStateInThisStorage: old A,B and new B,C leave A Free and
            // B, C assigned.
            oldHeroList[i].State = HeroState.Free;
        }
        for (int i = 0; i < tmpList.Count; i++)
        {
            tmpList[i].State = this.HeroStateInThisStorage;
        }

        oldHeroList.Clear();
        tmpList.Clear();
        oldHeroList = null;
        tmpList = null;
        // One event covers the whole swap, carrying the last hero after sorting, or null when the
        // storage ends empty.
        if (this.mHeroList.Count > 0)
        {
            Event_Heros_Changed.Invoke(this.mHeroList[this.mHeroList.Count - 1]);
        }
        else
        {
            Event_Heros_Changed.Invoke(null);
        }
    }

    /// <summary>
    /// 将领排序法则, 按Soldier.SortById排序
    /// </summary>
    /// <param name="a"></param>
    /// <param name="b"></param>
    /// <returns></returns>
    public int Sort(Hero a, Hero b)
    {
       return Soldier.SortById(a, b);
    }

    public void RenewHeroImpact()
    {
        // Sums FinalLeadership (for example 120 + 80 gives 200); assigning HeroImpact then
        // recomputes FightingPower and raises its event even if the sum is unchanged.
        int impact = 0;
        for (int i = 0; i < this.Heros.Count; i++)
        {
            impact += this.Heros[i].FinalLeadership;
        }
        this.HeroImpact = impact;
    }


    /// <summary>
    /// Overload matching the Action&lt;Hero&gt; signature of Event_Heros_Changed and of the hero
    /// events.
    /// </summary>
    public void RenewHeroImpact(Hero whichHero)
    {
        RenewHeroImpact();
    }

    /// <summary>
    /// 在该将领为此兵种的主将时,若将领升级,触发该将领对应兵种战力的更新.
    /// </summary>
    /// <param name="whichHero"></param>
    private void HeroChangeHandlerForFightingPower(Hero whichHero)
    {
		// Detaches from every previously tracked hero, including ones just removed, then attaches
		// to each current hero, so no hero keeps stale handlers and none is subscribed twice.
		for (int i = 0; i < heroListForLevelUpEvent.Count; i++)
		{
			heroListForLevelUpEvent[i].Event_LevelChanged -= RenewFightingPower;
			heroListForLevelUpEvent [i].Event_FinalPropertyChanged -= RenewFightingPower;
            heroListForLevelUpEvent[i].Event_FinalPropertyChanged -= RenewHeroImpact;
		}
		heroListForLevelUpEvent.Clear ();

		for (int i = 0; i < mHeroList.Count; i++)
		{
			mHeroList[i].Event_LevelChanged += RenewFightingPower;
			mHeroList[i].Event_FinalPropertyChanged += RenewFightingPower;
            mHeroList[i].Event_FinalPropertyChanged += RenewHeroImpact;
			heroListForLevelUpEvent.Add(mHeroList[i]);
		}
    }

    public void RenewFightingPower()
    {
        Int64 tempTroopsPower;
        Int64 tempGreneralPower;
        Int64 finalPower = 0;

        tempTroopsPower = 0;
        // Troop part: population × (attack + defence), scaled by 1 + HeroImpact/1000, plus
        // population × HP. For example, 100 men with attack 20 and defence 10 give 3000; an impact
        // of 500 makes it 4500; HP 50 adds 5000, for 9500.
        tempTroopsPower = PopulationCount * (mSoldier.FinalAttack + mSoldier.FinalDefence);

        tempTroopsPower = Convert.ToInt64((HeroImpact / 1000f + 1) * tempTroopsPower);

        tempTroopsPower += PopulationCount * mSoldier.FinalHP;


        tempGreneralPower = 0;

        for (int i = 0; i < Heros.Count; i++)
        {
            // Heroes with HP of 0 or less add nothing. Each living hero adds (Evaluation × 10000 +
            // max(force, wisdom) × 1000 + max(ELevel, 0) × 10000) × skill factor: Evaluation 2,
            // force 80 and ELevel 3 at factor 0.3 give 130000 × 0.3 = 39000.
            if (Heros[i].HP > 0)
            {
                float isA = GetHeroFightingPowerFactor(Heros[i]);
                tempGreneralPower += Convert.ToInt64((Heros[i].HeroData.Evaluation * 10000f + Math.Max(Heros[i].FinalForce, Heros[i].FinalWisdom) * 1000 + Math.Max(Heros[i].ELevel, 0) * 10000) * isA);
            }
        }
        
        // Half of each part in integer steps, with the troop part divided by 10 first:
        // 9500/10*5/10 = 475 and 39000*5/10 = 19500, giving 19975.
        finalPower = (tempTroopsPower / 10 * 5 / 10 + tempGreneralPower * 5 / 10);
        if (finalPower > Int64.MaxValue)
        {
            Debug.LogWarning("RenewFightingPower : amount Exceed the Max int32 Value");
            finalPower = Int64.MaxValue;
        }
        // A storage that still has soldiers never reports a power below 1.
        if (finalPower <= 0 && PopulationCount > 0)
        {
            finalPower = 1;
        }
        int tmpFinalP = Convert.ToInt32(finalPower);
        if (tmpFinalP <= 0 && PopulationCount > 0)
        {
            tmpFinalP = 1;
        }
        this.FightingPower = tmpFinalP;
    }

    public void RenewFightingPower(Hero whichHero)
    {
        RenewFightingPower();
    }

    /// <summary>
    /// 按将领已解锁的主动技能(Type == 2)个数得出战力系数.
    /// </summary>
    /// <param name="pHero"></param>
    /// <returns></returns>
    private float GetHeroFightingPowerFactor(Hero pHero)
    {
        // Counts skills that are unlocked and of Type 2: 0 gives 0.01, 1 gives 0.1, 2 gives 0.3, 3
        // gives 0.5 and 4 gives 1. Five or more, a null hero or a null skill list give 0, which
        // cancels the hero's contribution.
        if (pHero != null && pHero.heroSkillList != null)
        {
            int unlockedCount = 0;
            for (int i = 0; i < pHero.heroSkillList.Count; i++)
            {
                if (!pHero.heroSkillList[i].IsLocked && pHero.heroSkillList[i].skillData.Type == 2)
                {
                    unlockedCount++;
                }
            }
            switch (unlockedCount)
            {
                case 0:
                    return 0.01f;
                case 1:
                    return 0.1f;
                case 2:
                    return 0.3f;
                case 3:
                    return 0.5f;
                case 4:
                    return 1f;
                default:
                    return 0f;
            }
        }
        return 0f;
    }
}

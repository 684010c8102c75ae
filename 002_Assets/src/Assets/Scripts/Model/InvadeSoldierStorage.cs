/*
 * A hero storage that overrides both members with the same InArmy state and invadeSoldier type as
 * BaseSoldierStorage.
 */
using UnityEngine;
using SLGSanGuo.Manager;


public class InvadeSoldierStorage : BaseSoldierStorage
{

    public InvadeSoldierStorage(Soldier pSoldier)
        : base(pSoldier)
    {
        
    }

    public override HeroState HeroStateInThisStorage
    {
        get { return HeroState.InArmy; }
    }
    public override HeroStorageType HeroStorageType
    {
     
        get { return HeroStorageType.invadeSoldier; }
    }
}

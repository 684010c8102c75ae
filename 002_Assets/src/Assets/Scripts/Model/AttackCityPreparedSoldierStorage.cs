/*
 * A hero storage for soldiers being prepared for a city attack; it reuses BaseSoldierStorage and
 * only reports AttackCityPrepared as hero state and attackCityPreparedSoldier as storage type.
 */
using UnityEngine;
using SLGSanGuo.Manager;


/// <summary>
/// 出征军队的数据
/// </summary>
public class AttackCityPreparedSoldierStorage : BaseSoldierStorage
{

    public AttackCityPreparedSoldierStorage(Soldier pSoldier)
        : base(pSoldier)
    {
        
    }



    public override HeroState HeroStateInThisStorage
    {
        get { return HeroState.AttackCityPrepared; }
    }
    public override HeroStorageType HeroStorageType
    {
     
        get { return HeroStorageType.attackCityPreparedSoldier; }
    }
    
    
}

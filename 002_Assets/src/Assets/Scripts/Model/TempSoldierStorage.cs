/*
 * A hero storage whose PopulationCount setter writes through to the Soldier, while reads stay
 * clamped by the base getter.
 */
using UnityEngine;
using SLGSanGuo.Manager;


public class TempSoldierStorage : BaseSoldierStorage
{

    public TempSoldierStorage(Soldier pSoldier)
        : base(pSoldier)
    {
        
    }

    public override int PopulationCount
    {
        get
        {
            return base.PopulationCount;
        }
        set
        {
            mSoldier.PopulationCount = value;
        }
    }
}

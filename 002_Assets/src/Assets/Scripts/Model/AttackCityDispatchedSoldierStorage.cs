/*
 * Holds no state; the constructor takes a Soldier without storing it.
 */
using UnityEngine;

public class AttackCityDispatchedSoldierStorage
{

    public AttackCityDispatchedSoldierStorage(Soldier pSoldier)
    {

    }
}

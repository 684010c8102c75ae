// 兵种类型. values = SoldierData.ArmyType (SoldierId / 1000)
public enum ArmyType
{
    QiangBing = 1,
    DunBing = 2,
    GongBing = 3,
    QiBing = 4,
}

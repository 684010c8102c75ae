// values = SoldierData.ID (thousands = ArmyType: 1xxx spear, 2xxx shield, 3xxx bow, 4xxx cavalry)
public enum SoldierId
{
    None = 0,
    ID_0 = None,
    MinBing = 1001,
    JiBing = 1002,
    ZhuanJia = 2001,
    GangJiaBing = 2002,
    ZhongQiBing = 4001,
}

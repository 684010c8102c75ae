// values = BuildingData.ID
public enum BuildingId
{
    None = 0,
    /// <summary>
    /// ID_0 and None are the same value 0, so a switch can have only one case label for the two of
    /// them.
    /// </summary>
    ID_0 = None,
    House = 1001,
    Field = 1002,
    Mill = 1003,
    WoodField = 1004,
    RockField = 1005,
    StoreHouse = 1006,
    Tower = 1007,
    Wall = 1008,
    HeroTrainHouse = 1009,
    ArmyTrainHouse = 1010,
    ArmyAcademy = 1011,
    Altar = 1012,
    FactionBattleWall = 2001,
    FactionBattleTower = 2002,
}

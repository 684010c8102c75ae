// values = ResourceData.ID (1000 gold, 1001 civilian, 1002-1999 city resources, 2xxx equipment, 3xxx war books, 4xxx others; 11001 AP agent, +50000 hero soul, +60000 prop, +70000 soldier)
public enum ResourceId
{
    Gold = 1000,
    Civilian = 1001,
    Wheat = 1002,
    Food = 1003,
    Wood = 1004,
    Stone = 1005,
    Brick = 1006,
    Diamond = 4001,
    GouYu = 4002,
    SoulEssence = 4003,
    SweepCard = 4004,
    Medal = 4005,
    FamilyCoin = 4006,
    FactionBattleMedal = 4007,
}

// 武将状态 (text key hero_state_{n}; server "busy": 0 free, 3 family team, 4 attack-city prepared, 6 attack-city army)
public enum HeroState
{
    Free = 0,
    InArmy = 1,
    InBuilding = 2,
    FamilyTeamIdle = 3,
    AttackCityPrepared = 4,
    FamilyTeamProcess = 5,
    AttackCityDispatched = 6,
    FamilyTeamFinished = 7,
}

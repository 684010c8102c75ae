// values = SoldierData.ID (the server's "armyid" is a soldier id)
public enum ArmyId
{
    None = 0,
}

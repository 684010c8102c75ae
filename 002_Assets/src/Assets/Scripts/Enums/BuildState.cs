// 建筑建造状态
public enum BuildState
{
    /// <summary>
    /// Explicit values 0-2; BuildingState's three constants all equal InConstruction.
    /// </summary>
    None = 0,
    InConstruction = 1,
    Built = 2,
}

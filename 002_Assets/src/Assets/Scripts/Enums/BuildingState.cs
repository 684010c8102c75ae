// 建筑状态：另一些文件对 Building.BuildState 用的名字，都是 BuildState 的值
public static class BuildingState
{
    /// <summary>
    /// All three constants equal BuildState.InConstruction, so comparing against any of them gives
    /// the same result.
    /// </summary>
    public const BuildState Construction = BuildState.InConstruction;
    public const BuildState Building = BuildState.InConstruction;
    public const BuildState building = BuildState.InConstruction;
}

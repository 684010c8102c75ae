/// <summary>
/// 城池的四座城门(营位), 服务器 gateArmys 的 gate: 1-4
/// </summary>
public enum GateId
{
    East = 1,
    South = 2,
    West = 3,
    North = 4,
}

/// <summary>
/// 势力战地图格子的地形, 值为 FactionTerrainDatas 的 ID(地图数据 FactionMapDatas.rowColumn 中的值).
/// 1006(湖)也是空格子(0)使用的不可走地形.
/// </summary>
public enum FactionTerrainID
{
    Farm = 1001,            // 田地
    Road = 1002,            // 道路
    BlockRoad = 1003,       // 路障
    Forest = 1004,          // 树林
    Hill = 1005,            // 山丘
    Lake = 1006,            // 湖泊
    FerryCrossing = 1007,   // 渡口
    Ship = 1008,            // 船
    Flower = 1009,          // 花田
    Rail = 1010,            // 栅栏
    BigCity = 1011,         // 大城
}

/// <summary>
/// 提供需要动态图集的精灵（由 DynamicAtlasProvider 填充图集）
/// </summary>
public interface IDynamicSpritesProvider
{
    UISprite[] DynamicSprites { get; set; }
}

// 提交给 SDK 的场景 (sceneValue)
public enum OpertaeType
{
    BaseCityLevel = 4,
}

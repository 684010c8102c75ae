// 物品类型 (1=资源 2=英雄 3=士兵 4=元宝 5=体力, as FamilyUI reads the rewards). values = reward type numbers in the tables' reward lists and the server's rewards["type"]
public enum ItemType
{
    Resource = 1,
    Hero = 2,
    Soldier = 3,
    YuanBao = 4,
    AP = 5,
    Prop = 6,
    HeroSoul = 7,
    VIP = 8,
    VipExp = 9,
    Contribution = 10,
}

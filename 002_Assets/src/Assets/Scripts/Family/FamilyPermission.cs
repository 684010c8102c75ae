/// <summary>
/// 家族管理权限. 各职位拥有哪些权限由 FamilyUI.CheckHasPermission 判断:
/// 族长拥有全部; 副族长可 announce/slogan/mail/declareWar/levelUp/kickMember; 成员没有.
/// </summary>
public enum FamilyPermission
{
    setting,        // 修改家族名称和图标
    announce,       // 修改公告
    slogan,         // 修改宣言和加入条件
    mail,           // 群发邮件
    declareWar,     // 宣战
    levelUp,        // 家族升级
    dismiss,        // 解散家族
    kickMember,     // 踢出成员
    appoint,        // 任命职位
}

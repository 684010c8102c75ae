/*
 * Builds family requests, all on teamHandler routes: creation, lookup, membership, settings, chat,
 * check-in, mail, roles, shop, red packets, family teams and pet donations. Settings changes share
 * the modify route, which takes parallel opts and vals arrays where each name in opts pairs with
 * the value at the same index. Every helper goes through Instance.CallRequest with the mask.
 */
using GOLib.Tool;
using UnityEngine;
using SimpleJson;

/// <summary>
/// 家族相关的请求内容.
/// </summary>
public partial class NetworkManager
{
	/// <summary>
	/// 创建家族.
	/// </summary>
	/// <param name="icon">家族图标</param>
	/// <param name="name">家族名称</param>
	/// <param name="callback">回调方法</param>
    public static void CreateFamily(int icon, string name, System.Action<JsonObject> callback)
    {
        // The icon id and name are sent unchecked; name problems come back as reply codes.
        JsonObject request = new JsonObject();
        request["icon"] = icon;
        request["name"] = name;
        Instance.CallRequest("game.teamHandler.create", request, callback);
    }

	/// <summary>
	/// 拉取家族数据.
	/// </summary>
	/// <param name="chatTime">聊天时间</param>
	/// <param name="callback">回调方法</param>
    public static void GetFamilyInfo(long chatTime, System.Action<JsonObject> callback)
    {
        // chattime is sent with the info request.
        JsonObject request = new JsonObject();
        request["chattime"] = chatTime;
        Instance.CallRequest("game.teamHandler.info", request, callback);
    }

	/// <summary>
	/// 拉取家族详细数据.
	/// </summary>
	/// <param name="familyId">家族Id</param>
	/// <param name="callback">回调方法</param>
    public static void GetFamilySummaryInfo(int familyId, System.Action<JsonObject> callback)
    {
        // familyId goes as "teamid" in this and the lookup calls below.
        JsonObject request = new JsonObject();
        request["teamid"] = familyId;
        Instance.CallRequest("game.teamHandler.summary", request, callback);
    }

	/// <summary>
	/// 查询家族.
	/// </summary>
	/// <param name="callback">回调方法</param>
    public static void SearchAllFamily(System.Action<JsonObject> callback)
    {
        // Empty payload on the search route.
        JsonObject request = new JsonObject();
        Instance.CallRequest("game.teamHandler.search", request, callback);
    }

	/// <summary>
	/// 根据家族Id查询家族.
	/// </summary>
	/// <param name="familyId">家族Id</param>
	/// <param name="callback">回调方法</param>
    public static void SearchFamilyByID(int familyId, System.Action<JsonObject> callback)
    {
        // Looks up one family by its id.
        JsonObject request = new JsonObject();
        request["teamid"] = familyId;
        Instance.CallRequest("game.teamHandler.findByID", request, callback);
    }

	/// <summary>
	/// 加入家族.
	/// </summary>
	/// <param name="familyId">家族Id</param>
	/// <param name="callback">回调方法</param>
    public static void JoinFamily(int familyId, System.Action<JsonObject> callback)
    {
        // Sends the family id to join.
        JsonObject request = new JsonObject();
        request["teamid"] = familyId;
        Instance.CallRequest("game.teamHandler.join", request, callback);
    }

	/// <summary>
	/// 离开家族.
	/// </summary>
	/// <param name="callback">回调方法</param>
    public static void QuitFamily(System.Action<JsonObject> callback)
    {
        // Empty payload; the player leaving is taken from playerUid.
        JsonObject request = new JsonObject();
        Instance.CallRequest("game.teamHandler.exit", request, callback);
    }

	/// <summary>
	/// 解散家族.
	/// </summary>
	/// <param name="callback">回调方法</param>
    public static void DismissFamily(System.Action<JsonObject> callback)
    {
        // Empty payload on the dismiss route. Members' clients are told through the teamDismiss
        // push.
        JsonObject request = new JsonObject();
        Instance.CallRequest("game.teamHandler.dismiss", request, callback);
    }

	/// <summary>
	/// 踢出成员.
	/// </summary>
	/// <param name="uid">玩家uid</param>
	/// <param name="callback">回调方法</param>
    public static void KickMember(int uid, System.Action<JsonObject> callback)
    {
        // The member's uid goes as "peerid".
        JsonObject request = new JsonObject();
        request["peerid"] = uid;
        Instance.CallRequest("game.teamHandler.kick", request, callback);
    }

	/// <summary>
	/// 拉取家族日志.
	/// </summary>
	/// <param name="callback">回调方法</param>
    public static void GetFamilyLog(System.Action<JsonObject> callback)
    {
        // Empty payload on the log route.
        JsonObject request = new JsonObject();
        Instance.CallRequest("game.teamHandler.log", request, callback);
    }

	/// <summary>
	/// 修改家族图标.
	/// </summary>
	/// <param name="familyIconId">家族图标Id</param>
	/// <param name="familyIconOutlineId">家族图标外边框Id</param>
	/// <param name="iconString">图标动态加载字符串</param>
	/// <param name="callback">回调方法</param>
    public static void ChangeFamilyIcon(int familyIconId, int familyIconOutlineId, string iconString, System.Action<JsonObject> callback)
    {
        JsonObject request = new JsonObject();
        // Three settings in one modify. Example: icon 5 with outline 2 sends opts [icon, outline,
        // iconStr] and vals ["5", "2", iconString].
        request["opts"] = new string[] { "icon", "outline", "iconStr" };
        request["vals"] = new string[] { familyIconId.ToString(), familyIconOutlineId.ToString(), iconString };
        Instance.CallRequest("game.teamHandler.modify", request, callback);
    }

	/// <summary>
	/// 修改家族名字.
	/// </summary>
	/// <param name="familyName">家族名</param>
	/// <param name="callback">回调方法</param>
    public static void ChangeFamilyName(string familyName, System.Action<JsonObject> callback)
    {
        JsonObject request = new JsonObject();
        // One-pair modify with the name as its only value.
        request["opts"] = new string[] { "name" };
        request["vals"] = new string[] { familyName };
        Instance.CallRequest("game.teamHandler.modify", request, callback);
    }

	/// <summary>
	/// 修改家族入住等级.
	/// </summary>
	/// <param name="newMinLevel">新的等级</param>
	/// <param name="callback">回调方法</param>
    public static void ChangeFamilyJoinMinLevel(int newMinLevel, System.Action<JsonObject> callback)
    {
        JsonObject request = new JsonObject();
        request["opts"] = new string[] { "minlv" };
        // vals is an int array here, while the other modify helpers send strings.
        request["vals"] = new int[] { newMinLevel };
        Instance.CallRequest("game.teamHandler.modify", request, callback);
    }

	/// <summary>
	/// 修改家族口号.
	/// </summary>
	/// <param name="newSlogan">新的口号</param>
	/// <param name="requireCityLevel">入住等级</param>
	/// <param name="callback">回调方法</param>
    public static void ChangeFamilySlogan(string newSlogan, int requireCityLevel, System.Action<JsonObject> callback)
    {
        JsonObject request = new JsonObject();
        // Two settings in one call: slogan and minlv, with the level converted to a string.
        request["opts"] = new string[] { "slogan", "minlv" };
        request["vals"] = new string[] { newSlogan, requireCityLevel.ToString() };
        Instance.CallRequest("game.teamHandler.modify", request, callback);
    }

	/// <summary>
	/// 修改家族公告.
	/// </summary>
	/// <param name="announcement">新的公告内容</param>
	/// <param name="callback">回调方法</param>
    public static void ChangeFamilyAnnouncement(string announcement, System.Action<JsonObject> callback)
    {
        JsonObject request = new JsonObject();
        request["opts"] = new string[] { "bulletin" };
        // The bulletin value goes in a JsonArray, and the array is logged before sending.
        request["vals"] = new JsonArray();
        (request["vals"] as JsonArray).Add(announcement);
        Debug.LogWarning(request["vals"]);
        Instance.CallRequest("game.teamHandler.modify", request, callback);
    }

	/// <summary>
	/// 家族聊天发送信息.
	/// </summary>
	/// <param name="words">语句</param>
	/// <param name="callback">回调方法</param>
    public static void FamilySpeak(string words, System.Action<JsonObject> callback)
    {
        // Sends the words as given on the speak route.
        JsonObject request = new JsonObject();
        request["words"] = words;
        Instance.CallRequest("game.teamHandler.speak", request, callback);
    }

	/// <summary>
	/// 家族签到.
	/// </summary>
	/// <param name="callback">回调方法</param>
    public static void FamilyCheckIn(System.Action<JsonObject> callback)
    {
        // Empty payload on the checkin route.
        JsonObject request = new JsonObject();
        Instance.CallRequest("game.teamHandler.checkin", request, callback);
    }

	/// <summary>
	/// 升级家族.
	/// </summary>
	/// <param name="callback">回调方法</param>
    public static void FamilyUpgrade(System.Action<JsonObject> callback)
    {
        // Empty payload on the upgrade route.
        JsonObject request = new JsonObject();
        Instance.CallRequest("game.teamHandler.upgrade", request, callback);
    }

	/// <summary>
	/// 家族内发送邮件.
	/// </summary>
	/// <param name="title">邮件标题</param>
	/// <param name="content">邮件内容</param>
	/// <param name="callback">回调方法</param>
    public static void FamilyEmailAll(string title, string content, System.Action<JsonObject> callback)
    {
        // Title and content go unchanged.
        JsonObject request = new JsonObject();
        request["title"] = title;
        request["content"] = content;
        Instance.CallRequest("game.teamHandler.mail", request, callback);
    }

	/// <summary>
	/// 家族内任命成员.
	/// </summary>
	/// <param name="uid">玩家uid</param>
	/// <param name="role">家族职位Id</param>
	/// <param name="callback">回调方法</param>
    public static void FamilyAppoint(int uid, FamilyRole role, System.Action<JsonObject> callback)
    {
        JsonObject request = new JsonObject();
        // role is the FamilyRole converted to int.
        request["peerid"] = uid;
        request["role"] = System.Convert.ToInt32(role);
        Instance.CallRequest("game.teamHandler.appoint", request, callback);
    }

	/// <summary>
	/// 购买家族商店物品.
	/// </summary>
	/// <param name="pos">位置</param>
	/// <param name="rid">商品资源Id</param>
	/// <param name="num">数量</param>
	/// <param name="callback">回调方法</param>
    public static void BuyFamilyShopItem(int pos, int rid, int num, System.Action<JsonObject> callback)
    {
        JsonObject request = new JsonObject();
        // Same pos, rid and num payload as the other shops, on the family route.
        request["pos"] = pos;
        request["rid"] = rid;
        request["num"] = num;
        Instance.CallRequest("game.teamHandler.shopBuy", request, callback);
    }

	/// <summary>
	/// 拉取家族商店数据.
	/// </summary>
	/// <param name="callback">回调方法</param>
    public static void GetFamilyShopData(System.Action<JsonObject> callback)
    {
        // Empty payload on the family shopData route.
        JsonObject request = new JsonObject();
        Instance.CallRequest("game.teamHandler.shopData", request, callback);
    }

	/// <summary>
	/// 手动刷新家族商店数据.
	/// </summary>
	/// <param name="callback">回调方法</param>
    public static void RefreshFamilyShopData(System.Action<JsonObject> callback)
    {
        // Empty payload on the family shopRefresh route.
        JsonObject request = new JsonObject();
        Instance.CallRequest("game.teamHandler.shopRefresh", request, callback);
    }

	/// <summary>
	/// 拉取家族敌人记录数据.
	/// </summary>
	/// <param name="callback">回调方法</param>
    public static void GetFamilyEnemyLog(System.Action<JsonObject> callback)
    {
        // Empty payload on the enemyGet route.
        JsonObject request = new JsonObject();
        Instance.CallRequest("game.teamHandler.enemyGet", request, callback);
    }

	/// <summary>
	/// 家族红包发送.
	/// </summary>
	/// <param name="yuanBaoAmount">元宝数量</param>
	/// <param name="packetCount">红包总数量</param>
	/// <param name="callback">回调方法</param>
    public static void SendFamilyMoneyPacket(int yuanBaoAmount, int packetCount, System.Action<JsonObject> callback)
    {
        JsonObject request = new JsonObject();
        // Sends the total amount and the number of packets; the split is not computed here.
        request["ybnum"] = yuanBaoAmount;
        request["packetnum"] = packetCount;
        Instance.CallRequest("game.teamHandler.moneyPacketSend", request, callback);
    }

	/// <summary>
	/// 拉取家族红包列表.
	/// </summary>
	/// <param name="callback">回调方法</param>
    public static void GetFamilyMoneyPacketList(System.Action<JsonObject> callback)
    {
        // Empty payload on the moneyPacketList route.
        JsonObject request = new JsonObject();
        Instance.CallRequest("game.teamHandler.moneyPacketList", request, callback);
    }

	/// <summary>
	/// 领取家族红包.
	/// </summary>
	/// <param name="packetId">家族红包Id</param>
	/// <param name="callback">回调方法</param>
    public static void ReceiveFamilyMoneyPacket(int packetId, System.Action<JsonObject> callback)
    {
        JsonObject request = new JsonObject();
        // Claims one packet by id.
        request["packetid"] = packetId;
        Instance.CallRequest("game.teamHandler.moneyPacketRecv", request, callback);
    }

	/// <summary>
	/// 拉取红包详情.
	/// </summary>
	/// <param name="packetId">家族红包Id</param>
	/// <param name="callback">回调方法</param>
    public static void GetFamilyMoneyPacketDetailInfo(int packetId, System.Action<JsonObject> callback)
    {
        JsonObject request = new JsonObject();
        // Reads one packet's details by id.
        request["packetid"] = packetId;
        Instance.CallRequest("game.teamHandler.moneyPacketDetail", request, callback);
    }

	/// <summary>
	/// 报名家族队伍.
	/// </summary>
	/// <param name="familyId">家族Id</param>
	/// <param name="heroId">武将Id</param>
	/// <param name="teamId">队伍Id</param>
	/// <param name="callback">回调方法</param>
    public static void JoinFamilyTeam(int familyId, int heroId, long teamId, System.Action<JsonObject> callback)
    {
        JsonObject request = new JsonObject();
        // familyId goes as teamid and the team id as formid; teamId is a long.
        request["teamid"] = familyId;
        request["heroid"] = heroId;
        request["formid"] = teamId;
        Instance.CallRequest("game.teamHandler.groupSignup", request, callback);
    }

	/// <summary>
	/// 退出家族队伍.
	/// </summary>
	/// <param name="familyId">家族Id</param>
	/// <param name="heroId">武将Id</param>
	/// <param name="callback">回调方法</param>
    public static void QuitFamilyTeam(int familyId, int heroId, System.Action<JsonObject> callback)
    {
        JsonObject request = new JsonObject();
        // Quitting names the family and the hero, but no team.
        request["teamid"] = familyId;
        request["heroid"] = heroId;
        Instance.CallRequest("game.teamHandler.groupRetreat", request, callback);
    }

	/// <summary>
	/// 拉取家族队伍数据.
	/// </summary>
	/// <param name="familyId">家族Id</param>
	/// <param name="callback">回调方法</param>
    public static void GetFamilyTeamData(int familyId, System.Action<JsonObject> callback)
    {
        // The family id goes as "teamid".
        JsonObject request = new JsonObject();
        request["teamid"] = familyId;
        Instance.CallRequest("game.teamHandler.groupData", request, callback);
    }

	/// <summary>
	/// 领取家族队伍奖励.
	/// </summary>
	/// <param name="familyId">家族Id</param>
	/// <param name="callback">回调方法</param>
    public static void GainFamilyTeamReward(int familyId, System.Action<JsonObject> callback)
    {
        JsonObject request = new JsonObject();
        // Claims the team reward for the given family.
        request["teamid"] = familyId;
        Instance.CallRequest("game.teamHandler.groupReward", request, callback);
    }

	/// <summary>
	/// 捐献资源提升家族宠物等级.
	/// </summary>
	/// <param name="petId">宠物Id</param>
	/// <param name="resourceNum">资源数量</param>
	/// <param name="callback">回调方法</param>
    public static void FeedPetForLevel(int petId, int resourceNum, System.Action<JsonObject> callback)
    {
        JsonObject request = new JsonObject();
        // The amount goes as "resourceNum", the field a donateGrow push reports back.
        request["petID"] = petId;
        request["resourceNum"] = resourceNum;
        Instance.CallRequest("game.teamHandler.donateGrowMetal", request, callback);
    }

	/// <summary>
	/// 捐献资源积累家族宠物光环.
	/// </summary>
	/// <param name="petId">宠物Id</param>
	/// <param name="resourceNum">资源数量</param>
	/// <param name="callback">回调方法</param>
    public static void FeedPetForHalo(int petId, int resourceNum, System.Action<JsonObject> callback)
    {
        JsonObject request = new JsonObject();
        request["petID"] = petId;
        // The amount goes as "spiritNum", matching the field of the donateHalo push.
        request["spiritNum"] = resourceNum;
        Instance.CallRequest("game.teamHandler.donateHaloMetal", request, callback);
    }

	/// <summary>
	/// 激活家族宠物光环.
	/// </summary>
	/// <param name="petId">宠物Id</param>
	/// <param name="callback">回调方法</param>
    public static void ActivePetHalo(int petId, System.Action<JsonObject> callback)
    {
        JsonObject request = new JsonObject();
        // Only the pet id is sent; the startHalo push carries the start time.
        request["petID"] = petId;
        Instance.CallRequest("game.teamHandler.startHalo", request, callback);
    }
}

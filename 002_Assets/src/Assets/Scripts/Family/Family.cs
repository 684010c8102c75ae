/*
 * Holds the player's family as parsed from server info objects and keeps its members, chat lines,
 * pets and owned cities in lists that callers read directly. ParseData updates fields key by key
 * and keeps old values for absent keys. When teamid differs from the current ID, it first wipes
 * the members, pets, cities and declared-war city. Level, Activeness, ChatNeedUpdate and
 * HasNewMoneyPacket raise their Action events from their setters. Chat lines all enter through
 * AppendChat, which inserts time rows, and pets are created once per id through GetOrAddPet.
 */
using System;
using System.Collections.Generic;
using SimpleJson;
using SLGSanGuo.DataClass;

/// <summary>
/// 家族(帮派)数据: 基本信息, 成员, 聊天, 兽核(宠物), 领地城池.
/// 由 game.teamHandler.info / search / findByID 的 "info" 填充.
/// </summary>
public class Family
{
    /// <summary>
    /// 聊天列表中两条发言相隔超过此时间(毫秒)时插入一条时间行
    /// </summary>
    public const long CHAT_TIME_GAP = 5 * 60 * 1000L;

    /// <summary>
    /// These are plain public Action fields, so any caller can replace or clear them; each one is
    /// invoked from the matching property setter.
    /// </summary>
    public Action Event_LevelChanged;
    public Action Event_ActivenessChanged;
    public Action Event_UnreadMessage;
    public Action Event_HasNewMoneyPacket;

    private int level;
    private int activeness;
    private int memberNumber;
    private bool chatNeedUpdate;
    private int hasNewMoneyPacket;

    private List<FamilyMember> memberList = new List<FamilyMember>();
    private List<CommonChatData> chatList = new List<CommonChatData>();
    private List<FamilyPet> petList = new List<FamilyPet>();
    private Dictionary<int, FamilyPet> petDict = new Dictionary<int, FamilyPet>();
    private List<int> ownCityList = new List<int>();

    #region 属性

    public int ID { get; private set; }
    public string Name { get; private set; }
    public int FamilyIconId { get; private set; }
    public int FamilyIconOutlineId { get; private set; }
    public string FamilyIconString { get; private set; }
    public string Announcement { get; set; }
    public string Slogan { get; set; }
    public int MinLevelToEnter { get; set; }
    public int DeclareWarCityId { get; set; }

    public int Level
    {
        get { return level; }
        // Raises Event_LevelChanged on every assignment, even when the value is unchanged;
        // ParseData compares first to avoid that.
        set
        {
            level = value;
            if (Event_LevelChanged != null)
                Event_LevelChanged();
        }
    }

    /// <summary>
    /// 活跃度(升级用)
    /// </summary>
    public int Activeness
    {
        get { return activeness; }
        set
        {
            activeness = value;
            if (Event_ActivenessChanged != null)
                Event_ActivenessChanged();
        }
    }

    public FamilyLevelData LevelData
    {
        // Looked up on every get from the current level, so it follows Level without caching.
        get { return DataManager.GetFamilyLevelData(level); }
    }

    public int MemberNumber
    {
        // Comes from "nmember" in ParseData until ParseMemberList overwrites it with the actual
        // list count.
        get { return memberNumber; }
    }

    public List<FamilyMember> MemberList
    {
        get { return memberList; }
    }

    /// <summary>
    /// 收到 teamSpeak 推送时置为 true, 通知有未读消息
    /// </summary>
    public bool ChatNeedUpdate
    {
        get { return chatNeedUpdate; }
        set
        {
            chatNeedUpdate = value;
            // The event fires only when the flag is set to true; setting it back to false is
            // silent.
            if (chatNeedUpdate && Event_UnreadMessage != null)
                Event_UnreadMessage();
        }
    }

    /// <summary>
    /// 聊天列表(含时间行 ChatType.chatTime)
    /// </summary>
    public List<CommonChatData> ChatList
    {
        get { return chatList; }
    }

    /// <summary>
    /// 列表中最后一条发言(不算时间行), 用于拉取之后的新消息
    /// </summary>
    public CommonChatData LastFamilyChatInList
    {
        get
        {
            // Scans from the end and skips time rows; returns null when the list is empty or holds
            // only time rows.
            for (int i = chatList.Count - 1; i >= 0; i--)
            {
                if (chatList[i].chatType != ChatType.chatTime)
                    return chatList[i];
            }
            return null;
        }
    }

    /// <summary>
    /// 是否有可领的红包(0/1)
    /// </summary>
    public int HasNewMoneyPacket
    {
        get { return hasNewMoneyPacket; }
        set
        {
            hasNewMoneyPacket = value;
            // Fires on every assignment, including when the value stays the same.
            if (Event_HasNewMoneyPacket != null)
                Event_HasNewMoneyPacket();
        }
    }

    public List<FamilyPet> PetList
    {
        get { return petList; }
    }

    public Dictionary<int, FamilyPet> PetDict
    {
        get { return petDict; }
    }

    /// <summary>
    /// 家族占领的城池
    /// </summary>
    public List<int> OwnCityList
    {
        get { return ownCityList; }
    }

    #endregion

    #region 解析

    public static Family Parse(JsonObject info)
    {
        Family family = new Family();
        family.ParseData(info);
        return family;
    }

    public void ParseData(JsonObject info)
    {
        // teamid and name are read without a ContainsKey check, unlike every other field in this
        // method.
        int newId = Convert.ToInt32(info["teamid"]);
        // ID starts at 0, so the first parse of a real family also takes this branch, clearing
        // lists that are still empty.
        if (newId != ID)
        {
            // 换了家族, 旧的成员/兽核/城池作废
            memberList.Clear();
            petList.Clear();
            petDict.Clear();
            ownCityList.Clear();
            DeclareWarCityId = 0;
        }
        ID = newId;
        Name = Convert.ToString(info["name"]);
        // Optional keys fall back to the current value, so a partial info object changes only the
        // keys it carries.
        FamilyIconId = GetInt(info, "icon", FamilyIconId);
        FamilyIconOutlineId = GetInt(info, "outline", FamilyIconOutlineId);
        FamilyIconString = info.ContainsKey("iconStr") ? Convert.ToString(info["iconStr"]) : FamilyIconString;
        Announcement = info.ContainsKey("bulletin") ? Convert.ToString(info["bulletin"]) : Announcement;
        Slogan = info.ContainsKey("slogan") ? Convert.ToString(info["slogan"]) : Slogan;
        MinLevelToEnter = GetInt(info, "minlv", MinLevelToEnter);
        memberNumber = GetInt(info, "nmember", memberNumber);
        DeclareWarCityId = GetInt(info, "pkCityID", DeclareWarCityId);
        // The city list is replaced only when myCityIDs is present; otherwise the previous cities
        // stay.
        if (info.ContainsKey("myCityIDs"))
        {
            ownCityList.Clear();
            foreach (object cityId in info["myCityIDs"] as JsonArray)
                ownCityList.Add(Convert.ToInt32(cityId));
        }

        // The setters run only on a real change, so listeners are not notified again when a
        // repeated push carries the same level, for example 3 to 3.
        int newLevel = GetInt(info, "level", level);
        if (newLevel != level)
            Level = newLevel;
        int newActiveness = GetInt(info, "active", activeness);
        if (newActiveness != activeness)
            Activeness = newActiveness;
    }

    public void ParseMemberList(JsonArray members)
    {
        // Replaces the whole list and resets memberNumber to its count, overriding any earlier
        // nmember value.
        memberList.Clear();
        foreach (JsonObject item in members)
            memberList.Add(FamilyMember.Parse(item));
        memberNumber = memberList.Count;
    }

    /// <summary>
    /// 解析聊天记录, 追加到列表尾; clear 为 true 时先清空(家族已更换)
    /// </summary>
    public void ParseChatList(JsonArray chats, bool clear = false)
    {
        if (clear)
            chatList.Clear();
        if (chats == null)
            return;

        // last starts as the newest real line. With clear set to true it is null, so the first
        // item is always taken.
        CommonChatData last = LastFamilyChatInList;
        foreach (JsonObject item in chats)
        {
            CommonChatData chat = CommonChatData.FromJson(item);

            // 已经在列表里的不再加入
            if (last != null && chat.time <= last.time)
                continue;
            AppendChat(chat);
            last = chat;
        }
    }

    /// <summary>
    /// 自己发言成功后加入列表
    /// </summary>
    public void AddPlayerSpeak(CommonChatData chatData)
    {
        // This path skips the time check that ParseChatList does. A later fetch then drops any
        // server line whose time is not newer than this one.
        AppendChat(chatData);
    }

    /// <summary>
    /// 解析兽核列表: 表中的每只兽核都有一项(未召唤为0级), 再填入服务器数据
    /// </summary>
    public void ParsePetList(JsonArray pets)
    {
        // Table pets are created first, so pets not yet summoned appear at level 0. If the table
        // data is null, this step is skipped.
        FamilyPetDatas petDatas = DataManager.GetFamilyPetDatas();
        if (petDatas != null)
        {
            foreach (FamilyPetData data in petDatas.list)
                GetOrAddPet(data.ID);
        }

        // Server entries update existing pets or add ones the table lacks, and absent keys keep
        // old values. petList is not cleared here; only ParseData clears it on a family change.
        foreach (JsonObject item in pets)
        {
            FamilyPet pet = GetOrAddPet(Convert.ToInt32(item["petID"]));
            pet.Level = GetInt(item, "level", pet.Level);
            pet.Exp = GetInt(item, "resourceNum", pet.Exp);
            pet.HaloExp = GetInt(item, "spiritNum", pet.HaloExp);
            if (item.ContainsKey("time"))
                pet.LastHaloActiveTime = Convert.ToInt64(item["time"]);
        }
    }

    #endregion

    public bool ContainsPlayer(int uid)
    {
        // Linear scan over the member list; it returns false while the list is empty or not yet
        // parsed.
        foreach (FamilyMember member in memberList)
        {
            if (member.uid == uid)
                return true;
        }
        return false;
    }

    private void AppendChat(CommonChatData chat)
    {
        CommonChatData last = LastFamilyChatInList;
        // A time row is added for the first line or when the gap exceeds CHAT_TIME_GAP. Lines at t
        // and t+300000 share a block, while t+300001 starts a new one.
        if (last == null || chat.time - last.time > CHAT_TIME_GAP)
        {
            CommonChatData timeRow = new CommonChatData();
            timeRow.chatType = ChatType.chatTime;
            // The time row takes the new line's time, so it marks when the following block starts.
            timeRow.time = chat.time;
            chatList.Add(timeRow);
        }
        chatList.Add(chat);
    }

    private FamilyPet GetOrAddPet(int petId)
    {
        FamilyPet pet;
        if (!petDict.TryGetValue(petId, out pet))
        {
            // The pet keeps the family ID at the moment it is created, so ParseData should set ID
            // before pets are parsed.
            pet = new FamilyPet(petId, ID);
            petDict.Add(petId, pet);
            petList.Add(pet);
        }
        return pet;
    }

    private static int GetInt(JsonObject data, string key, int defaultValue)
    {
        return data.ContainsKey(key) ? Convert.ToInt32(data[key]) : defaultValue;
    }
}

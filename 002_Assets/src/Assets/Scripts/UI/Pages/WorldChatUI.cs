using System;
using System.Collections.Generic;
using UnityEngine;
using SimpleJson;

public class WorldChatUI : BaseUI
{
    public void AddPlayerToChatBlacklist(long uid) { }
    public void ButtonCloseOnClick() { }
    public void MarkAsNeedUpdateWroldChatData() { }
    public void PrepareChatToPlayer(int playerId, int platformId, string playerName, int iconId, int vip, int serverId, int infoType, string familyName, int cityLevel) { }
    public void ReceivePrivateChatData(JsonObject data, bool oversea) { }
    public void SetToPageShowState() { }
    void Start()
    {
        UISystem.Instance.worldChatUI = this;
        pageGameObject.SetActive(false);
    }

    public void Init()
    {
    }
}

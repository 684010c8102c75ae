using System;
using System.Collections.Generic;
using UnityEngine;
using SimpleJson;

public class PlayerInfoUI : BaseUI
{
    public void ChangeMyIcon(int headIconId) { }
    public void EnterMeWithFamilyId(int familyId) { }
    public void EnterMeWithPlayerInfoTypeAndPlayerId(PlayerInfoType type, int playerId, PKType pkType, Vassal vassal = null) { }
    void Start()
    {
        UISystem.Instance.playerInfoUI = this;
        pageGameObject.SetActive(false);
    }

    public void Init()
    {
    }
}

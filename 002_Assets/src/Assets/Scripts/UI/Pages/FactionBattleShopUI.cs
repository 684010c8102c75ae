using System;
using System.Collections.Generic;
using UnityEngine;
using SimpleJson;

public class FactionBattleShopUI : BaseUI
{
    public List<FactionBattleShopOfficerItem> officerItemList = new List<FactionBattleShopOfficerItem>();
    public void RefreshInfo() { }
    public void ShowOfficerButton() { }
    public void UpdatePos() { }
    void Start()
    {
        UISystem.Instance.factionBattleShopUI = this;
        pageGameObject.SetActive(false);
    }

    public void Init()
    {
    }
}

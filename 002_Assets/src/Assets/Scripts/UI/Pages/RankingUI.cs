using System;
using System.Collections.Generic;
using UnityEngine;
using SimpleJson;

public class RankingUI : BaseUI
{
    public List<ACRankingData> AcRankingList = new List<ACRankingData>();
    public ACRankingData KoRankingData;
    public Action Event_RankPageClose;
    public void RefreshForACRankingData() { }
    void Start()
    {
        UISystem.Instance.rankingUI = this;
        pageGameObject.SetActive(false);
    }

    public void Init()
    {
    }
}

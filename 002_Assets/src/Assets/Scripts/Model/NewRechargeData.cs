/*
 * Plain data holders for recharge entries. NewRechargeDatas keeps entries both in a list and in an
 * int-keyed dictionary, plus an update flag, and NewRechargeData holds one entry's fields.
 */
using System.Collections.Generic;

public class NewRechargeDatas
{
    public bool isDataUpdated;
    /// <summary>
    /// The list and the dictionary are separate collections; nothing here fills one from the other,
    /// so callers must keep both consistent.
    /// </summary>
    public List<NewRechargeData> list = new List<NewRechargeData>();
    public Dictionary<int, NewRechargeData> dict = new Dictionary<int, NewRechargeData>();
}

public class NewRechargeData
{
    public int DailyGiftID;
    public int Gifts;
    public int ID;
    public string Image;
    public int LimitTimeReward;
    public string Name;
    public int Number;
    public int OverTimeReward;
    public string Price;
    public int Rebate;
    public int Reward;
    public int Rule;
    public int Type;

    public string ProductId;  // new recharge test 
    public string PriceName;  // new recharge test
    
    #region test purpose functions
    /// <summary>
    /// Copies all fifteen fields from the source onto this instance, and a null source leaves it
    /// unchanged. A field added to the class must also be added here, or copies will keep the old
    /// value.
    /// </summary>
    public void CopyData(NewRechargeData from)
    {
        if(from!=null)
        {
            this.DailyGiftID = from.DailyGiftID;
            this.Gifts = from.Gifts;
            this.ID = from.ID;
            this.Image = from.Image;
            this.LimitTimeReward = from.LimitTimeReward;
            this.Name = from.Name;
            this.Number = from.Number;
            this.OverTimeReward = from.OverTimeReward;
            this.Price = from.Price;
            this.Rebate = from.Rebate;
            this.Reward = from.Reward;
            this.Rule = from.Rule;
            this.Type = from.Type;
            this.ProductId = from.ProductId;
            this.PriceName = from.PriceName;
        }
    }
    #endregion
}

/*
 * Answers App Store purchases when no store is present. RequestProducts empties the product list.
 * StartPurchase queues the recharge data in PendingPurchases, sets LastResult to unpaid and logs,
 * so a purchase never completes here.
 */
using System;
using System.Collections.Generic;
using SimpleJson;
using UnityEngine;

/// <summary>
/// App Store 内购。此平台没有 App Store：购买请求只记录下来，回答“未付款”，永远不会自己付款
/// </summary>
public class IAPManager
{
    /// <summary>充值ID → App Store 商品ID（此平台没有 App Store 商品，表为空）</summary>
    public static Dictionary<string, string> Recharge2IAPMap = new Dictionary<string, string>();

    private static IAPManager instance;

    /// <summary>
    /// Created on the first call and reused afterwards.
    /// </summary>
    public static IAPManager GetInstance()
    {
        if (instance == null)
        {
            instance = new IAPManager();
        }
        return instance;
    }

    /// <summary>等待付款的购买（充值数据），此平台永远不会自己付款</summary>
    public List<NewRechargeData> PendingPurchases = new List<NewRechargeData>();
    /// <summary>向商店请求到的商品（没有商店：空）</summary>
    public List<string> Products = new List<string>();
    public bool IsProductsRequested { get; private set; }
    /// <summary>最近一次购买结果</summary>
    public string LastResult { get; private set; }

    public void RequestProducts()
    {
        IsProductsRequested = true;
        Products.Clear();
        Debug.Log("IAPManager.RequestProducts : no App Store on this platform, no products");
    }

    public void StartPurchase(NewRechargeData rechargeData)
    {
        if (rechargeData == null)
        {
            // A null recharge is ignored and leaves LastResult unchanged.
            return;
        }
        // Each call appends, so buying the same item twice queues it twice.
        PendingPurchases.Add(rechargeData);
        LastResult = "unpaid";
        Debug.Log(string.Format("IAPManager.StartPurchase {0} ({1}) : no App Store on this platform, nothing paid", rechargeData.ID, rechargeData.Name));
    }
}

// Stand-in for the DataEye analytics SDK wrapper (DataEyeTools): logs what the game reports instead of sending it.
using UnityEngine;

public static class DataEyeTools
{
    private static bool inited;

    public static void Init()
    {
        inited = true;
        Debug.Log("DataEyeTools.Init");
    }

    /// <summary>A payment went through: order, product (iap) id, amount, currency type, payment channel.</summary>
    public static void onChargeSuccess(string orderId, string iapId, double currencyAmount, string currencyType, string paymentType)
    {
        Debug.Log(string.Format("DataEyeTools.onChargeSuccess{0} order={1} iap={2} amount={3} currency={4} payment={5}",
            inited ? string.Empty : " (not inited)", orderId, iapId, currencyAmount, currencyType, paymentType));
    }
}

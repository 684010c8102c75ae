/*
 * Answers Android SDK calls when no SDK is present. Each method records its call in LastCall and
 * logs it, and the getters return an empty string. CallSdkPay only counts the request in
 * PayRequestCount and never pays.
 */
using UnityEngine;

/// <summary>
/// Android SDK 调用。此平台不是 Android：每个调用只记录被要求做什么；支付不会成功
/// </summary>
public static class AndroidInterfaces
{
    /// <summary>最近一次调用（名字和参数）</summary>
    public static string LastCall { get; private set; }
    /// <summary>SDK 支付次数（此平台从不付款）</summary>
    public static int PayRequestCount { get; private set; }

    private static void Record(string call)
    {
        // Overwritten on every call, so only the latest call is kept.
        LastCall = call;
        Debug.Log("AndroidInterfaces : " + call + " (no Android SDK on this platform)");
    }

    /// <summary>询问 SDK 是否有自己的退出框；没有 SDK，UISystem 保持“没有”(0)</summary>
    public static void CallCheckHasExitBox()
    {
        Record("CheckHasExitBox");
    }

    public static string CallGetAppVersion()
    {
        Record("GetAppVersion");
        // There is no SDK to ask, so callers get an empty version string.
        return string.Empty;
    }

    public static string CallGetChannel()
    {
        Record("GetChannel");
        return string.Empty;
    }

    public static void CallQuitGame()
    {
        Record("QuitGame");
    }

    /// <summary>SDK 支付：此平台没有 SDK，什么都没有付，也不会有 payDone</summary>
    public static void CallSdkPay(string uid, string productName, string price, string orderId, string callbackURL)
    {
        // Counted before logging, so every request is counted even though none is ever paid.
        PayRequestCount++;
        Record(string.Format("SdkPay uid={0} product={1} price={2} order={3} notify={4} : nothing paid", uid, productName, price, orderId, callbackURL));
    }

    public static void CallSubmitUserInfo(string userInfo)
    {
        Record("SubmitUserInfo " + userInfo);
    }

    public static void CallSubmitCachedUserInfo(string userInfo)
    {
        Record("SubmitCachedUserInfo " + userInfo);
    }
}

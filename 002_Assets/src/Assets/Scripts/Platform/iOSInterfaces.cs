/*
 * Answers iOS native calls when no iOS runtime is present. Every method stores its call name in
 * LastCall and logs it, and the version, channel and device-id getters all return an empty string.
 */
using UnityEngine;

/// <summary>
/// iOS 原生调用。此平台不是 iPhone：每个调用只记录被要求做什么
/// </summary>
public static class iOSInterfaces
{
    public static string LastCall { get; private set; }

    private static void Record(string call)
    {
        LastCall = call;
        Debug.Log("iOSInterfaces : " + call + " (no iOS on this platform)");
    }

    public static void CallGameFullyLoaded()
    {
        Record("GameFullyLoaded");
    }

    public static string CallGetAppVersion()
    {
        Record("GetAppVersion");
        return string.Empty;
    }

    public static string CallGetChannel()
    {
        Record("GetChannel");
        return string.Empty;
    }

    /// <summary>设备号：没有 iOS 设备，返回空（调用者另取）</summary>
    public static string CallGetDeviceUID()
    {
        Record("GetDeviceUID");
        return string.Empty;
    }
}

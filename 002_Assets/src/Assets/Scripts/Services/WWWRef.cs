using UnityEngine;

/// <summary>
/// 带引用计数的 WWW 请求（同一地址的多个加载共用一个请求）
/// </summary>
public class WWWRef
{
    /// <summary>
    /// Shared request; refCount counts the loads still using it.
    /// </summary>
    public WWW www;
    public int refCount;
}

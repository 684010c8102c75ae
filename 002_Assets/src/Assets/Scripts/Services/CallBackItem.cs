/*
 * Holds one NetworkManager request or reply, with either callback or callback2 set. The second
 * constructor chains to the first with a null callback and then fills callback2, so exactly one of
 * the two is non-null when the argument passed is non-null.
 */
using System;
using SimpleJson;

/// <summary>
/// NetworkManager 的请求/回复项：发出的请求（重发用）或收到、排队等 Update 派发的回复
/// </summary>
public class CallBackItem
{
    /// <summary>
    /// Null when the item was built with the two-argument constructor.
    /// </summary>
    public Action<JsonObject> callback;
    public Action<JsonObject, JsonObject> callback2;
    /// <summary>服务器回复（请求项为 null）</summary>
    public JsonObject data;
    /// <summary>路由</summary>
    public string requestKey;
    /// <summary>发出的消息</summary>
    public JsonObject msg;
    public bool needMask;
    public bool justOne;

    public CallBackItem(Action<JsonObject> callback, JsonObject data, string requestKey, JsonObject msg, bool needMask, bool justOne)
    {
        this.callback = callback;
        this.data = data;
        this.requestKey = requestKey;
        this.msg = msg;
        this.needMask = needMask;
        this.justOne = justOne;
    }

    public CallBackItem(Action<JsonObject, JsonObject> callback2, JsonObject data, string requestKey, JsonObject msg, bool needMask, bool justOne)
        : this((Action<JsonObject>)null, data, requestKey, msg, needMask, justOne)
    {
        this.callback2 = callback2;
    }
}

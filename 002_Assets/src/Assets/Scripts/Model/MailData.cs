using SimpleJson;

/// <summary>
/// 邮件类型：
/// 1.	系统邮件
/// 2.	战报邮件
/// 3.	礼物邮件
/// 4.	联盟邮件
///  
/// 5. 订阅更新公告，根据from判断更新来自哪个平台？1IOS 2Android 3Web
///    如果玩家点击查看，则需要转到对应的网址
/// </summary>
public class MailData
{
    public int Id;
    public string title = null;
    public string content = null;
    public string from = null;
    /// <summary>
    /// Mail kind as listed in the class summary, numbered 1 to 5. It is 0 until assigned.
    /// </summary>
    public int type = 0;
    public long begin;                        // 邮件发送时间
    public bool read = false;

    public bool hasAttachment = false;       // 邮件附件
    public JsonObject mailRewards = null;             // 邮件附件内容
    public int pkLogId = 0;                  // 战报id 值为0表示没有战报内容
}

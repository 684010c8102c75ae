/*
 * Routes one chat entry to the matching sub-item (time row, own message or other player's message)
 * and hides the other two.
 */
using UnityEngine;

/// <summary>
/// 聊天列表的一行：按聊天数据选用时间行、自己的发言或别人的发言（各是一个 CommonChatItem），只显示选中的那个
/// </summary>
public class ChatAgentItem : MonoBehaviour
{
    public CommonChatItem timeChatItem;
    public CommonChatItem myChatItem;
    public CommonChatItem otherChatItem;

    private CommonChatData mCommonChatData;

    public CommonChatData CommonChatData
    {
        get
        {
            return mCommonChatData;
        }
        set
        {
            mCommonChatData = value;
            CommonChatItem shownItem = null;
            if (mCommonChatData != null)
            {
                // Time rows take precedence. Otherwise the sender's uid compared with Player.UID
                // decides own versus other.
                if (mCommonChatData.chatType == ChatType.chatTime)
                {
                    shownItem = timeChatItem;
                }
                else if (mCommonChatData.uid == Player.UID)
                {
                    shownItem = myChatItem;
                }
                else
                {
                    shownItem = otherChatItem;
                }
            }
            // All three are toggled on every assignment, so a reused row shows only the current
            // kind, and null data hides all of them.
            foreach (CommonChatItem item in new CommonChatItem[] { timeChatItem, myChatItem, otherChatItem })
            {
                item.gameObject.SetActive(item == shownItem);
            }
            if (shownItem != null)
            {
                // The chosen sub-item is activated before it receives the data.
                shownItem.CommonChatData = mCommonChatData;
            }
        }
    }
}

/*
 * Renders one chat line, either a time separator or a message bubble sized to its text, and opens
 * a player-info dialog when the speaker's head icon is clicked. Player info comes from a small
 * static cache shared by every chat item. The cache is checked before any request is sent and is
 * filled from server replies in GetPlayerInfoCallback.
 */
using System.Collections.Generic;
using UnityEngine;
using SimpleJson;


public class CommonChatItem : MonoBehaviour {
    
	public UILabel speakerNameLabel;
	public UILabel timeLabel;
	public UILabel wordsLabel;
	public HeadIconForScaleItem headIconItem;
	public VipItem vipItem;
	public UISprite wordsBackgroundSprite;
	
	private CommonChatData commonChatData;
    /// <summary>
    /// Shared by all instances, so info fetched through one chat line is reused when any line for
    /// the same player is clicked.
    /// </summary>
    private static List<PlayerInfo> cachedPlayerInfoList = new List<PlayerInfo>();
    private static int cacheListIndex = 0;
	
	public CommonChatData CommonChatData {
		get {
			return this.commonChatData;	
		}	
		set {
			commonChatData = value;
			if (commonChatData != null){
				if(commonChatData.chatType == ChatType.chatTime)
				{
					// Chat time is milliseconds since the Unix epoch; the epoch is converted to
					// local time first, so adding the offset yields local time, e.g. 3,600,000
					// gives one hour after the local epoch.
					System.DateTime dateTime1 = new System.DateTime(1970, 1, 1);
					System.DateTime timeZone = dateTime1.ToLocalTime();
					System.DateTime dateTime = timeZone.AddMilliseconds((long)commonChatData.time);
				    System.String dateTimeStr = ""; 
					// Separators dated today show only the clock time; older ones include the
					// date.
					if(dateTime.Date == System.DateTime.Now.Date)
					{
					    dateTimeStr = dateTime.ToString("HH:mm:ss");
                        timeLabel.text = dateTimeStr;
					}
					else
					{
						dateTimeStr =  dateTime.ToString("yyyy/MM/dd HH:mm:ss");
						timeLabel.text  = dateTimeStr;
					}
				}
				else
				{
                    if (
                        commonChatData.chatType == ChatType.myPrivateChat ||
                        commonChatData.chatType == ChatType.myOverseaPrivate
                    )
                    {
                        speakerNameLabel.text =
                            string.Format(LocalizationTool.GetText("chat_to_"), commonChatData.receivePlayerName);
                    }
                    else
                    {
                        speakerNameLabel.text = commonChatData.playerName;
                    }
					System.DateTime dateTime1 =	new System.DateTime(1970, 1, 1);
					System.DateTime timeZone = dateTime1.ToLocalTime();
				    System.DateTime dateTime =	timeZone.AddMilliseconds((long)commonChatData.time);
					string dateTimeStr = dateTime.ToString("HH:mm:ss");
					timeLabel.text = dateTimeStr;
	            	
	            	// Resetting the width to 355 before setting the text makes it wrap at that
	            	// maximum, so printedSize below measures this message rather than the previous
	            	// one's width.
	            	wordsLabel.width = 355;
	            	
		            wordsLabel.text = commonChatData.words;
					
		            // Bubble width is the text width plus 28 padding, at least 86: a printed width
		            // of 40 gives 68, raised to 86, and 300 gives 328. The label then shrinks to
		            // its printed width plus 1, and the bubble height is the label height plus 10.
		            int wordsWidth = 28 + Mathf.RoundToInt(wordsLabel.printedSize.x);
		            if (wordsWidth < 86) wordsWidth = 86;
		            wordsBackgroundSprite.width = wordsWidth;
		            wordsLabel.width = Mathf.RoundToInt(wordsLabel.printedSize.x) + 1;
					wordsBackgroundSprite.height = 10 + wordsLabel.height;
		            headIconItem.HeadIconId = commonChatData.headIconId;
		            vipItem.VipLevel = commonChatData.vip;
				}
            }
		}
	}
	
	public void HeadIconOnClick () {
        if (commonChatData != null)
        {
            // Only world, private and the two oversea types react; the click sound plays for all
            // four, but the oversea types stop before any lookup.
            if (commonChatData.chatType == ChatType.world || commonChatData.chatType == ChatType.privateChat || 
                commonChatData.chatType == ChatType.oversea || commonChatData.chatType == ChatType.overseaPrivate)
            {
                SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
                if (commonChatData.chatType == ChatType.oversea || commonChatData.chatType == ChatType.overseaPrivate)//海外平台不显示玩家详细
                {
                    return;
                }

                //优化，先从玩家数据缓存队列里查询当前点击的playerInfo，不能获取时再从服务端取数据
                PlayerInfo cachedInfo = TyrToGetCachedPlayerInfo(commonChatData.uid);
                // A cache hit opens the dialog at once; a miss asks the server, and
                // GetPlayerInfoCallback opens the dialog when the reply arrives.
                if (cachedInfo != null)
                {
                    UISystem.ShowPlayerInfoDialog(cachedInfo);
                }
                else
                {
                    NetworkManager.GetPlayerInfo(commonChatData.uid, commonChatData.serverId, GetPlayerInfoCallback);
                }
            }
        }
    }
	
	private void GetPlayerInfoCallback (JsonObject data) {
        var errorCode = System.Convert.ToInt32(data["code"]);

        Debug.Log(string.Format("GetPlayerInfoCallback --------------- with code:{0} data:{1}", errorCode, data));

        // A non-OK reply is only logged, so no dialog opens.
        if (errorCode == NetworkManager.CODE_OK)
        {
            PlayerInfo playerInfo = new PlayerInfo();
	        playerInfo.Reset();
	        playerInfo.Parse(data);
	        AddPlayerInfoToCache(playerInfo);
	        UISystem.ShowPlayerInfoDialog(playerInfo);
        }
    }

    private static PlayerInfo TyrToGetCachedPlayerInfo(int playerId)
    {
        // Linear search by player id; returns null when the player is absent.
        for (int i = 0; i < cachedPlayerInfoList.Count; i++)
        {
            if (cachedPlayerInfoList[i].playerId == playerId)
            {
                return cachedPlayerInfoList[i];
            }
        }
        return null;
    }

    //用列表来缓存多个playerInfo
    private static void AddPlayerInfoToCache(PlayerInfo whichPlayerInfo)
    {
        if (whichPlayerInfo != null)
        {
            // The list grows to four entries; after that, each new entry overwrites slot 0, 1 or 2
            // in turn, tracked by cacheListIndex.
            if (cachedPlayerInfoList.Count > 3)
            {
                cachedPlayerInfoList[cacheListIndex] = whichPlayerInfo;
                cacheListIndex++;
                if (cacheListIndex > 2)
                {
                    cacheListIndex = 0;
                }
            }
            else
            {
                 cachedPlayerInfoList.Add(whichPlayerInfo);
            }
        }
    }
}

/*
 * ServerData holds one entry of the server list, and ServerItem is its clickable row. SetContent
 * copies the entry's fields and builds the label. It also colours the label by status and routes
 * clicks to initialUI.ServerButtonOnClick. CopyConstruct copies another row's click handler, label
 * text and connection fields. OnClick plays a sound and raises the event with this row.
 */
using UnityEngine;
using System;

//this data is for all servers in the server list
public class ServerData
{
    public int areaId;
    public int serverId;
    public string serverName;
    public string host;
    public int port;
    public int status;
    public string statusStr;
}
public class ServerItem : MonoBehaviour
{

    public Action<ServerItem> Event_ServerButtonOnClick;

    public UISprite background;
    public UILabel serverName;


    public int serverId;
    public string serverNameStr;
    public string host;
    public int port;
    public int status;
    public string statusStr;

    public UISprite[] sprites;
    private string serverNameNoStatus;

    public string ServerNameNoStatus
    {
        get { return serverNameNoStatus; }
        set { serverNameNoStatus = value; }
    }

    void Start()
    {
        // Replaces the sprites array with one holding only the background.
        sprites = new UISprite[] { background };
    }

    public void CopyConstruct(ServerItem item)
    {
        Event_ServerButtonOnClick = item.Event_ServerButtonOnClick;
        serverName.text = item.serverName.text;
        serverNameNoStatus = item.serverNameNoStatus;

        serverId = item.serverId;
        host = item.host;
        port = item.port;
        status = item.status;
        statusStr = item.statusStr;
    }

    /// <summary>
    /// Label is "name(status)", with the area name in front when showArea is true; e.g. area "A",
    /// name "S1", status "new" gives "A S1(new)".
    /// </summary>
    public void SetContent(ServerData data,bool showArea = false, string areaName = "")
    {

        Event_ServerButtonOnClick = new Action<ServerItem>(UISystem.Instance.initialUI.ServerButtonOnClick);
        
        
        if (showArea)
        {
            ServerName.text = string.Format("{0} {1}({2})", areaName, data.serverName, data.statusStr);
        }
        else
        {
            ServerName.text = string.Format("{0}({1})", data.serverName, data.statusStr);
        }
        // The name without status is kept separately so callers can show the plain name.
        serverNameNoStatus = data.serverName;
        serverId = data.serverId;
        host = data.host;
        port = data.port;
        status = data.status;
        statusStr = data.statusStr;
        
        serverNameStr = data.serverName;

        // Status 0 wraps the label in a grey NGUI colour tag. Statuses 1, 2 and 3 use the Constant
        // format strings, and any other value leaves the label uncoloured.
        if (status == 0)
        {
            ServerName.text = string.Format("[808080]{0}[-]", ServerName.text);
        }
        else if (status == 1)
        {
            ServerName.text = string.Format(Constant.Str_COLOR_C, ServerName.text);
        }
        else if (status == 2)
        {
            ServerName.text = string.Format(Constant.Str_COLOR_S, ServerName.text);
        }else if (status == 3)
        {
            ServerName.text = string.Format(Constant.Str_COLOR_Prepare, ServerName.text);
        }
    }

    public UILabel ServerName
    {
        get { return serverName; }
        set { serverName = value; }
    }

    /// <summary>
    /// Plays the click sound, then passes this row to the handler if one is set.
    /// </summary>
    public void OnClick()
    {
        SoundSystem.Instance.PlayUISFX(sfxClipName.sfx_button_press);
        if (Event_ServerButtonOnClick != null)
        {
            Event_ServerButtonOnClick(this);
        }
    }
}

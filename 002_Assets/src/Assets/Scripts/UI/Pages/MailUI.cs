using System;
using System.Collections.Generic;
using UnityEngine;
using SimpleJson;

public class MailUI : BaseUI
{
    public bool DataDirty;
    public bool showPkLog;
    public Action<bool> Event_HasUnreadMail;
    void Start()
    {
        UISystem.Instance.mailUI = this;
        pageGameObject.SetActive(false);
    }

    public void Init()
    {
    }
}

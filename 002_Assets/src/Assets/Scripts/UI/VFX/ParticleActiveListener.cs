/*
 * Relays this GameObject's enable, disable and destroy events to whatever delegates are attached,
 * and does nothing when none are set.
 */
using UnityEngine;
using System;

/// <summary>
/// 通知物体（粒子特效）的激活状态变化和销毁
/// </summary>
public class ParticleActiveListener : MonoBehaviour
{
    public Action<bool> Event_ActiveState_Changed;
    public Action Event_Destroyed;

    void OnEnable()
    {
        if (Event_ActiveState_Changed != null)
        {
            // Raised with true on enable and with false on disable, so one handler can follow the
            // active state.
            Event_ActiveState_Changed(true);
        }
    }

    void OnDisable()
    {
        if (Event_ActiveState_Changed != null)
        {
            Event_ActiveState_Changed(false);
        }
    }

    void OnDestroy()
    {
        if (Event_Destroyed != null)
        {
            Event_Destroyed();
        }
    }
}

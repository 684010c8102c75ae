using UnityEngine;

/// <summary>
/// 载入界面：登录背景图 (ArtRes/Login.unity3d 的 login_main)，由 UISystem.LoadReplacementFont 载入后交给登录界面
/// </summary>
public class GameLoadUI : MonoBehaviour
{
    public UITexture backgroundTexture;
}

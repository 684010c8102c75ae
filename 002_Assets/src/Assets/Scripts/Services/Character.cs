using UnityEngine;

/// <summary>
/// 地图上的玩家角色（FogOfWarControl 跟随的对象）
/// </summary>
public class Character : MonoBehaviour
{
}

/*
 * Spawns skill effects at a world position from prefabs loaded by enum name under Resources/VFX,
 * caching each loaded prefab per SkillVFX value in a lazily created singleton.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 技能特效：从 Resources/VFX/{名字} 实例化特效放到指定位置
/// </summary>
public class VFXManager
{
    private static VFXManager instance;

    public static VFXManager GetInstance()
    {
        if (instance == null)
        {
            instance = new VFXManager();
        }
        return instance;
    }

    private Dictionary<SkillVFX, GameObject> prefabDict = new Dictionary<SkillVFX, GameObject>();

    /// <summary>最近播放的特效</summary>
    public SkillVFX LastPlayed { get; private set; }

    public ParticleSystem PlayVFX(SkillVFX vfx, Vector3 position)
    {
        GameObject prefab;
        // A missing or destroyed cached prefab is reloaded; a failed load caches null and is
        // retried on the next call.
        if (!prefabDict.TryGetValue(vfx, out prefab) || prefab == null)
        {
            prefab = Resources.Load("VFX/" + vfx) as GameObject;
            prefabDict[vfx] = prefab;
        }
        // Without a prefab, an empty GameObject named after the effect gets a new ParticleSystem,
        // so a ParticleSystem is returned either way.
        GameObject go = prefab != null ? Object.Instantiate(prefab) as GameObject : new GameObject(vfx.ToString());
        go.transform.position = position;
        ParticleSystem particle = go.GetComponent<ParticleSystem>();
        if (particle == null)
        {
            particle = go.AddComponent<ParticleSystem>();
        }
        particle.Play();
        LastPlayed = vfx;
        return particle;
    }
}

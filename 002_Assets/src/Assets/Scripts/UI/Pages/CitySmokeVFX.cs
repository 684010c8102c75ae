/*
 * Places a pool of smoke particles on the active points of the point group that matches the
 * current city level. RenewActivePointList has to be called again whenever the city's appearance
 * changes, because it only reads hierarchy state at call time.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 主城炊烟: 只在当前城级显示的房屋上冒烟(同 CityFireVFX 的挂点结构)
/// </summary>
public class CitySmokeVFX : MonoBehaviour
{
    public List<Transform> smokePointsList = new List<Transform>();
    public List<GameObject> smokeParticleList = new List<GameObject>();

    List<Transform> mCurrentActivePointList = new List<Transform>();

    /// <summary>
    /// Renew active smoke points after the city appearance changed
    /// </summary>
    public void RenewActivePointList()
    {
        mCurrentActivePointList.Clear();
        // The level is clamped to the last group: with 4 groups and city level 6, group 3 is used.
        // An empty list gives -1, so no points are collected.
        int level = Mathf.Min(City.CityLevel, smokePointsList.Count - 1);
        if (level >= 0)
        {
            Transform points = smokePointsList[level];
            for (int i = 0; i < points.childCount; i++)
            {
                // activeInHierarchy also skips every point when the group object itself is
                // inactive.
                if (points.GetChild(i).gameObject.activeInHierarchy)
                {
                    mCurrentActivePointList.Add(points.GetChild(i));
                }
            }
        }
        for (int i = 0; i < smokeParticleList.Count; i++)
        {
            // Particle i is placed on point i. With 3 particles and 2 active points, particles 0
            // and 1 are placed and particle 2 is hidden; extra points beyond the particle count
            // get no smoke.
            bool active = i < mCurrentActivePointList.Count;
            smokeParticleList[i].SetActive(active);
            if (active)
            {
                smokeParticleList[i].transform.position = mCurrentActivePointList[i].position;
            }
        }
    }
}

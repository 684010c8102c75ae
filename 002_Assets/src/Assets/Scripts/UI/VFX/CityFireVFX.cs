/*
 * Plays fire particles at the fire points of the current city level and hides that level's city
 * map object while it burns. The object is shown again 13 s later if the city level has not
 * changed. Each particle is snapped to its point and then reparented under
 * ParticleSimpleManager.Layer. While this component is enabled, particle render queues follow
 * parentPanel. On disable, the particles pause and their render queues move to the layer's panel;
 * on enable, they resume if the timer is still running. A play request made while the object is
 * inactive is deferred through needPlay until OnEnable.
 */
using UnityEngine;
using System.Collections.Generic;

public class CityFireVFX : MonoBehaviour
{
    public UIPanel parentPanel;
    /// <summary>
    /// Indexed by City.CityLevel; the children of each entry are that level's fire points.
    /// </summary>
    public List<Transform> fireCityFirePointsList = new List<Transform>();
    /// <summary>
    /// Pool entry i is paired with fire point i, so it needs at least as many entries as the
    /// largest level's point count.
    /// </summary>
    public List<CityFireSubVFX> cityFireParticleList = new List<CityFireSubVFX>();

    List<Transform> mCurrentActivePointList = new List<Transform>();
    List<CityFireSubVFX> mPlayedParticleList = new List<CityFireSubVFX>();

    /// <summary>
    /// Negative means idle. PlayCityFire sets it to 13 s, and Update counts it down.
    /// </summary>
    float mTimer = -1f;
    bool isInited = false; 
    bool needPlay = false; 
    int mFiredCityLevel = 0; 

	// Use this for initialization
	void Start()
    {

    }

	// Update is called once per frame
	void Update () {
        if ( mTimer > 0f)
        {
            mTimer -= RealTime.deltaTime;
            // Uses RealTime.deltaTime. The map object is shown again only if the city is still at
            // the level that burned.
            if (mTimer < 0f && City.CityLevel == mFiredCityLevel)
            {
                UISystem.Instance.cityUI.cityContent.SetCityMapObjectVisible(UISystem.Instance.cityUI.cityContent.cityMapObjects[mFiredCityLevel],true);
            }
        }
    }

    /// <summary>
    /// Runs once: it turns off playOnAwake and ties each particle's render queue to parentPanel
    /// with offset 1.
    /// </summary>
    void Init()
    { 
        if (!isInited)
        {
            for (int i = 0; i < cityFireParticleList.Count; i++)
            {
                cityFireParticleList[i].particle.playOnAwake = false;
                cityFireParticleList[i].setRenderQueue.RelativePanel = parentPanel;
                cityFireParticleList[i].setRenderQueue.Offset = 1;
            }
            isInited = true;
        }
    }

    void OnDisable()
    {
        for (int i = 0; i < mPlayedParticleList.Count; i++)
        {
            //This one works better than stop
            mPlayedParticleList[i].particle.Pause(true);
            // Moves render order to the particle layer's own panel with offset -1 and refreshes it
            // immediately.
            mPlayedParticleList[i].setRenderQueue.RelativePanel = ParticleSimpleManager.Layer.GetComponent<UIPanel>();
            mPlayedParticleList[i].setRenderQueue.Offset = -1;
            mPlayedParticleList[i].setRenderQueue.RefreshRenderQueue();
        }
    }

    void OnEnable()
    {
        if (needPlay)
        {
            PlayCityFire();
            needPlay = false;
        }

        // Particles are resumed and returned to parentPanel's render order only while the timer
        // has not run out.
        if (mTimer < 0f)
            return;
        for (int i = 0; i < mPlayedParticleList.Count; i++)
        {
            if (mPlayedParticleList[i].particle.isPaused == true)
            {
                mPlayedParticleList[i].particle.Play(true);
            }
            mPlayedParticleList[i].setRenderQueue.RelativePanel = parentPanel;
            mPlayedParticleList[i].setRenderQueue.Offset = 1;
            mPlayedParticleList[i].setRenderQueue.RefreshRenderQueue();
        }
    }

    /// <summary>
    /// Renew mCurrentActivePointList
    /// </summary>
    void RenewActivePoints()
    {
        // Rebuilt from the current level's children each time the fire plays.
        mCurrentActivePointList.Clear();
        for (int i = 0; i < fireCityFirePointsList[City.CityLevel].childCount; i++)
        {
            mCurrentActivePointList.Add(fireCityFirePointsList[City.CityLevel].GetChild(i));
        }
    }

    /// <summary>
    ///  Handle CityFireVFX Play, called from UI animation event
    /// </summary>
    public void NeedPlayCityFire()
    {
        if (gameObject.activeSelf)
        {
            PlayCityFire();
        }
        else 
        {
            needPlay = true;
        }
    }

    /// <summary>
    /// Order matters: Init, then stopping the previous fire before the pool is reused, then
    /// refreshing the points for the current level.
    /// </summary>
    void PlayCityFire()
    {
        Init();
        StopCityFire();
        RenewActivePoints();
        for (int i = 0; i < mCurrentActivePointList.Count; i++)
        {
            // Parenting to the point and zeroing localPosition snaps the particle onto it.
            // Reparenting to the layer then keeps that world position, because setting
            // Transform.parent preserves it.
            cityFireParticleList[i].transform.parent = mCurrentActivePointList[i];
            cityFireParticleList[i].transform.localPosition = Vector3.zero;
            cityFireParticleList[i].transform.parent = ParticleSimpleManager.Layer.transform;
            cityFireParticleList[i].setRenderQueue.Offset = 1;
            cityFireParticleList[i].gameObject.SetActive(true);

            cityFireParticleList[i].particle.Play();
            mPlayedParticleList.Add(cityFireParticleList[i]);
        }

        mFiredCityLevel = City.CityLevel;
        UISystem.Instance.cityUI.cityContent.SetCityMapObjectVisible(UISystem.Instance.cityUI.cityContent.cityMapObjects[mFiredCityLevel],false);
        // 12.5 + 0.5 gives 13 s before Update restores the map object.
        mTimer = 12.5f + 0.5f;
    }

    void StopCityFire()
    {
        // Played entries were added in pool order from index 0, so index i in both lists refers to
        // the same particle.
        for (int i = 0; i < mPlayedParticleList.Count; i++)
        {
            mPlayedParticleList[i].particle.Stop();
            cityFireParticleList[i].gameObject.SetActive(false);
        }
        mPlayedParticleList.Clear();
    }
}

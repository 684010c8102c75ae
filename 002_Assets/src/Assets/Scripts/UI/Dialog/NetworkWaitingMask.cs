/*
 * Shows a blocking page while network requests are pending. Each ShowMask(true) and
 * ShowMask(false) is counted, so the page stays up until every request has reported back. The
 * single instance registers itself in Start, and ClearMask forces the count to zero.
 */
using UnityEngine;

public class NetworkWaitingMask : MonoBehaviour
{
    public static NetworkWaitingMask instance = null;
    public GameObject pageObject;
    private int requestCount = 0;

    static public int RequestCount
    {
        get
        {
            return Instance.requestCount;
        }
    }

    static public NetworkWaitingMask Instance
    {
        get
        {
            return instance;
        }
    }

    void Start()
    {
        // Instance is null until this Start runs, so a ShowMask before then only logs a warning.
        instance = this;
        pageObject.SetActive(false);
    }

    void OnEnable()
    {
    }

    void OnDisable()
    {
    }

    public bool IsShowing()
    {
        return requestCount > 0;
    }

    static public void ClearMask(bool clear)
    {
        Instance.UpdateNetworkWaitingMask(false, clear);
    }

    static public void ShowMask(bool show, string requestKey)
    {
        if (Instance != null)
        {
            Instance.UpdateNetworkWaitingMask(show, false, requestKey);
        }
        else
        {
            Debug.LogWarning("NetworkMask is NULL!!!");
        }
    }

    public void UpdateNetworkWaitingMask(bool show, bool clear = false, string requestKey = "")
    {
        if (clear)
        {
            requestCount = 0;
        }
        else
        {
            if (show)
            {
                requestCount++;
            }
            else
            {
                requestCount--;
            }
        }

        // The page shows for any count above zero and hides otherwise; for example, two shows and
        // one hide leave it visible.
        if (requestCount > 0)
        {
            if (!pageObject.activeSelf)
            {
                pageObject.SetActive(true);
            }
        }
        else
        {
            if (pageObject.activeSelf)
            {
                pageObject.SetActive(false);
            }
        }
    }
}

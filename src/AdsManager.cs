using GameSDK;
using UnityEngine.Events;

/// <summary>
/// The game's video ads, over the SDK's ads module.
/// </summary>
public class AdsManager
{
    static AdsManager _instance;

    public static AdsManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new AdsManager();
            }
            return _instance;
        }
    }

    AdsModule m_adsModule = SDKModulesManager.GetSDKModule<AdsModule>();

    /// <summary>
    /// Whether a rewarded video (the free diamond) can be shown.
    /// </summary>
    public static bool IsFreeVideoAvailable
    {
        get
        {
            return Instance.m_adsModule.IsIncentivizeAvailable();
        }
    }

    public bool IsVideoAdAvailable()
    {
        return m_adsModule.IsVideoAvailable();
    }

    public void ShowVideoAd()
    {
        m_adsModule.ShowVideo();
    }

    public void PrepareVideoAd()
    {
        m_adsModule.FetchVideo();
    }

    /// <summary>
    /// Shows the rewarded video (the free diamond); onWatched is called once it was watched to the end.
    /// </summary>
    public void ShowFreeVideo(UnityAction onWatched)
    {
        UnityEvent watched = new UnityEvent();
        watched.AddListener(onWatched);
        m_adsModule.ShowIncentivized(watched);
    }
}

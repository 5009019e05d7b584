using GameSDK;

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
}

namespace GameSDK
{
	// The ad network (Ads.AdNetwork) as AdsModule's ILowLevelAds
	public class NetworkAds : Ads.AdNetwork, ILowLevelAds
	{
	}
}

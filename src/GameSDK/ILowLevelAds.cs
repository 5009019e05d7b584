namespace GameSDK
{
	// An ad network under AdsModule; it answers through AdsModule's OnIncentivize (ad state, ad tag)
	public interface ILowLevelAds
	{
		void Init();
		void Deinit();
		bool IsIncentivizeAvailable();
		void FetchIncentivize();
		void ShowIncentivized();
		bool IsVideoAvailable();
		void ShowVideo();
		void FetchVideo();
	}
}

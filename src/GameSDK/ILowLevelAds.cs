namespace GameSDK
{
	// An ad network under AdsModule
	public interface ILowLevelAds
	{
		void Init();
		void Deinit();
	}
}

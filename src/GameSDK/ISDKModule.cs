/*
 * Contract for every SDK module; SDKModulesManager calls Init once, when it first creates the
 * module.
 */
namespace GameSDK
{
	public interface ISDKModule
	{
		void Init();
		void Update();
		void Deinit();
	}
}

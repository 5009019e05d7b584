using System;
using System.Collections.Generic;

namespace GameSDK
{
	public static class SDKModulesManager
	{
		private static Dictionary<Type, ISDKModule> m_Modules = new Dictionary<Type, ISDKModule>();

		/// <summary>
		/// The one module of the type; created and initialized on first use.
		/// </summary>
		public static T GetSDKModule<T>() where T : ISDKModule, new()
		{
			ISDKModule module;
			if (!m_Modules.TryGetValue(typeof(T), out module))
			{
				module = new T();
				module.Init();
				m_Modules.Add(typeof(T), module);
			}
			return (T)module;
		}
	}
}

/*
 * Wraps a lower-level ad backend for incentivized (rewarded) ads, video and interstitial calls.
 * Init creates a NetworkAds instance and gives it OnIncentivize as its callback. FetchIncentivize
 * and ShowIncentivized store the caller's UnityEvents in fields and then forward the request to
 * the backend. When the backend reports a state string, OnIncentivize fires the matching stored
 * event and clears that pair, so each stored callback fires at most once per request. Init must
 * run before any fetch, show or availability call, because those calls use CurentLowLevelAds
 * directly.
 */
using System.Collections.Generic;
using UnityEngine;
using  UnityEngine.Events;

namespace GameSDK
{
	public class AdsModule : ISDKModule
	{
		#region Callbacks
		/// <summary>
		/// Callbacks held between a request and the backend's state report; null means there is
		/// nothing to fire for that outcome.
		/// </summary>
		private UnityEvent m_Incentivize_OnFetchSuccessfully;
		private UnityEvent m_Incentivize_OnFetchFailed;
		private UnityEvent m_Incentivize_OnResultComplete;
		private UnityEvent m_Incentivize_OnResultInComplete;
		/// <summary>
		/// Clears both fetch callbacks together, so after an 'available' or 'fetch_failed' report
		/// neither outcome fires again until the next FetchIncentivize.
		/// </summary>
		private void ResetIncentivize_FetchEvents()
		{
			m_Incentivize_OnFetchSuccessfully = null;
			m_Incentivize_OnFetchFailed = null;
		}
		private void ResetIncentivize_ResultEvents()
		{
			m_Incentivize_OnResultComplete = null;
			m_Incentivize_OnResultInComplete = null;
		}
		#endregion

		#region ISDKModule implementation
		public ILowLevelAds CurentLowLevelAds { get; private set; }
		
		public void Init()
		{
			// The backend reports incentivized-ad progress through OnIncentivize; without this
			// assignment the stored callbacks would never be invoked.
			CurentLowLevelAds = new NetworkAds { OnIncentivize = OnIncentivize };

			if (CurentLowLevelAds != null)
				CurentLowLevelAds.Init();
		}

		public void Update()
		{
		}

		public void Deinit()
		{
			if (CurentLowLevelAds != null)
				CurentLowLevelAds.Deinit();
		}
		#endregion

		#region ILowLevelAds implementation
		/// <summary>
		/// Maps the backend's state string to a stored callback and does not read adTag. The show,
		/// hide, click, failed and audio states, and any unlisted state, do nothing. For example,
		/// 'incentivized_result_complete' invokes the completion event if one was passed and then
		/// nulls both result events.
		/// </summary>
		private void OnIncentivize(string adState, string adTag)
		{
			switch (adState)
			{
				case "incentivized_result_complete"	:
					if (m_Incentivize_OnResultComplete != null) m_Incentivize_OnResultComplete.Invoke();
					ResetIncentivize_ResultEvents();
					break;
				case "incentivized_result_incomplete" 	:
					if (m_Incentivize_OnResultInComplete != null) m_Incentivize_OnResultInComplete.Invoke();
					ResetIncentivize_ResultEvents();
					break;
					
				case "show" :
					break;
				case "hide":
					break;
				case "click":
					break;
				case "failed":
					break;
				case "available":
					if (m_Incentivize_OnFetchSuccessfully != null) m_Incentivize_OnFetchSuccessfully.Invoke();
					ResetIncentivize_FetchEvents();
					break;
				case "fetch_failed":
					if (m_Incentivize_OnFetchFailed != null) m_Incentivize_OnFetchFailed.Invoke();
					ResetIncentivize_FetchEvents();
					break;
				case "audio_starting":
					break;
				case "audio_finished":
					break;
			}
		}
		#endregion

		#region Basic Methods

		#region Interstitial

		public void FetchInterstitial()
		{}
		
		public bool IsInterstitialAvailable()
		{
			return false;
		}
		
		public void ShowInterstitial()
		{}
		#endregion
		
		#region Incentivize
		/// <summary>
		/// Overwrites any callbacks still waiting from a previous fetch, so only the latest caller
		/// is notified; passing null for either one means that outcome is ignored.
		/// </summary>
		public void FetchIncentivize(UnityEvent onFetchSuccessfully = null, UnityEvent onFetchFailed = null)
		{
			m_Incentivize_OnFetchSuccessfully = onFetchSuccessfully;
			m_Incentivize_OnFetchFailed = onFetchFailed;
			CurentLowLevelAds.FetchIncentivize();
		}
		
		public bool IsIncentivizeAvailable()
		{
			return CurentLowLevelAds.IsIncentivizeAvailable();
		}
		
		/// <summary>
		/// Callbacks are stored before the backend call so that the result the backend reports back
		/// finds them set.
		/// </summary>
		public void ShowIncentivized(UnityEvent OnResultComplete = null, UnityEvent OnResultInComplete = null)
		{
			m_Incentivize_OnResultComplete = OnResultComplete;
			m_Incentivize_OnResultInComplete = OnResultInComplete;
			CurentLowLevelAds.ShowIncentivized();
		}
		#endregion
		
		#region Video	
		public bool IsVideoAvailable()
		{
			return CurentLowLevelAds.IsVideoAvailable();
		}
		
		public void ShowVideo()
		{
			CurentLowLevelAds.ShowVideo();
		}
		
		public void FetchVideo()
		{
			CurentLowLevelAds.FetchVideo();
		}
		#endregion
		#endregion

		#region Properties
		public List<string> IAPIdentificators { get; set; }
		#endregion
	}
}

// Stands in for the ad network under GameSDK.AdsModule (rewarded and plain videos): it always has a video, and reports
// each video shown as watched to the end.
using System;
using System.Collections.Generic;

namespace Ads
{
    public class AdNetwork
    {
        /// <summary>What has been shown, in order: "incentivized" (a rewarded video) or "video".</summary>
        public static List<string> Shown = new List<string>();

        /// <summary>Where the network answers: (ad state, ad tag).</summary>
        public Action<string, string> OnIncentivize;

        public void Init()
        {
        }

        public void Deinit()
        {
        }

        public bool IsIncentivizeAvailable()
        {
            return true;
        }

        public void FetchIncentivize()
        {
            OnIncentivize("available", "incentivized");
        }

        public void ShowIncentivized()
        {
            Shown.Add("incentivized");
            OnIncentivize("incentivized_result_complete", "incentivized");
        }

        public bool IsVideoAvailable()
        {
            return true;
        }

        public void ShowVideo()
        {
            Shown.Add("video");
        }

        public void FetchVideo()
        {
        }
    }
}

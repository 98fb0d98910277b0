// Stand-in for the YCoolSDK channel SDK: one ad node (banner, full-screen or rewarded video).
// Loading reports the ad as loaded; showing reports it as opened, watched (rewarded) and closed, synchronously;
// hiding prints a line.
using System;
using YCoolSDK.ChannelAds.Common;

namespace YCoolSDK.Channel
{
    public class ChannelAdsClient
    {
        private string _nodeIndex;

        public event EventHandler<EventArgs> OnAdLoaded;
#pragma warning disable CS0067 // an ad never fails to load here
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
#pragma warning restore CS0067
        public event EventHandler<EventArgs> OnAdOpening;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdRewarded;
        public event EventHandler<EventArgs> OnAdClosed;

        public void CreateChannelAds(string nodeIndex)
        {
            _nodeIndex = nodeIndex;
        }

        public void LoadChannelAds()
        {
            OnAdLoaded?.Invoke(this, EventArgs.Empty);
        }

        public void ShowChannelAds()
        {
            OnAdOpening?.Invoke(this, EventArgs.Empty);
            OnAdRewarded?.Invoke(this, new AdFailedToLoadEventArgs(_nodeIndex));
            OnAdClosed?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>Hides the node's ad (a banner); prints "[YCoolSDK] HideChannelAds N".</summary>
        public void HideChannelAds()
        {
            Console.WriteLine("[YCoolSDK] HideChannelAds " + _nodeIndex);
        }
    }
}

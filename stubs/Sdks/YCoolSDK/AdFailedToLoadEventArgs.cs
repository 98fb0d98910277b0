// Stand-in for the YCoolSDK channel SDK: the arguments of its ad failure and reward events.
using System;

namespace YCoolSDK.ChannelAds.Common
{
    public class AdFailedToLoadEventArgs : EventArgs
    {
        public AdFailedToLoadEventArgs(string message)
        {
            Message = message;
        }

        public string Message { get; }
    }
}

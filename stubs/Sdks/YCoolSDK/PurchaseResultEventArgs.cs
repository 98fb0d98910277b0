// Stand-in for the YCoolSDK channel SDK: the arguments of its payment events.
using System;

namespace YCoolSDK.ChannelSDK.Common
{
    public class PurchaseResultEventArgs : EventArgs
    {
        public PurchaseResultEventArgs(string message)
        {
            Message = message;
        }

        public string Message { get; }
    }
}

// Stand-in for the YCoolSDK channel SDK: the payment and event-tracking client.
// Purchases answer unpaid (OnPurchaseFailed) unless a test has set PayForTests; tracking prints one line per event.
using System;
using YCoolSDK.ChannelSDK.Common;

namespace YCoolSDK.Channel
{
    public class ChannelClient
    {
        /// <summary>Set by a test to make InitiatePurchase report a payment success.</summary>
        public static bool PayForTests;

#pragma warning disable CS0067 // initialisation never fails and no unpaid-for order is ever pending here
        public event EventHandler<PurchaseResultEventArgs> OnInitializeFailed;
        public event EventHandler<PurchaseResultEventArgs> OnResumePurchase;
#pragma warning restore CS0067
        public event EventHandler<PurchaseResultEventArgs> OnPurchaseSuccess;
        public event EventHandler<PurchaseResultEventArgs> OnPurchaseFailed;

        public void InitStoreClient()
        {
        }

        /// <summary>Asks for paid orders not yet delivered: there are none, so OnResumePurchase is not raised.</summary>
        public void CheckPay()
        {
        }

        public void OnExit()
        {
            Console.WriteLine("[YCoolSDK] OnExit: the channel's exit dialog was requested");
        }

        /// <summary>Success reports the product's description (the id the game maps back); failure reports a cancellation.</summary>
        public void InitiatePurchase(ProductInfo product)
        {
            if (PayForTests)
            {
                Console.WriteLine("[YCoolSDK] InitiatePurchase " + product.ProductId + ": paid (PayForTests)");
                OnPurchaseSuccess?.Invoke(this, new PurchaseResultEventArgs(product.Description));
            }
            else
            {
                Console.WriteLine("[YCoolSDK] InitiatePurchase " + product.ProductId + ": unpaid (cancelled)");
                OnPurchaseFailed?.Invoke(this, new PurchaseResultEventArgs("payment cancelled: " + product.ProductId));
            }
        }

        public void SetToutiaoRegister()
        {
            Console.WriteLine("[YCoolSDK] SetToutiaoRegister");
        }

        public void TrackEventReyun(string eventName, string eventType)
        {
            Console.WriteLine("[YCoolSDK] TrackEventReyun " + eventName + " " + eventType);
        }

        public void TrackEventUMeng(string eventName, string eventType)
        {
            Console.WriteLine("[YCoolSDK] TrackEventUMeng " + eventName + " " + eventType);
        }

        public void TrackEventTouTiao(string eventName, string eventType)
        {
            Console.WriteLine("[YCoolSDK] TrackEventTouTiao " + eventName + " " + eventType);
        }

        public void TrackEventYcool(string eventName, string eventType)
        {
            Console.WriteLine("[YCoolSDK] TrackEventYcool " + eventName + " " + eventType);
        }

        /// <summary>Calls a named channel method; answers the type's plain default (0 for int).</summary>
        public T Call<T>(string methodName)
        {
            return default(T);
        }
    }
}

/*
 * Platform-native services behind one interface: device facts such as density, form factor,
 * country and identifiers, plus web, store, rating, spinner, popup and currency-formatting calls,
 * and Google Analytics and AdWords calls. GoogleAnalytics reads it from MultiplatformManager and
 * skips sending when it is null.
 */
namespace LanvoRix
{
    /// <summary>
    /// Calls into the platform's native code (Android: NativeAndroidBindings).
    /// </summary>
    public interface INativeBindings
    {
        float Density { get; }

        DeviceFormFactor DeviceFormFactor { get; }

        string CountryCode { get; }

        string DeviceUUID { get; }

        string UniqueID { get; }

        string Referrer { get; }

        string DeviceOSVersion { get; }

        void RateThisApp(string appId, string title, string body);

        bool CanOpenWebpage(string url);

        bool IsAppInstalled(string app);

        void OpenWebpage(string url);

        string FormatCurrency(decimal amount, string currencySymbol);

        string[] GetPreferredLanguages();

        void ShowSpinner();

        void HideSpinner();

        void AdWordsReportConversion(string conversionId, string label, string value, bool isRepeatable);

        void OpenAppInStore(string appId, string appUrl, string referrer);

        void GoogleAnalyticsInitialize(string trackingId);

        void GoogleAnalyticsSendEvent(string category, string action, string label, long value);

        void GoogleAnalyticsSendView(string screen);

        void GoogleAnalyticsSendPurchase(string orderId, string productId, string name, string category, double euroPrice);

        bool RepositionAdmobBanner(int bottomMargin);

        void ShowPopup(string title, string message);

        /// <summary>
        /// An overload that takes the button text from the caller; the one above takes only a title
        /// and a message.
        /// </summary>
        void ShowPopup(string title, string message, string button);
    }
}

using UnityEngine;


namespace CIG
{
    /// <summary>
    /// Consent Requester. According to the European Economic Area's new rules, we need to ask for consent for
    /// privacy/personalized ads if the player is located in EU. This class is just a wrapper around the native
    /// Consent SDK.
    /// </summary>
    public static class ConsentRequester
    {
        #region Constants
        public const string ConsentDialogResultCancelled = "cancelled";
        #endregion


        #region Private Static Properties
        private static IConsentRequester _consentRequester;
        #endregion


        #region Constructor
        /// <summary>
        /// Initializes the <see cref="CIG.ConsentRequester"/> class.
        /// </summary>
        static ConsentRequester()
        {
            // Initialize the instances of the ConsentRequester depending on the current device.
#if UNITY_ANDROID
            _consentRequester = new AndroidConsentRequester();
#elif UNITY_IOS
            _consentRequester = new IOSConsentRequester();
#endif
        }
        #endregion


        #region Public API
        /// <summary>
        /// Shows the consent dialog.
        /// </summary>
        /// <param name="callbackGameObjectName">Callback game object name.</param>
        /// <param name="callbackMethodName">Callback method name.</param>
        public static void ShowConsentDialog(string callbackGameObjectName, string callbackMethodName)
        {
            _consentRequester.ShowConsentDialog(callbackGameObjectName, callbackMethodName);
        }


        /// <summary>
        /// Resets the Consent in Native
        /// </summary>
        public static void ResetConsent()
        {
            _consentRequester.ResetConsent();
        }
        #endregion


        #region Public Properties
        /// <summary>
        /// Gets a value indicating whether the device is Located in EU or not according to the native Consent SDK checks.
        /// </summary>
        /// <value><c>true</c> if is located in EU; otherwise, <c>false</c>.</value>
        public static bool IsLocatedInEU
        {
            get { return _consentRequester.IsLocatedInEU; }
        }


        /// <summary>
        /// Gets a value indicating whether we already requested consent or not in native.
        /// </summary>
        /// <value><c>true</c> if has requested consent; otherwise, <c>false</c>.</value>
        public static bool HasRequestedConsent
        {
            get { return _consentRequester.HasRequestedConsent; }
        }


        /// <summary>
        /// Gets a value indicating whether the player has given us consent or not to show personalized ads
        /// according to the native Consent SDK checks.
        /// </summary>
        /// <value><c>true</c> if we have consent; otherwise, <c>false</c>.</value>
        public static bool HasConsent
        {
            get { return _consentRequester.HasConsent; }
        }

        /// <summary>
        /// Gets a value indicating whether we have are currently displaying the consent dialog or not.
        /// </summary>
        /// <value><c>true</c> if the Consent Dialog is visible; otherwise, <c>false</c>.</value>
        public static bool IsShowingConsentDialog
        {
            get { return _consentRequester.IsShowingConsentDialog; }
        }


        /// <summary>
        /// Gets a value indicating whether this platform has an instance of ConsentRequester or not (i.e. if we can
        /// know or not if the user has given us consent for personalized ads)
        /// </summary>
        /// <value><c>true</c> if this instance is available on platform; otherwise, <c>false</c>.</value>
        public static bool IsAvailableOnPlatform
        {
            get { return _consentRequester != null; }
        }
        #endregion
    }
}

using System;
using UnityEngine;


namespace CIG
{
    /// <summary>
    /// The consent requester for Android platforms
    /// </summary>
    public class AndroidConsentRequester : IConsentRequester
    {
        #region Private Properties
        /// <summary>
        /// Every member looks this Java class up again per call. If the name does not match the
        /// native plugin, each call fails and returns its fallback.
        /// </summary>
        private const string NativeClassName = "net.obnevex.consentrequester.ConsentRequester";
        #endregion


        #region Public API
        /// <summary>
        /// Resets the consent in native.
        /// </summary>
        public void ResetConsent()
        {
            // Failures are logged and swallowed, so callers get no signal that the native reset
            // did not happen.
            try
            {
                // Disposing the AndroidJavaClass releases its JNI reference after each call.
                using (var nativeClass = new AndroidJavaClass(NativeClassName))
                {
                    nativeClass.CallStatic("resetConsent");
                }
            }
            catch (Exception ex)
            {
                Debug.LogErrorFormat("[AndroidConsentRequester] Failed to Reset the Consent. Reason: {0}{1}Stacktrace:{1}{2}", ex.Message, Environment.NewLine, ex.StackTrace);
            }
        }

        /// <summary>
        /// Shows the consent dialog.
        /// </summary>
        /// <param name="callbackGameObjectName">Callback game object name.</param>
        /// <param name="callbackMethodName">Callback method name.</param>
        public void ShowConsentDialog(string callbackGameObjectName, string callbackMethodName)
        {
            try
            {
                using (var nativeClass = new AndroidJavaClass(NativeClassName))
                {
                    // Only the two names are passed to native code. Nothing in this method
                    // receives the dialog result.
                    nativeClass.CallStatic("showConsentDialog", callbackGameObjectName, callbackMethodName);
                }
            }
            catch (Exception ex)
            {
                Debug.LogErrorFormat("[AndroidConsentRequester] Failed to show the Consent Dialog. Reason: {0}{1}Stacktrace:{1}{2}", ex.Message, Environment.NewLine, ex.StackTrace);
            }
        }
        #endregion


        #region Public Properties
        /// <summary>
        /// Gets a value indicating whether the device is Located in EU or not according to the native Consent SDK checks.
        /// </summary>
        /// <value><c>true</c> if is located in EU; otherwise, <c>false</c>.</value>
        public bool IsLocatedInEU
        {
            get
            {
                try
                {
                    using (var nativeClass = new AndroidJavaClass(NativeClassName))
                    {
                        // A Java exception, a missing class or a missing method all end up in the
                        // catch below.
                        return nativeClass.CallStatic<bool>("isLocatedInEU");
                    }
                }
                catch (Exception ex)
                {
                    Debug.LogErrorFormat("[AndroidConsentRequester] Failed to obtain Is Located In EU value. Reason: {0}{1}Stacktrace:{1}{2}", ex.Message, Environment.NewLine, ex.StackTrace);
                }

                // If anything goes wrong, we just return that the player is located in EU. This way
                // we always show the ads (for now) as we can't know for sure the actual origin.
                return true;
            }
        }


        /// <summary>
        /// Gets a value indicating whether we already requested consent or not in native.
        /// </summary>
        /// <value><c>true</c> if has requested consent; otherwise, <c>false</c>.</value>
        public bool HasRequestedConsent
        {
            get
            {
                try
                {
                    using (var nativeClass = new AndroidJavaClass(NativeClassName))
                    {
                        return nativeClass.CallStatic<bool>("hasRequestedConsent");
                    }
                }
                catch (Exception ex)
                {
                    Debug.LogErrorFormat("[AndroidConsentRequester] Failed to obtain Requested Consent value. Reason: {0}{1}Stacktrace:{1}{2}", ex.Message, Environment.NewLine, ex.StackTrace);
                }

                // A failure reads as not yet requested, so a caller gating on this may request
                // consent again.
                return false;
            }
        }


        /// <summary>
        /// Gets a value indicating whether the player has given us consent or not to show personalized ads
        /// according to the native Consent SDK checks.
        /// </summary>
        /// <value><c>true</c> if we have consent; otherwise, <c>false</c>.</value>
        public bool HasConsent
        {
            get
            {
                try
                {
                    using (var nativeClass = new AndroidJavaClass(NativeClassName))
                    {
                        return nativeClass.CallStatic<bool>("hasConsent");
                    }
                }
                catch (Exception ex)
                {
                    Debug.LogErrorFormat("[AndroidConsentRequester] Failed to obtain Consent value. Reason: {0}{1}Stacktrace:{1}{2}", ex.Message, Environment.NewLine, ex.StackTrace);
                }

                // A failure reads as no consent. Together with the EU fallback of true above, a
                // broken bridge means non-personalised treatment.
                return false;
            }
        }

        /// <summary>
        /// Gets a value indicating whether we have are currently displaying the consent dialog or not.
        /// </summary>
        /// <value><c>true</c> if the Consent Dialog is visible; otherwise, <c>false</c>.</value>
        public bool IsShowingConsentDialog
        {
            get
            {
                try
                {
                    using (var nativeClass = new AndroidJavaClass(NativeClassName))
                    {
                        return nativeClass.CallStatic<bool>("isShowingConsentDialog");
                    }
                }
                catch (Exception ex)
                {
                    Debug.LogErrorFormat("[AndroidConsentRequester] Failed to obtain Consent Dialog Status. Reason: {0}{1}Stacktrace:{1}{2}", ex.Message, Environment.NewLine, ex.StackTrace);
                }

                // A failure reads as no dialog showing.
                return false;
            }
        }
        #endregion
    }
}

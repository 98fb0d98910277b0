using System.Runtime.InteropServices;
using AOT;
using UnityEngine;


namespace CIG
{
    /// <summary>
    /// The consent requester for iOS platforms
    /// </summary>
    public class IOSConsentRequester : IConsentRequester
    {
        #region Types
        /// <summary>
        /// This delegate type is needed for the iOS plugin code so it can callback to this C# code.
        /// </summary>
        public delegate void StringCallback(string message);
        #endregion


        #region Private Static Properties
        /// <summary>
        /// These multicast delegates collect every caller waiting on the single native alert. They
        /// are static because native code only calls back into the static methods below.
        /// </summary>
        private static StringCallback _showConsentSuccessCallbacks;
        private static StringCallback _showConsentErrorCallbacks;
        /// <summary>
        /// Prevents a second native alert while one is up. Only the two static callbacks reset it.
        /// </summary>
        private static bool _isShowingAlert;
        #endregion


        #region Extern Methods
        /// <summary>
        /// __Internal binds to code linked into the iOS player, so these entry points resolve only
        /// in iOS builds.
        /// </summary>
        [DllImport("__Internal", EntryPoint = "ShowConsentAlert")]
        private static extern void ShowConsentAlertInternal(StringCallback successCallback, StringCallback errorCallback);

        [DllImport("__Internal", EntryPoint = "HasConsent")]
        private static extern bool HasConsentInternal();

        [DllImport("__Internal", EntryPoint = "HasRequestedConsent")]
        private static extern bool HasRequestedConsentInternal();

        [DllImport("__Internal", EntryPoint = "ResetConsent")]
        private static extern void ResetConsentInternal();

        [DllImport("__Internal", EntryPoint = "IsAlertBeingPresented")]
        private static extern bool IsAlertBeingPresentedInternal();

        [DllImport("__Internal", EntryPoint = "IsLocatedInEU")]
        private static extern bool IsLocatedInEUInternal();
        #endregion


        #region Public Properties
        /// <summary>
        /// Gets a value indicating whether the device is Located in EU or not according to the native Consent SDK checks.
        /// </summary>
        /// <value><c>true</c> if is located in EU; otherwise, <c>false</c>.</value>
        public bool IsLocatedInEU
        {
            get { return IsLocatedInEUInternal(); }
        }


        /// <summary>
        /// Gets a value indicating whether we already requested consent or not in native.
        /// </summary>
        /// <value><c>true</c> if has requested consent; otherwise, <c>false</c>.</value>
        public bool HasRequestedConsent
        {
            get { return HasRequestedConsentInternal(); }
        }


        /// <summary>
        /// Gets a value indicating whether the player has given us consent or not to show personalized ads
        /// according to the native Consent SDK checks.
        /// </summary>
        /// <value><c>true</c> if we have consent; otherwise, <c>false</c>.</value>
        public bool HasConsent
        {
            get { return HasConsentInternal(); }
        }

        /// <summary>
        /// Gets a value indicating whether we have are currently displaying the consent dialog or not.
        /// </summary>
        /// <value><c>true</c> if the Consent Dialog is visible; otherwise, <c>false</c>.</value>
        public bool IsShowingConsentDialog
        {
            get { return IsAlertBeingPresentedInternal(); }
        }
        #endregion


        #region Public API
        /// <summary>
        /// Resets the consent in native.
        /// </summary>
        public void ResetConsent()
        {
            ResetConsentInternal();
        }


        /// <summary>
        /// Shows the consent dialog.
        /// </summary>
        /// <param name="callbackGameObjectName">Callback game object name.</param>
        /// <param name="callbackMethodName">Callback method name.</param>
        public void ShowConsentDialog(string callbackGameObjectName, string callbackMethodName)
        {
            // Create the callbacks that are going to get called from the static methods once they are called
            // from the iOS native code plugin.
            StringCallback onSuccessFunction = new StringCallback((message) =>
            {
                // The object is looked up by name when the callback fires, not when the dialog
                // opens. If none exists then, the result is dropped silently.
                GameObject go = GameObject.Find(callbackGameObjectName);
                if (go != null)
                {
                    // DontRequireReceiver keeps a missing method from raising a Unity error.
                    go.SendMessage(callbackMethodName, message, SendMessageOptions.DontRequireReceiver);
                }
            });

            StringCallback onErrorFunction = new StringCallback((error) =>
            {
                Debug.LogErrorFormat("Error showing consent alert: {0}", error);
            });

            // Add them to our callback lists.
            _showConsentSuccessCallbacks += onSuccessFunction;
            // Each call appends handlers even while the alert is up, so every pending caller hears
            // the one result.
            _showConsentErrorCallbacks += onErrorFunction;

            // If the alert hasn't been shown yet, we invoke the native method that displays the Consent alert.
            if (!_isShowingAlert)
            {
                _isShowingAlert = true;
                // Static MonoPInvokeCallback methods are passed because under AOT native code can
                // only call back into static members marked that way.
                ShowConsentAlertInternal(OnShowConsentAlertSuccess, OnShowConsentAlertError);
            }
        }
        #endregion


        #region Static Methods
        /// <summary>
        /// Callback method for when the consent dialog has successfully been shown and closed.
        /// </summary>
        /// <param name="message">Message.</param>
        [MonoPInvokeCallback(typeof(StringCallback))]
        static void OnShowConsentAlertSuccess(string message)
        {
            if (_showConsentSuccessCallbacks != null)
            {
                _showConsentSuccessCallbacks(message);
            }

            // Both lists are cleared after either outcome, so handlers never fire twice and the
            // next request starts empty.
            _showConsentErrorCallbacks = null;
            _showConsentSuccessCallbacks = null;
            // If native code never calls back, this stays true and later calls only queue
            // handlers.
            _isShowingAlert = false;
        }


        /// <summary>
        /// Callback method for when there was an error showing the consent dialog.
        /// </summary>
        /// <param name="error">Error.</param>
        [MonoPInvokeCallback(typeof(StringCallback))]
        static void OnShowConsentAlertError(string error)
        {
            if (_showConsentErrorCallbacks != null)
            {
                // Only error handlers run here. Success handlers are discarded, so callback
                // objects get no message on error.
                _showConsentErrorCallbacks(error);
            }

            _showConsentErrorCallbacks = null;
            _showConsentSuccessCallbacks = null;
            _isShowingAlert = false;
        }
        #endregion
    }
}

namespace CIG
{
    /// <summary>
    /// A platform's native consent SDK for personalised ads.
    /// </summary>
    public interface IConsentRequester
    {
        bool IsLocatedInEU { get; }

        bool HasRequestedConsent { get; }

        bool HasConsent { get; }

        bool IsShowingConsentDialog { get; }

        void ResetConsent();

        void ShowConsentDialog(string callbackGameObjectName, string callbackMethodName);
    }
}

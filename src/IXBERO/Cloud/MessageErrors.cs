namespace IXBERO.Cloud
{
    public enum MessageErrors
    {
        /// <summary>
        /// An update named a version of the message that is no longer current.
        /// </summary>
        ConcurrencyError,
        GeneralError,
        NoInternet,
        PlayernamesNotLoggedIn
    }
}

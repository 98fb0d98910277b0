/*
 * Failure kinds that a gift request can report.
 */
namespace IXBERO.Cloud
{
    public enum GiftErrors
    {
        ConcurrencyError,
        GeneralError,
        NoInternet,
        PlayernamesNotLoggedIn,
        MaxReached,
        AlreadyClaimed
    }
}

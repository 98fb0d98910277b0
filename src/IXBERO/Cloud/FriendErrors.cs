/*
 * Failure kinds that a friends request can report.
 */
namespace IXBERO.Cloud
{
    public enum FriendErrors
    {
        NoInternet,
        LostRefreshToken,
        GeneralError
    }
}

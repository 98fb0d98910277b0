namespace IXBERO.Cloud
{
    /// <summary>
    /// The first four values are the error codes the player name server answers with.
    /// </summary>
    public enum PlayernameErrors
    {
        DuplicatePlayername = 801,
        ProfanePlayername = 802,
        PlayernameNotFound = 803,
        IncorrectPassword = 804,
        NoInternet = 1,
        GeneralError = 2,
        LostValidRefreshToken = 3
    }
}

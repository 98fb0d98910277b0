namespace IXBERO.Cloud
{
    /// <summary>
    /// A granted login: the access token, the refresh token that logs in again without a password,
    /// and the scope granted.
    /// </summary>
    public class OAuthResult
    {
        public OAuthResult(AccessToken accessToken, string refreshToken, string scope)
        {
            AccessToken = accessToken;
            RefreshToken = refreshToken;
            Scope = scope;
        }

        public AccessToken AccessToken { get; private set; }
        public string RefreshToken { get; private set; }
        public string Scope { get; private set; }
    }
}

/*
 * Declares identity calls: an install is registered and can be linked to a player name, which is
 * created or logged into with a password. Access tokens are requested per resource, either for the
 * player or for the install, and names and passwords can be checked for validity.
 */
namespace IXBERO.Cloud
{
    public interface IPlayernameController
    {
        string PlayerUuid { get; }
        string InstallUuid { get; }
        string PlayerName { get; }
        bool IsInstallRegistered { get; }
        bool IsLinkedToPlayerName { get; }
        bool IsPlayerLoggedIn { get; }

        bool IsValidPassword(string password);
        bool IsValidPlayername(string playername);
        CloudRequest<PlayernameErrors?> RegisterInstall();
        CloudRequest<PlayernameErrors?> CreatePlayerName(string username, string password);
        CloudRequest<PlayernameErrors?> LinkToPlayerName(string username, string password);
        CloudRequest<IAccessToken, PlayernameErrors?> RequestPlayerAccessToken(string resourceName);
        CloudRequest<IAccessToken, PlayernameErrors?> RequestInstallAccessToken(string resourceName);
        void LogOutPlayer();
    }
}

namespace LanvoRix
{
    /// <summary>
    /// The game's web service account, as the server event handling needs it.
    /// </summary>
    public interface IWebService
    {
        long UserId { get; }

        string UserKey { get; }
    }
}

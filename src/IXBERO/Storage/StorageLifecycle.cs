namespace IXBERO.Storage
{
    /// <summary>
    /// How long stored values live. Each lifecycle is one store, kept in its own file.
    /// </summary>
    public enum StorageLifecycle
    {
        /// <summary>
        /// The current city; cleared by Storage.NewGame.
        /// </summary>
        Game,
        /// <summary>
        /// The player's account and settings; kept across new games.
        /// </summary>
        Player,
        /// <summary>
        /// Kept for as long as the app is installed.
        /// </summary>
        Forever
    }
}

using System.Collections.Generic;

namespace IXBERO.Cloud
{
    /// <summary>
    /// What a friend shares about one of their games.
    /// </summary>
    public class GameInfo
    {
        public GameInfo(string gameName, IDictionary<string, object> gameData)
        {
            GameName = gameName;
            GameData = gameData;
        }

        public string GameName { get; private set; }
        public IDictionary<string, object> GameData { get; private set; }
    }
}

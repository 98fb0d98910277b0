// Stand-in for the game's servers: a message from one player to another (or to themselves, as
// cloud-saved storage). Its version goes up with every update.
using System;
using System.Text.Json.Nodes;

namespace CloudServer
{
    public sealed class Message
    {
        public string Uuid;
        public string MessageType;
        public JsonObject Data;
        public string FromAccountUuid;
        public string FromInstallUuid;
        public string ToAccountUuid;
        public int Version;
        public DateTime CreatedAt;
        public bool Read;

        public JsonObject ToJson()
        {
            return new JsonObject
            {
                ["messageUuid"] = Uuid,
                ["messageType"] = MessageType,
                ["data"] = Data.DeepClone(),
                ["fromAccountUuid"] = FromAccountUuid,
                ["fromInstallUuid"] = FromInstallUuid,
                ["toAccountUuid"] = ToAccountUuid,
                ["version"] = Version,
                ["createdAt"] = CreatedAt.ToString("o")
            };
        }
    }
}

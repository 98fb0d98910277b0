/*
 * Builds a player record from a parsed JSON object, reading the account id from "sauId" and the
 * name from "username" along with email, subscription flag and role.
 */
using IXBERO.Cloud.Boomlagoon.JSON;

namespace IXBERO.Cloud {
    public class PlayerNameData {
        public PlayerNameData() {}

        public string Email { get; set; }
        public string Playername { get; set; }
        public string AccountUuid { get; set; }
        public bool AweberSubscription { get; set; }
        public string Role { get; set; }

        public static PlayerNameData fromJson(JSONValue json)
        {
            // Any non-object JSON value yields null rather than an empty record.
            if (json.Type == JSONValueType.Object)
            {
                var Obj = json.Obj;
                var playerData = new PlayerNameData();
                playerData.AccountUuid = JSONParse.StringField(Obj, "sauId", string.Empty);
                playerData.Playername = JSONParse.StringField(Obj, "username", string.Empty);
                playerData.Email = JSONParse.StringField(Obj, "email", string.Empty);
                playerData.AweberSubscription = JSONParse.BoolField(Obj, "aweberSubscription", false);
                // Role, unlike the string fields, defaults to "player" rather than empty.
                playerData.Role = JSONParse.StringField(Obj, "role", "player");
                return playerData;
            }
            return null;
        }
    }
}

// Stand-in for the game's servers: the newsletter list, which the game's newsletter popup adds
// e-mail addresses to.
using System.Collections.Generic;
using System.Text.Json.Nodes;

namespace CloudServer
{
    public sealed class NewsletterService
    {
        /// <summary>
        /// The subscribed addresses, each with the install that sent it last.
        /// </summary>
        private readonly Dictionary<string, string> _subscribers = new Dictionary<string, string>();

        /// <summary>
        /// POST /newsletter {email, installUuid, playerName} → {email, subscribed}.
        /// </summary>
        public JsonNode Subscribe(Exchange exchange)
        {
            JsonObject body = exchange.JsonBody();
            string email = ((string)body["email"] ?? string.Empty).Trim();
            if (email.IndexOf('@') < 1)
            {
                throw new ApiException(400, ErrorCodes.BadRequest, "Not an e-mail address: '" + email + "'.");
            }
            _subscribers[email.ToLowerInvariant()] = (string)body["installUuid"] ?? string.Empty;
            return new JsonObject { ["email"] = email, ["subscribed"] = true };
        }
    }
}

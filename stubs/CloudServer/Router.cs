// Stand-in for the game's servers: sends each call to the service its path belongs to. The game
// sends every cloud call here in place of the hosts its code names, so the paths of all the
// servers meet on one address; they do not overlap.
using System.Text.Json.Nodes;

namespace CloudServer
{
    public sealed class Router
    {
        private readonly AccountService _accounts;
        private readonly LeaderboardService _leaderboards;
        private readonly FriendService _friends;
        private readonly MessageService _messages;
        private readonly GameWebService _webService;
        private readonly PromoService _promo;
        private readonly GameStateService _gameStates;
        private readonly NewsletterService _newsletter;

        public Router(CloudConfig config)
        {
            _accounts = new AccountService(config);
            _leaderboards = new LeaderboardService(config, _accounts);
            _friends = new FriendService(_accounts);
            _messages = new MessageService(_accounts);
            _webService = new GameWebService(config);
            _promo = new PromoService(config);
            _gameStates = new GameStateService(_accounts);
            _newsletter = new NewsletterService();
        }

        public JsonNode Route(Exchange exchange)
        {
            string[] s = exchange.Segments;
            string method = exchange.Method;
            int n = s.Length;
            string first = n > 0 ? s[0] : string.Empty;

            switch (first)
            {
                case "installs":
                    if (method == "POST" && n == 1) return _accounts.RegisterInstall(exchange);
                    if (method == "POST" && n == 3 && s[1] == "link") return _accounts.LinkInstall(exchange, s[2]);
                    break;
                case "accounts":
                    if (method == "POST" && n == 1) return _accounts.CreateAccount(exchange);
                    break;
                case "login":
                    if (method == "POST" && n == 2) return _accounts.Login(exchange, s[1]);
                    break;
                case "leaderboards":
                    if (method == "POST" && n == 2 && s[1] == "records") return _leaderboards.PostRecord(exchange);
                    if (method == "POST" && n == 3 && s[1] == "vote") return _leaderboards.Vote(exchange, s[2]);
                    if (method == "GET" && n == 4) return _leaderboards.GetPage(s[2], null, s[3]);
                    if (method == "GET" && n == 5) return _leaderboards.GetPage(s[2], s[3], s[4]);
                    break;
                case "friends":
                    if (n >= 2 && n <= 4) return _friends.Handle(exchange, s[1], n > 2 ? s[2] : string.Empty, n > 3 ? s[3] : null);
                    break;
                case "messages":
                    if (method == "GET" && n == 5 && s[1] == "inbox" && s[3] == "player") return _messages.Inbox(exchange, s[2], s[4], null);
                    if (method == "GET" && n == 7 && s[1] == "inbox" && s[3] == "player" && s[5] == "tag") return _messages.Inbox(exchange, s[2], s[4], s[6]);
                    if (method == "POST" && n == 5 && s[1] == "read" && s[3] == "player") return _messages.MarkAsRead(exchange, s[2], s[4]);
                    if (method == "POST" && n == 2 && s[1] == "send") return _messages.Send(exchange);
                    if (n == 7 && s[1] == "player" && s[3] == "install" && s[5] == "message") return _messages.Message(exchange, s[2], s[4], s[6]);
                    break;
                case "webservice":
                    if (method == "POST" && n == 2 && s[1] == "pull") return _webService.Pull(exchange);
                    break;
                case "newsletter":
                    if (method == "POST" && n == 1) return _newsletter.Subscribe(exchange);
                    break;
                case "gamestates":
                    return _gameStates.Route(exchange, s);
                case "promo":
                    if (method == "GET" && n == 2) return _promo.Games(s[1]);
                    break;
            }
            throw new ApiException(404, ErrorCodes.NotFound, "No such call: " + method + " " + exchange.Path);
        }
    }
}

// Stand-in for the game's servers: an account of the game's web service (a user id and the
// user key that doubles as the player's friend code).
namespace CloudServer
{
    public sealed class WebServiceUser
    {
        public long Id;
        public string Key;
    }
}

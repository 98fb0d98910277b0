// Stand-in for the game's servers: a player account (a player name with a password).
using System;
using System.Security.Cryptography;
using System.Text;

namespace CloudServer
{
    public sealed class Account
    {
        public string Uuid;
        public string Name;
        public string Email;
        public bool AweberSubscription;
        public string Role = "player";

        private string _salt;
        private string _passwordHash;

        public void SetPassword(string password)
        {
            _salt = Guid.NewGuid().ToString("N");
            _passwordHash = Hash(password);
        }

        public bool HasPassword(string password)
        {
            return _passwordHash != null && _passwordHash == Hash(password ?? string.Empty);
        }

        private string Hash(string password)
        {
            return Convert.ToBase64String(SHA256.HashData(Encoding.UTF8.GetBytes(_salt + password)));
        }
    }
}

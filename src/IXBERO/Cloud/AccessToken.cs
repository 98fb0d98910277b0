/*
 * Holds an access token with its scope and expiry, reports whether it has run out, and converts to
 * and from a string-keyed dictionary for storage. ToStorage writes the expiry as a tick count and
 * FromStorage rebuilds it from that long, so the two must stay in step.
 */
using System;
using System.Collections.Generic;
using IXBERO.Cloud.Extensions;
using IXBERO.Storage;

namespace IXBERO.Cloud {
    public class AccessToken : IAccessToken, IStorable {
        // Storage Keys
        const string ScopeKey = "scope";
        const string TokenKey = "token";
        const string ExpiresKey = "expires";

        public AccessToken () {
            Token = string.Empty;
            Scope = string.Empty;
            Expires = DateTime.MinValue;
        }
        
        public AccessToken (string token, string scope, DateTime expires) {
            Token = token;
            Scope = scope;
            Expires = expires;
        }

        #region IAccessToken implementation

        public string Scope { get; private set; }

        public DateTime Expires { get; private set; }

        public string Token { get; private set; }

        /// <summary>
        /// The token counts as expired when it is null or empty, or when it expires within the next
        /// 30 seconds. A token expiring at 12:00:20 is already expired at 12:00:00, because
        /// 12:00:30 is later.
        /// </summary>
        public bool HasExpired { get { return string.IsNullOrEmpty(Token) || Expires <= DateTime.UtcNow.AddSeconds (30); } }

        [Obsolete("Use HasExpired")]
        public bool hasExpired {
            get {
                return HasExpired;
            }
        }

        /// <summary>
        /// Returns the token to the state the parameterless constructor gives, so HasExpired
        /// becomes true.
        /// </summary>
        public void Invalidate () {
            Expires = DateTime.MinValue;
            Scope = string.Empty;
            Token = string.Empty;
        }

        #endregion

        /// <summary>
        /// An absent key leaves that property as it was. A present value of the wrong type makes
        /// the cast throw InvalidCastException.
        /// </summary>
        void IStorable.FromStorage (IDictionary<string, object> dict) {
            if (dict.ContainsKey (ScopeKey)) {
                Scope = (string)dict[ScopeKey];
            }
            if (dict.ContainsKey (TokenKey)) {
                Token = (string)dict[TokenKey];
            }
            if (dict.ContainsKey (ExpiresKey)) {
                Expires = new DateTime((long)dict[ExpiresKey]);
            }
        }

        IDictionary<string, object> IStorable.ToStorage () {
            var dict = new Dictionary<string, object>();
            dict[ScopeKey] = Scope;
            dict[TokenKey] = Token;
            dict[ExpiresKey] = Expires.Ticks;
            return dict;
        }
    }
}

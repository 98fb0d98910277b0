/*
 * An access token's text, scope and expiry, and a call to invalidate it.
 */
using System;

namespace IXBERO.Cloud
{
    public interface IAccessToken
    {
        string Scope { get; }
        DateTime Expires { get; }
        string Token { get; }
        bool HasExpired { get; }
        void Invalidate();
    }
}

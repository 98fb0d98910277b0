/*
 * Builds an OAuth2 token request as a form POST and turns a successful answer into an OAuthResult.
 * The two factories choose the grant fields, and the base class sends them without build or game
 * headers. OnAnswer runs only for 2xx answers.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using IXBERO.Cloud.Boomlagoon.JSON;

namespace IXBERO.Cloud
{
    /// <summary>
    /// An OAuth2 token request: a form POST with grant_type password or refresh_token, answered
    /// with {access_token, token_type, expires_in, refresh_token, scope}.
    /// </summary>
    public class OAuthRequest : CloudHttpRequest
    {
        private OAuthRequest(string url, Dictionary<string, string> fields)
            : base(HttpMethod.Post, url, FormContent(fields), null, null)
        {
        }

        public OAuthResult Result { get; private set; }

        public static OAuthRequest LoginPassword(string url, string username, string password, string scope)
        {
            return new OAuthRequest(url, new Dictionary<string, string>
            {
                { "grant_type", "password" },
                { "username", username },
                { "password", password },
                { "scope", scope }
            });
        }

        public static OAuthRequest LoginRefreshToken(string url, string refreshToken, string scope)
        {
            return new OAuthRequest(url, new Dictionary<string, string>
            {
                { "grant_type", "refresh_token" },
                { "refresh_token", refreshToken },
                { "scope", scope }
            });
        }

        protected override void OnAnswer(string body)
        {
            JSONObject obj = JSONObject.Parse(body);
            // A body that does not parse, or has no or an empty access_token, is reported as a
            // server error with status 200, with the body kept in the message.
            string token = obj != null ? JSONParse.StringField(obj, "access_token", null) : null;
            if (string.IsNullOrEmpty(token))
            {
                Fail(new ApiError { ServerError = true, Status = 200, Error = "The answer holds no access token: " + body });
                return;
            }

            string scope = JSONParse.StringField(obj, "scope", string.Empty);
            JSONValue expiresIn = obj.GetValue("expires_in");
            // A missing or non-numeric expires_in counts as 0 seconds, so the token expires at the
            // moment of the answer; 3600 makes it expire an hour after the answer was handled, in
            // UTC.
            double seconds = expiresIn != null && expiresIn.Type == JSONValueType.Number ? expiresIn.Number : 0d;
            var accessToken = new AccessToken(token, scope, DateTime.UtcNow.AddSeconds(seconds));
            // A missing refresh_token becomes an empty string, and the scope comes from the answer
            // rather than from the request.
            Result = new OAuthResult(accessToken, JSONParse.StringField(obj, "refresh_token", string.Empty), scope);
        }
    }
}

/*
 * Builds GET calls and POST calls whose JSON body comes from a dictionary, a JSONValue or a
 * JSONObject, and hands them to CloudHttpRequest. OnAnswer then parses the answer, and only a body
 * that parses as JSON becomes the Result.
 */
using System.Collections.Generic;
using System.Net.Http;
using IXBERO.Cloud.Boomlagoon.JSON;

namespace IXBERO.Cloud
{
    /// <summary>
    /// A JSON call to a cloud server. Once it is done, either Result holds the answer or Error
    /// says why there is none. The build version and game id, where given, go along as the
    /// headers X-Build-Version and X-Game-Id.
    /// </summary>
    public class ApiRequest : CloudHttpRequest
    {
        /// <summary>
        /// A null body sends no content, which is how the Get overloads go out; any other body is
        /// wrapped by JsonContent.
        /// </summary>
        private ApiRequest(HttpMethod method, string url, string body, string buildVersion, string gameId)
            : base(method, url, body != null ? JsonContent(body) : null, buildVersion, gameId)
        {
        }

        public ApiResult Result { get; private set; }

        public static ApiRequest Get(string url)
        {
            return new ApiRequest(HttpMethod.Get, url, null, null, null);
        }

        public static ApiRequest Get(string url, string buildVersion, string gameId)
        {
            return new ApiRequest(HttpMethod.Get, url, null, buildVersion, gameId);
        }

        public static ApiRequest Post(string url, IDictionary<string, object> data)
        {
            return new ApiRequest(HttpMethod.Post, url, Json.Encode(data), null, null);
        }

        public static ApiRequest Post(string url, IDictionary<string, object> data, string buildVersion, string gameId)
        {
            return new ApiRequest(HttpMethod.Post, url, Json.Encode(data), buildVersion, gameId);
        }

        public static ApiRequest Post(string url, JSONValue data, string buildVersion, string gameId)
        {
            return new ApiRequest(HttpMethod.Post, url, data.ToString(), buildVersion, gameId);
        }

        /// <summary>
        /// JSONObject.ToString writes keys in the order they were added, so the body keeps that
        /// order.
        /// </summary>
        public static ApiRequest Post(string url, JSONObject data, string buildVersion, string gameId)
        {
            return new ApiRequest(HttpMethod.Post, url, data.ToString(), buildVersion, gameId);
        }

        protected override void OnAnswer(string body)
        {
            JSONValue data = JSONValue.Parse(body);
            if (data == null)
            {
                // Text that is not JSON counts as a server error, and Status is reported as 200.
                Fail(new ApiError { ServerError = true, Status = 200, Error = "The answer is not JSON: " + body });
                return;
            }
            Result = new ApiResult(data);
        }
    }
}

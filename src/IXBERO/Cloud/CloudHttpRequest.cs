/*
 * Sends one HTTP request as soon as a subclass constructs it, and lets a coroutine wait for it by
 * polling keepWaiting. The constructor rewrites the address, adds optional headers and starts the
 * send on one shared HttpClient. Each poll then moves from sending to reading the body to
 * finished. Finish runs once and sorts the outcome: a failed send or read becomes a no-internet
 * ApiError, 2xx bodies go to the subclass's OnAnswer, and other statuses become an ApiError filled
 * from the server's error JSON. Subclasses report their own problems through Fail.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using IXBERO.Cloud.Boomlagoon.JSON;
using UnityEngine;

namespace IXBERO.Cloud
{
    /// <summary>
    /// One HTTP call to a cloud server, waited on by yielding it from a coroutine. The host named
    /// in the address is replaced by the base address of the setting CLOUD_URL (default
    /// http://127.0.0.1:5080); the path and query stay as written. The answer is read on the
    /// thread that polls keepWaiting, the game's own.
    /// </summary>
    public abstract class CloudHttpRequest : CustomYieldInstruction
    {
        private const string CloudUrlSetting = "CLOUD_URL";
        private const string DefaultCloudUrl = "http://127.0.0.1:5080";

        /// <summary>
        /// Static, so every request shares one client; the 30-second timeout applies to each send.
        /// </summary>
        private static readonly HttpClient _client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };

        /// <summary>
        /// _send starts in the constructor, and _read stays null until a poll sees the send
        /// succeed. _finished latches once Finish has run, so later polls return false without
        /// touching the tasks again.
        /// </summary>
        private readonly Task<HttpResponseMessage> _send;
        private Task<string> _read;
        private bool _finished;

        /// <summary>
        /// Content may be null for a request without a body. The two headers are added only when
        /// given, and without header format checks.
        /// </summary>
        protected CloudHttpRequest(HttpMethod method, string url, HttpContent content, string buildVersion, string gameId)
        {
            var message = new HttpRequestMessage(method, Redirect(url));
            message.Content = content;
            if (buildVersion != null)
            {
                message.Headers.TryAddWithoutValidation("X-Build-Version", buildVersion);
            }
            if (gameId != null)
            {
                message.Headers.TryAddWithoutValidation("X-Game-Id", gameId);
            }
            // The request is on its way from here, before any coroutine yields this object.
            _send = _client.SendAsync(message);
        }

        /// <summary>
        /// Set only through Fail, so it stays null unless the request or the subclass reported a
        /// failure.
        /// </summary>
        public ApiError Error { get; private set; }

        public override bool keepWaiting
        {
            get
            {
                if (_finished)
                {
                    return false;
                }
                if (!_send.IsCompleted)
                {
                    return true;
                }
                // A faulted or cancelled send ends as status 0. The innermost exception's message
                // is used when there is one; a cancelled task carries none, so a fixed text is
                // used.
                if (_send.Status != TaskStatus.RanToCompletion)
                {
                    Exception failure = _send.Exception != null ? _send.Exception.GetBaseException() : null;
                    Finish(0, null, failure != null ? failure.Message : "The request was cancelled.");
                    return false;
                }
                if (_read == null)
                {
                    // Reading starts on the first poll after a successful send, whatever the
                    // status, so error answers have their body for Finish too.
                    _read = _send.Result.Content.ReadAsStringAsync();
                }
                if (!_read.IsCompleted)
                {
                    return true;
                }
                if (_read.Status != TaskStatus.RanToCompletion)
                {
                    Finish(0, null, "The answer could not be read.");
                    return false;
                }
                // Any received status reaches Finish, which sorts it; status 0 is reserved for no
                // answer at all.
                Finish((int)_send.Result.StatusCode, _read.Result, null);
                return false;
            }
        }

        /// <summary>
        /// Called once, on success or failure. A subclass sets its Result here or calls Fail.
        /// </summary>
        protected abstract void OnAnswer(string body);

        protected void Fail(ApiError error)
        {
            Error = error;
        }

        protected static StringContent JsonContent(string json)
        {
            return new StringContent(json, Encoding.UTF8, "application/json");
        }

        protected static FormUrlEncodedContent FormContent(Dictionary<string, string> fields)
        {
            return new FormUrlEncodedContent(fields);
        }

        private void Finish(int status, string body, string failure)
        {
            // Set before any branch, so a subclass's OnAnswer or Fail runs at most once per
            // request.
            _finished = true;
            if (status == 0)
            {
                Fail(new ApiError { NoInternet = true, Status = 0, Error = failure });
                return;
            }
            // Any 2xx answer, e.g. 204, goes to OnAnswer with its body, which may be empty.
            if (status >= 200 && status < 300)
            {
                OnAnswer(body);
                return;
            }

            // Failure answers carry {"errorCode": N, "error": "..."}.
            var error = new ApiError { Status = status, ServerError = status >= 500, Error = body };
            JSONObject obj = string.IsNullOrEmpty(body) ? null : JSONObject.Parse(body);
            if (obj != null)
            {
                // 0 and the raw body are passed as the fallbacks for fields the answer lacks.
                error.ErrorCode = JSONParse.IntField(obj, "errorCode", 0);
                error.Error = JSONParse.StringField(obj, "error", body);
            }
            Fail(error);
        }

        private static string Redirect(string url)
        {
            // The setting is read each time a request is built, so a change applies to the next
            // request.
            string baseUrl = Environment.GetEnvironmentVariable(CloudUrlSetting);
            if (string.IsNullOrEmpty(baseUrl))
            {
                baseUrl = DefaultCloudUrl;
            }
            // The address must be absolute; new Uri throws for relative text, inside the
            // constructor and before anything is sent.
            var original = new Uri(url);
            // Only the path and query survive. With a path of "/v1/scores?top=10", that text is
            // appended to the base with its trailing slashes trimmed, so exactly one slash joins
            // them; a path inside the base address is kept in front.
            return baseUrl.TrimEnd('/') + original.PathAndQuery;
        }
    }
}

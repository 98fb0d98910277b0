// Stand-in for the Unity engine: a web request run on the thread pool with HttpClient; a coroutine
// that yields it waits until it is done.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        private static readonly HttpClient _client = new HttpClient();
        private readonly object _lock = new object();
        private bool _isDone;
        private byte[] _bytes = new byte[0];
        private string _error;
        private Dictionary<string, string> _responseHeaders = new Dictionary<string, string>();

        public WWW(string url) : this(url, null, null) { }

        public WWW(string url, byte[] postData) : this(url, postData, new Dictionary<string, string>()) { }

        /// <summary>A GET without post data, else a POST of the data with the headers given.</summary>
        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            this.url = url;
            Task.Run(() => Send(url, postData, headers));
        }

        public string url { get; private set; }

        public bool isDone
        {
            get { lock (_lock) return _isDone; }
        }

        public float progress
        {
            // Only 0 or 1 here, while Unity reports the download's progress between them.
            get { return isDone ? 1f : 0f; }
        }

        /// <summary>Null on success; else the failure, such as "404 Not Found".</summary>
        public string error
        {
            get { lock (_lock) return _error; }
        }

        public byte[] bytes
        {
            get { lock (_lock) return _bytes; }
        }

        public string text
        {
            // The text is always decoded as UTF-8, while Unity takes the charset from the
            // response's Content-Type and falls back to UTF-8.
            get { return Encoding.UTF8.GetString(bytes); }
        }

        public Dictionary<string, string> responseHeaders
        {
            get { lock (_lock) return _responseHeaders; }
        }

        public override bool keepWaiting
        {
            get { return !isDone; }
        }

        public static string EscapeURL(string s)
        {
            return Uri.EscapeDataString(s);
        }

        /// <summary>
        /// The body is empty, so a running request goes on and still fills in its results, while
        /// Unity's Dispose aborts the request.
        /// </summary>
        public void Dispose()
        {
        }

        private async Task Send(string address, byte[] postData, Dictionary<string, string> headers)
        {
            byte[] body = new byte[0];
            string failure = null;
            Dictionary<string, string> received = new Dictionary<string, string>();
            try
            {
                using (HttpRequestMessage request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, address))
                {
                    if (postData != null)
                    {
                        request.Content = new ByteArrayContent(postData);
                        request.Content.Headers.TryAddWithoutValidation("Content-Type", "application/x-www-form-urlencoded");
                    }
                    if (headers != null)
                    {
                        foreach (KeyValuePair<string, string> h in headers)
                        {
                            if (request.Content != null && h.Key.StartsWith("Content-", StringComparison.OrdinalIgnoreCase))
                            {
                                request.Content.Headers.Remove(h.Key);
                                request.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
                            }
                            else
                            {
                                request.Headers.TryAddWithoutValidation(h.Key, h.Value);
                            }
                        }
                    }
                    using (HttpResponseMessage response = await _client.SendAsync(request).ConfigureAwait(false))
                    {
                        body = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                        received["STATUS"] = "HTTP/" + response.Version + " " + (int)response.StatusCode + " " + response.ReasonPhrase;
                        foreach (KeyValuePair<string, IEnumerable<string>> h in response.Headers) received[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
                        foreach (KeyValuePair<string, IEnumerable<string>> h in response.Content.Headers) received[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
                        if (!response.IsSuccessStatusCode) failure = (int)response.StatusCode + " " + response.ReasonPhrase;
                    }
                }
            }
            catch (Exception e)
            {
                failure = e.InnerException != null ? e.InnerException.Message : e.Message;
            }
            lock (_lock)
            {
                _bytes = body;
                _error = failure;
                _responseHeaders = received;
                _isDone = true;
            }
        }
    }
}

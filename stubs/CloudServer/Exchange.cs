// Stand-in for the game's servers: one HTTP call, with its path split into segments, its query,
// and its body read as JSON or as a form.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace CloudServer
{
    public sealed class Exchange
    {
        private readonly HttpListenerContext _context;
        private string _body;

        public Exchange(HttpListenerContext context)
        {
            _context = context;
            Method = context.Request.HttpMethod.ToUpperInvariant();
            var segments = new List<string>();
            foreach (string segment in context.Request.Url.AbsolutePath.Split('/', StringSplitOptions.RemoveEmptyEntries))
            {
                segments.Add(Uri.UnescapeDataString(segment));
            }
            Segments = segments.ToArray();
        }

        public string Method { get; private set; }
        public string[] Segments { get; private set; }

        public string Path
        {
            get { return _context.Request.Url.AbsolutePath; }
        }

        public string Query(string name)
        {
            return _context.Request.QueryString[name];
        }

        public string Body
        {
            get
            {
                if (_body == null)
                {
                    using (var reader = new StreamReader(_context.Request.InputStream, Encoding.UTF8))
                    {
                        _body = reader.ReadToEnd();
                    }
                }
                return _body;
            }
        }

        public JsonObject JsonBody()
        {
            try
            {
                return JsonNode.Parse(Body) as JsonObject ?? throw new ApiException(400, ErrorCodes.BadRequest, "The body is not a JSON object.");
            }
            catch (JsonException e)
            {
                throw new ApiException(400, ErrorCodes.BadRequest, "The body is not JSON: " + e.Message);
            }
        }

        public Dictionary<string, string> FormBody()
        {
            var fields = new Dictionary<string, string>();
            foreach (string pair in Body.Split('&', StringSplitOptions.RemoveEmptyEntries))
            {
                int equals = pair.IndexOf('=');
                string key = equals < 0 ? pair : pair.Substring(0, equals);
                string value = equals < 0 ? string.Empty : pair.Substring(equals + 1);
                fields[WebUtility.UrlDecode(key)] = WebUtility.UrlDecode(value);
            }
            return fields;
        }

        public void Answer(int status, JsonNode body)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(body != null ? body.ToJsonString() : "{}");
            _context.Response.StatusCode = status;
            _context.Response.ContentType = "application/json; charset=utf-8";
            _context.Response.ContentLength64 = bytes.Length;
            _context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            _context.Response.OutputStream.Close();
        }
    }
}

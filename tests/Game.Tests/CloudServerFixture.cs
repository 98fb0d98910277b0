using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text.Json.Nodes;
using CloudServer;

namespace Game.Tests
{
    /// <summary>
    /// The cloud server stand-in (stubs/CloudServer) listening in this process on a free port, with
    /// CLOUD_URL pointing the game at it. Its configuration is the stand-in's config.json, changed
    /// by configure when one is given. Disposing stops it and puts CLOUD_URL back.
    /// </summary>
    public sealed class CloudServerFixture : IDisposable
    {
        private const string CloudUrlSetting = "CLOUD_URL";

        private readonly Server _server;
        private readonly string _previousUrl;

        public CloudServerFixture() : this(null)
        {
        }

        public CloudServerFixture(Action<JsonObject> configure)
        {
            JsonObject config = JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "config.json"))).AsObject();
            if (configure != null) configure(config);
            string path = Path.GetTempFileName();
            try
            {
                File.WriteAllText(path, config.ToJsonString());
                _server = new Server(CloudConfig.Load(path, DateTime.UtcNow), FreePort());
            }
            finally
            {
                File.Delete(path);
            }
            _server.Start();

            Url = _server.Url.TrimEnd('/');
            _previousUrl = Environment.GetEnvironmentVariable(CloudUrlSetting);
            Environment.SetEnvironmentVariable(CloudUrlSetting, Url);
        }

        public string Url { get; private set; }

        public void Dispose()
        {
            _server.Dispose();
            Environment.SetEnvironmentVariable(CloudUrlSetting, _previousUrl);
        }

        private static int FreePort()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }
    }
}

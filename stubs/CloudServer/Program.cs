// Stand-in for the game's servers: the player name (accounts) server, leaderboards, friends,
// messages, the game's web service and cross-promotion, on one HttpListener at
// http://127.0.0.1:{port}/ with all state in memory.
// Usage: dotnet run --project stubs/CloudServer [-- [port] [--config path]]; port 5080 by default.
using System;
using System.IO;

namespace CloudServer
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            int port = 5080;
            string configPath = Path.Combine(AppContext.BaseDirectory, "config.json");
            for (int i = 0; i < args.Length; i++)
            {
                int parsed;
                if (args[i] == "--config" && i + 1 < args.Length)
                {
                    configPath = args[++i];
                }
                else if (args[i] == "--port" && i + 1 < args.Length && int.TryParse(args[i + 1], out parsed))
                {
                    port = parsed;
                    i++;
                }
                else if (int.TryParse(args[i], out parsed))
                {
                    port = parsed;
                }
                else
                {
                    Console.Error.WriteLine("Usage: CloudServer [port] [--port port] [--config path]");
                    return 2;
                }
            }

            using (var server = new Server(CloudConfig.Load(configPath, DateTime.UtcNow), port))
            {
                server.Run();
            }
            return 0;
        }
    }
}

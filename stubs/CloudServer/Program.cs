// Stand-in for the game's servers: the player name (accounts) server, leaderboards, friends,
// messages, the game's web service and cross-promotion, on one HttpListener at
// http://127.0.0.1:{port}/ with all state in memory.
// Usage: dotnet run --project stubs/CloudServer [-- [port] [--config path]]; port 5080 by default.
using System;
using System.IO;
using System.Net;
using System.Text.Json.Nodes;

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

            var router = new Router(CloudConfig.Load(configPath, DateTime.UtcNow));
            var listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            Console.WriteLine("Cloud server stand-in listening on http://127.0.0.1:" + port + "/");

            // One call at a time, so the in-memory state needs no locks.
            while (listener.IsListening)
            {
                HttpListenerContext context = listener.GetContext();
                Serve(router, new Exchange(context));
            }
            return 0;
        }

        private static void Serve(Router router, Exchange exchange)
        {
            int status = 200;
            JsonNode answer;
            try
            {
                answer = router.Route(exchange);
            }
            catch (ApiException e)
            {
                status = e.Status;
                answer = new JsonObject { ["errorCode"] = e.ErrorCode, ["error"] = e.Message };
            }
            catch (InvalidOperationException e)
            {
                // A field of the body has the wrong JSON type.
                status = 400;
                answer = new JsonObject { ["errorCode"] = ErrorCodes.BadRequest, ["error"] = e.Message };
            }
            catch (Exception e)
            {
                status = 500;
                answer = new JsonObject { ["errorCode"] = 500, ["error"] = e.Message };
                Console.Error.WriteLine(e);
            }

            Console.WriteLine(exchange.Method + " " + exchange.Path + " -> " + status);
            try
            {
                exchange.Answer(status, answer);
            }
            catch (HttpListenerException e)
            {
                Console.Error.WriteLine("The answer could not be sent: " + e.Message);
            }
        }
    }
}

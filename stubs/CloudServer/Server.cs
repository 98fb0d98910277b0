// Stand-in for the game's servers: the HttpListener on http://127.0.0.1:{port}/ that serves the
// router's calls one at a time, in the calling thread (Run) or on a thread of its own (Start), as
// a test starts it.
using System;
using System.Net;
using System.Text.Json.Nodes;
using System.Threading;

namespace CloudServer
{
    public sealed class Server : IDisposable
    {
        private readonly Router _router;
        private readonly HttpListener _listener = new HttpListener();

        public Server(CloudConfig config, int port)
        {
            _router = new Router(config);
            Url = "http://127.0.0.1:" + port + "/";
            _listener.Prefixes.Add(Url);
        }

        public string Url { get; private set; }

        /// <summary>
        /// Listens and serves the calls until the server is disposed.
        /// </summary>
        public void Run()
        {
            _listener.Start();
            Console.WriteLine("Cloud server stand-in listening on " + Url);
            Serve();
        }

        /// <summary>
        /// Listens, then serves on a background thread until the server is disposed.
        /// </summary>
        public void Start()
        {
            _listener.Start();
            new Thread(Serve) { IsBackground = true, Name = "CloudServer" }.Start();
        }

        public void Dispose()
        {
            _listener.Close();
        }

        // One call at a time, so the in-memory state needs no locks.
        private void Serve()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = _listener.GetContext();
                }
                catch (Exception e) when (e is HttpListenerException || e is ObjectDisposedException)
                {
                    return;
                }
                Serve(new Exchange(context));
            }
        }

        private void Serve(Exchange exchange)
        {
            int status = 200;
            JsonNode answer;
            try
            {
                answer = _router.Route(exchange);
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

// Stand-in for the game's server: an HttpListener on 127.0.0.1 that answers the game's calls from memory.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Threading;

namespace GameServer
{
    /// <summary>
    /// Listens on http://127.0.0.1:port/ and answers each call with the envelope
    /// {"code":0,"message":"OK","data":{...},"timestamp":unix seconds}. A failed call gets a non-2xx
    /// status and the same envelope with that status as its code.
    /// </summary>
    public class GameServerHost
    {
        public const int SuccessCode = 0;

        private readonly HttpListener listener = new HttpListener();
        private readonly GameStore store = new GameStore();
        private Thread thread;
        private bool isStopped;

        public GameServerHost(int port)
        {
            Url = "http://127.0.0.1:" + port + "/";
            listener.Prefixes.Add(Url);
            store.AvatarBase = Url + "avatar/";
        }

        public string Url { get; private set; }

        public void Start()
        {
            listener.Start();
            thread = new Thread(Listen);
            thread.IsBackground = true;
            thread.Name = "GameServer";
            thread.Start();
        }

        public void Stop()
        {
            if (isStopped)
            {
                return;
            }
            isStopped = true;
            listener.Close();
        }

        private void Listen()
        {
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (HttpListenerException)
                {
                    return;
                }
                catch (ObjectDisposedException)
                {
                    return;
                }
                catch (InvalidOperationException)
                {
                    return;
                }
                Handle(context);
            }
        }

        private void Handle(HttpListenerContext context)
        {
            int status = 200;
            string answer;
            context.Response.KeepAlive = false;
            try
            {
                string route = context.Request.Url.AbsolutePath.Trim('/');
                if (route.StartsWith("avatar/"))
                {
                    // Every user's picture is the same blank image.
                    context.Response.ContentType = "image/png";
                    context.Response.Close();
                    return;
                }
                string body;
                using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                {
                    body = reader.ReadToEnd();
                }
                var data = Answer(context.Request.HttpMethod, route, context.Request.QueryString["userId"], body);
                answer = Envelope(SuccessCode, "OK", data);
            }
            catch (RequestException e)
            {
                status = e.Status;
                answer = Envelope(e.Status, e.Message, new Dictionary<string, object>());
            }
            catch (Exception e)
            {
                status = 500;
                answer = Envelope(500, e.Message, new Dictionary<string, object>());
            }

            try
            {
                var bytes = Encoding.UTF8.GetBytes(answer);
                context.Response.StatusCode = status;
                context.Response.ContentType = "application/json; charset=utf-8";
                context.Response.ContentLength64 = bytes.Length;
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
            catch (HttpListenerException)
            {
                // The caller went away before the answer was written.
            }
            catch (ObjectDisposedException)
            {
                // The listener already answered this request itself (for example 411 Length Required).
            }
        }

        private Dictionary<string, object> Answer(string method, string route, string queryUserId, string body)
        {
            switch (route)
            {
                case "user/login":
                    RequireMethod(method, "POST");
                    return store.Login(ParseBody(body));
                case "user/friendUpload":
                    RequireMethod(method, "POST");
                    return store.UploadFriends(ParseBody(body));
                case "level/dataUpload":
                    RequireMethod(method, "POST");
                    return store.UploadScore(ParseBody(body));
                case "level/weekHot":
                    RequireMethod(method, "GET");
                    return store.WeekHot(queryUserId);
                case "user/sendGift":
                    RequireMethod(method, "POST");
                    return store.SendGift(ParseBody(body));
                case "user/giftList":
                    RequireMethod(method, "GET");
                    return store.GiftList(queryUserId);
                case "user/giftReceive":
                    RequireMethod(method, "POST");
                    return store.ReceiveGifts(ParseBody(body));
                default:
                    throw new RequestException(404, "No such call: " + route);
            }
        }

        private static void RequireMethod(string method, string expected)
        {
            if (method != expected)
            {
                throw new RequestException(405, "Use " + expected);
            }
        }

        private static JsonElement ParseBody(string body)
        {
            try
            {
                using (var document = JsonDocument.Parse(body))
                {
                    var root = document.RootElement.Clone();
                    if (root.ValueKind != JsonValueKind.Object)
                    {
                        throw new RequestException(400, "The body must be a JSON object");
                    }
                    return root;
                }
            }
            catch (JsonException e)
            {
                throw new RequestException(400, "Bad JSON body: " + e.Message);
            }
        }

        private static string Envelope(int code, string message, Dictionary<string, object> data)
        {
            var envelope = new Dictionary<string, object>
            {
                { "code", code },
                { "message", message },
                { "data", data },
                { "timestamp", DateTimeOffset.UtcNow.ToUnixTimeSeconds() }
            };
            return JsonSerializer.Serialize(envelope);
        }
    }

    /// <summary>
    /// A call that cannot be answered; Status is the HTTP status and the envelope code.
    /// </summary>
    public class RequestException : Exception
    {
        public RequestException(int status, string message) : base(message)
        {
            Status = status;
        }

        public int Status { get; private set; }
    }
}

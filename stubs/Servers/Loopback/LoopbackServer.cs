// The loop that the servers' stand-ins share: an HttpListener on http://127.0.0.1:<port>/ that answers one request at a
// time with the server's Answer, whose result is the body: JSON for an object, text for a string, as is for bytes, none for
// null; a Task<object> is awaited first.
using System;
using System.Collections.Generic;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;

namespace Servers
{
    public abstract class LoopbackServer : IDisposable
    {
        readonly HttpListener listener = new();
        readonly JsonSerializerOptions json;

        protected LoopbackServer(int port, JsonSerializerOptions json = null)
        {
            this.json = json;
            Url = $"http://127.0.0.1:{port}/";
            listener.Prefixes.Add(Url);
        }

        public string Url { get; }

        public virtual void Dispose() => listener.Close();

        /// <summary>Starts serving: the server calls it once its state is ready.</summary>
        protected void Listen()
        {
            listener.Start();
            Task.Run(Serve);
        }

        protected abstract object Answer(HttpListenerRequest request, HttpListenerResponse response);

        async Task Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try { context = await listener.GetContextAsync(); }
                catch (Exception) { return; }
                HttpListenerResponse response = context.Response;
                object body = Answer(context.Request, response);
                if (body is Task<object> pending) body = await pending;
                switch (body)
                {
                    case null:
                        break;
                    case byte[] bytes:
                        response.OutputStream.Write(bytes);
                        break;
                    case string text:
                        response.ContentType = "text/plain; charset=utf-8";
                        response.OutputStream.Write(Encoding.UTF8.GetBytes(text));
                        break;
                    default:
                        response.ContentType = "application/json";
                        response.OutputStream.Write(JsonSerializer.SerializeToUtf8Bytes(body, json));
                        break;
                }
                response.Close();
            }
        }

        /// <summary>"METHOD a/*/b" matches a request "METHOD a/x/b": the segments in place of the stars are the ids.</summary>
        protected static bool Matches(string request, string route, out string[] ids)
        {
            string[] actual = request.Split('/'), expected = route.Split('/');
            var found = new List<string>();
            ids = null;
            if (actual.Length != expected.Length)
                return false;
            for (int i = 0; i < actual.Length; i++)
            {
                if (expected[i] == "*")
                    found.Add(actual[i]);
                else if (expected[i] != actual[i])
                    return false;
            }
            ids = found.ToArray();
            return true;
        }
    }
}

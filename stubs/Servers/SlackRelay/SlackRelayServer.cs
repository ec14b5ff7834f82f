// Stand-in for the Slack relay (POST /review, a multipart form) on 127.0.0.1: it keeps each message's fields and file in
// memory for a test to read, answers with the message's number, and refuses a request that is not a multipart form with fields.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http.Headers;
using System.Text;
using System.Text.RegularExpressions;

namespace Servers.SlackRelay
{
    public sealed class SlackRelayServer : LoopbackServer
    {
        public record Message(IReadOnlyDictionary<string, string> Fields, string FileName, byte[] File);

        readonly List<Message> messages = new();
        readonly object gate = new();

        /// <summary>Serves the relay on http://127.0.0.1:port/review.</summary>
        public SlackRelayServer(int port)
            : base(port)
        {
            Listen();
        }

        /// <summary>The messages taken so far, in the order they came.</summary>
        public IReadOnlyList<Message> Messages
        {
            get { lock (gate) return messages.ToList(); }
        }

        protected override object Answer(HttpListenerRequest request, HttpListenerResponse response) =>
            request.HttpMethod == "POST" && request.Url.AbsolutePath == "/review"
                ? Review(request, response)
                : Refuse(response, 404, "not_found");

        object Review(HttpListenerRequest request, HttpListenerResponse response)
        {
            if (!MediaTypeHeaderValue.TryParse(request.ContentType ?? "", out var contentType) || contentType.MediaType != "multipart/form-data")
                return Refuse(response, 415, "not_multipart");
            string boundary = contentType.Parameters.FirstOrDefault(p => p.Name == "boundary")?.Value?.Trim('"');
            if (string.IsNullOrEmpty(boundary))
                return Refuse(response, 400, "no_boundary");

            var stream = new MemoryStream();
            request.InputStream.CopyTo(stream);
            var fields = new Dictionary<string, string>();
            string fileName = null;
            byte[] file = null;
            foreach (var (headers, content) in Parts(stream.ToArray(), boundary))
            {
                var disposition = Regex.Match(headers, "Content-Disposition:\\s*form-data;\\s*name=\"?([^\";\r\n]*)\"?(?:;\\s*filename=\"?([^\";\r\n]*)\"?)?", RegexOptions.IgnoreCase);
                if (!disposition.Success)
                    return Refuse(response, 400, "invalid_part");
                if (disposition.Groups[2].Success)
                {
                    fileName = disposition.Groups[2].Value;
                    file = content;
                }
                else
                    fields[disposition.Groups[1].Value] = Encoding.UTF8.GetString(content);
            }
            if (fields.Count == 0)
                return Refuse(response, 400, "no_fields");

            lock (gate)
            {
                messages.Add(new Message(fields, fileName, file));
                return new { ok = true, message = messages.Count };
            }
        }

        // The parts between "--boundary" lines (RFC 7578): each its header block and its content.
        static IEnumerable<(string, byte[])> Parts(byte[] body, string boundary)
        {
            byte[] delimiter = Encoding.ASCII.GetBytes("--" + boundary);
            int start = IndexOf(body, delimiter, 0);
            while (start >= 0)
            {
                int partStart = start + delimiter.Length;
                if (partStart + 1 < body.Length && body[partStart] == '-' && body[partStart + 1] == '-')
                    yield break;
                partStart += 2;
                int next = IndexOf(body, delimiter, partStart);
                if (next < 0)
                    yield break;
                int end = next >= 2 && body[next - 2] == '\r' && body[next - 1] == '\n' ? next - 2 : next;
                int headersEnd = IndexOf(body, Encoding.ASCII.GetBytes("\r\n\r\n"), partStart);
                if (headersEnd < 0 || headersEnd > end)
                    yield break;
                yield return (Encoding.UTF8.GetString(body, partStart, headersEnd - partStart), body[(headersEnd + 4)..end]);
                start = next;
            }
        }

        static int IndexOf(byte[] data, byte[] pattern, int from)
        {
            for (int i = from; i <= data.Length - pattern.Length; i++)
            {
                if (data.AsSpan(i, pattern.Length).SequenceEqual(pattern))
                    return i;
            }
            return -1;
        }

        static object Refuse(HttpListenerResponse response, int status, string error)
        {
            response.StatusCode = status;
            return new { ok = false, error };
        }
    }
}

// Stand-in for the diagnostics endpoint (POST /diagnostics, a zip archive) on 127.0.0.1: it keeps each report (the archive,
// its message, metadata and file names) in memory for a test to read, and refuses a body that is not a zip archive.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Text.Json;
using System.Threading.Tasks;

namespace Servers.Diagnostics
{
    public sealed class DiagnosticsServer : IDisposable
    {
        public record Report(byte[] Archive, string Message, IReadOnlyDictionary<string, string> Metadata, IReadOnlyList<string> Files);

        readonly HttpListener listener = new();
        readonly List<Report> reports = new();
        readonly object gate = new();

        /// <summary>Serves the endpoint on http://127.0.0.1:port/diagnostics.</summary>
        public DiagnosticsServer(int port)
        {
            Url = $"http://127.0.0.1:{port}/";
            listener.Prefixes.Add(Url);
            listener.Start();
            Task.Run(Serve);
        }

        public string Url { get; }

        public string EndPoint => Url + "diagnostics";

        /// <summary>The reports taken so far, in the order they came.</summary>
        public IReadOnlyList<Report> Reports
        {
            get { lock (gate) return reports.ToList(); }
        }

        public void Dispose() => listener.Close();

        async Task Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try { context = await listener.GetContextAsync(); }
                catch (Exception) { return; }
                HttpListenerRequest request = context.Request;
                HttpListenerResponse response = context.Response;
                object body = request.HttpMethod == "POST" && request.Url.AbsolutePath == "/diagnostics"
                    ? Take(request, response)
                    : Refuse(response, 404, "not_found");
                response.ContentType = "application/json";
                response.OutputStream.Write(JsonSerializer.SerializeToUtf8Bytes(body));
                response.Close();
            }
        }

        object Take(HttpListenerRequest request, HttpListenerResponse response)
        {
            var stream = new MemoryStream();
            request.InputStream.CopyTo(stream);
            byte[] archive = stream.ToArray();
            Report report;
            try
            {
                using var zip = new ZipArchive(new MemoryStream(archive), ZipArchiveMode.Read);
                string message = Text(zip, "message.txt");
                string metadata = Text(zip, "metadata.json");
                report = new Report(archive, message,
                    metadata == null ? new Dictionary<string, string>() : JsonSerializer.Deserialize<Dictionary<string, string>>(metadata),
                    zip.Entries.Select(e => e.FullName).ToList());
            }
            catch (Exception e) when (e is InvalidDataException || e is JsonException)
            {
                return Refuse(response, 400, "invalid_report: " + e.Message);
            }
            lock (gate)
            {
                reports.Add(report);
                return new { id = reports.Count };
            }
        }

        static string Text(ZipArchive zip, string name)
        {
            var entry = zip.GetEntry(name);
            if (entry == null)
                return null;
            using var reader = new StreamReader(entry.Open());
            return reader.ReadToEnd();
        }

        static object Refuse(HttpListenerResponse response, int status, string error)
        {
            response.StatusCode = status;
            return new { error };
        }
    }
}

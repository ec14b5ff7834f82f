// Stand-in for the diagnostics endpoint (POST /diagnostics, a zip archive) on 127.0.0.1: it keeps each report (the archive,
// its message, metadata and file names) in memory for a test to read, and refuses a body that is not a zip archive.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Text.Json;

namespace Servers.Diagnostics
{
    public sealed class DiagnosticsServer : LoopbackServer
    {
        public record Report(byte[] Archive, string Message, IReadOnlyDictionary<string, string> Metadata, IReadOnlyList<string> Files);

        readonly List<Report> reports = new();
        readonly object gate = new();

        /// <summary>Serves the endpoint on http://127.0.0.1:port/diagnostics.</summary>
        public DiagnosticsServer(int port)
            : base(port)
        {
            Listen();
        }

        public string EndPoint => Url + "diagnostics";

        /// <summary>The reports taken so far, in the order they came.</summary>
        public IReadOnlyList<Report> Reports
        {
            get { lock (gate) return reports.ToList(); }
        }

        protected override object Answer(HttpListenerRequest request, HttpListenerResponse response) =>
            request.HttpMethod == "POST" && request.Url.AbsolutePath == "/diagnostics"
                ? Take(request, response)
                : Refuse(response, 404, "not_found");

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

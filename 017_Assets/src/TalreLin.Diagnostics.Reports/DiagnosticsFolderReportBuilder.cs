/*
 * Builds a diagnostics report as zip bytes: message.txt, metadata.json, and every file under the
 * configured folder stored as files/<relative path>. Build gathers the metadata and resolves the
 * folder on the calling thread. All file and zip work then runs on the thread pool. Subclasses can
 * extend GetMetadata to add pairs to metadata.json.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Threading;
using Cysharp.Threading.Tasks;
using Newtonsoft.Json;
using UnityEngine;

namespace TalreLin.Diagnostics.Reports
{
    // Zips the message, the metadata and the files of a folder under Application.persistentDataPath (logs, saved data).
    public class DiagnosticsFolderReportBuilder : IDiagnosticReportBuilder
    {
        [Serializable]
        public class Settings
        {
            // Relative to Application.persistentDataPath; empty for the whole folder.
            public string folder = "";
        }

        private readonly Settings settings;

        public DiagnosticsFolderReportBuilder(Settings settings)
        {
            this.settings = settings ?? new Settings();
        }

        public virtual IEnumerable<KeyValuePair<string, string>> GetMetadata()
        {
            yield return new KeyValuePair<string, string>("appVersion", Application.version);
            yield return new KeyValuePair<string, string>("platform", Application.platform.ToString());
            // Round-trip ISO 8601 in UTC, independent of culture.
            yield return new KeyValuePair<string, string>("date", DateTime.UtcNow.ToString("o", CultureInfo.InvariantCulture));
        }

        public async UniTask<byte[]> Build(string message, CancellationToken cancellationToken = default)
        {
            var metadata = new Dictionary<string, string>();
            foreach (var pair in GetMetadata())
                metadata[pair.Key] = pair.Value;

            // A null folder setting means the whole persistent data folder.
            var folder = Path.Combine(Application.persistentDataPath, settings.folder ?? string.Empty);

            // Application is only read above; the thread-pool work gets plain strings.
            return await UniTask.RunOnThreadPool(() => Zip(message, metadata, folder, cancellationToken), cancellationToken: cancellationToken);
        }

        private static byte[] Zip(string message, Dictionary<string, string> metadata, string folder, CancellationToken cancellationToken)
        {
            using (var stream = new MemoryStream())
            {
                // leaveOpen keeps the MemoryStream usable after the archive is disposed, which is
                // when the zip's central directory gets written.
                using (var archive = new ZipArchive(stream, ZipArchiveMode.Create, true))
                {
                    AddText(archive, "message.txt", message ?? string.Empty);
                    AddText(archive, "metadata.json", JsonConvert.SerializeObject(metadata, Formatting.Indented));

                    // A missing folder leaves just the two text entries.
                    var files = Directory.Exists(folder)
                        ? Directory.GetFiles(folder, "*", SearchOption.AllDirectories)
                        : Enumerable.Empty<string>();

                    foreach (var file in files)
                    {
                        // Cancellation is checked between files, not during a copy.
                        cancellationToken.ThrowIfCancellationRequested();

                        // Backslashes become '/', so logs\app.log is stored as files/logs/app.log
                        // on every platform.
                        var entry = archive.CreateEntry("files/" + Path.GetRelativePath(folder, file).Replace('\\', '/'));
                        // Sharing read, write and delete lets files that are still open elsewhere,
                        // such as a current log, be copied.
                        using (var source = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete))
                        using (var target = entry.Open())
                            source.CopyTo(target);
                    }
                }

                return stream.ToArray();
            }
        }

        private static void AddText(ZipArchive archive, string name, string text)
        {
            using (var writer = new StreamWriter(archive.CreateEntry(name).Open(), new UTF8Encoding(false)))
                writer.Write(text);
        }
    }
}

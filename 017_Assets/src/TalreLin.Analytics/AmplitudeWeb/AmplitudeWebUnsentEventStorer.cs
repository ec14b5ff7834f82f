/*
 * Persists failed analytics events as one JSON list that grows with each Store and is emptied by
 * TakeAll.
 */
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using UnityEngine;

namespace TalreLin.Analytics.AmplitudeWeb
{
    // Keeps the events that could not be uploaded in a file under Application.persistentDataPath until the next upload.
    public class AmplitudeWebUnsentEventStorer
    {
        private const string fileName = "amplitude_unsent_events.json";

        private static string FilePath => Path.Combine(Application.persistentDataPath, fileName);

        public void Store(IEnumerable<AmplitudeWebService.Event> events)
        {
            // Read, append, rewrite: a second Store keeps the events of the first.
            var stored = Load();
            stored.AddRange(events);
            File.WriteAllText(FilePath, JsonConvert.SerializeObject(stored));
        }

        public List<AmplitudeWebService.Event> TakeAll()
        {
            var stored = Load();
            // Deleting right after reading hands each stored event out once; File.Delete does
            // nothing when there is no file.
            File.Delete(FilePath);
            return stored;
        }

        private static List<AmplitudeWebService.Event> Load()
        {
            if (!File.Exists(FilePath))
                return new List<AmplitudeWebService.Event>();

            try
            {
                // A file holding JSON null also yields an empty list, and an unreadable file is
                // logged and its events dropped.
                return JsonConvert.DeserializeObject<List<AmplitudeWebService.Event>>(File.ReadAllText(FilePath))
                       ?? new List<AmplitudeWebService.Event>();
            }
            catch (JsonException exception)
            {
                Debug.LogWarning($"Unsent analytics events dropped: {exception.Message}");
                return new List<AmplitudeWebService.Event>();
            }
        }
    }
}

/*
 * The full path is worked out on every call. Saving creates the parent directory and overwrites
 * the file with the serializor's text. Loading reads the whole file and deserializes it,
 * rewrapping JSON and argument errors with the path and target type.
 */
using System;
using System.IO;
using Newtonsoft.Json;
using UnityEngine;

namespace VALROVIA.Persistence
{
    // Reads and writes one object in one file; a relative path is taken under Application.persistentDataPath.
    public class ObjectFileStorer : IObjectFileStorer
    {
        private readonly ISerializor<string> serializor;
        private readonly string path;
        private readonly bool relativeToPersistentDataPath;

        public ObjectFileStorer(ISerializor<string> serializor, string path, bool relativeToPersistentDataPath = false)
        {
            this.serializor = serializor;
            this.path = path;
            this.relativeToPersistentDataPath = relativeToPersistentDataPath;
        }

        public string GetPath(bool createDirectory = false)
        {
            // Path.Combine returns path unchanged when it is rooted, so an absolute path ignores
            // persistentDataPath even with the flag set.
            var fullPath = relativeToPersistentDataPath ? Path.Combine(Application.persistentDataPath, path) : path;

            if (createDirectory)
                Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(fullPath)));

            return fullPath;
        }

        // Throws FileNotFoundException or DirectoryNotFoundException when there is no file, InvalidOperationException when it is not the object's JSON.
        public T LoadObject<T>()
        {
            var text = File.ReadAllText(GetPath());

            try
            {
                return serializor.Deserialize<T>(text);
            }
            catch (Exception exception) when (exception is JsonException || exception is ArgumentException)
            {
                throw new InvalidOperationException($"{GetPath()} does not hold a {typeof(T).Name}: {exception.Message}", exception);
            }
        }

        public void SaveObject(object value)
        {
            File.WriteAllText(GetPath(true), serializor.Serialize(value));
        }

        public override string ToString()
        {
            return GetPath();
        }
    }
}

using System;

namespace VALROVIA.Persistence
{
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
            throw new NotImplementedException();
        }

        public T LoadObject<T>()
        {
            throw new NotImplementedException();
        }

        public void SaveObject(object value)
        {
            throw new NotImplementedException();
        }
    }
}

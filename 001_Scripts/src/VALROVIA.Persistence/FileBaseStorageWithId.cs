/*
 * A file storage that also carries a fixed id given at construction.
 */
namespace VALROVIA.Persistence
{
    public class FileBaseStorageWithId : FileBaseDataStorage
    {
        public FileBaseStorageWithId(IObjectFileStorer storer, string id) : base(storer)
        {
            Id = id;
        }

        public string Id { get; }
    }
}

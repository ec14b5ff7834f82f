/*
 * Carries the MD5 hash of the blob version just written.
 */
namespace Ralvania.CloudStorage.Models
{
    public class UpdateResult
    {
        public string Md5Hash { get; set; }
    }
}

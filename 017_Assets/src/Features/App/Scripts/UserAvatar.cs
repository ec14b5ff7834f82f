/*
 * A serializable plain-data record of a user's avatar: type, ids, URL, content type and pixel
 * size.
 */
using System;

namespace TellaRel
{ 
    [Serializable]
    public class UserAvatar
    {
        public string type;
        public string id;
        public string bitmojiAvatarId;
        public string url;
        public string contentType;
        public int width;
        public int height;
        /// <summary>
        /// Multi-line dump of every field, for logging.
        /// </summary>
        public override string ToString()
        {
            return
                $"UserAvatar  type:{type} \n id:{id} \n bitmojiAvatarId:{bitmojiAvatarId} \n url:{url} \n contentType:{contentType} \n width:{width} \n height:{height}";
        }
    }
}

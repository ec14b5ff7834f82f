/*
 * Asset holding the ordered list of avatar sprites the profile views pick from; list positions
 * serve as avatar indices.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace TalreLin.AccountServices.Profiles.Views
{
    [CreateAssetMenu(menuName = "TalreLin/Account Services/Profiles/Create ProfileAvatarBundle", fileName = "ProfileAvatarBundle")]
    public class ProfileAvatarBundle : ScriptableObject
    {
        [SerializeField] public List<Sprite> avatarSprites;

        public IEnumerable<Sprite> Avatars => avatarSprites;

        public Sprite AvatarDefault => avatarSprites.First();

        public Sprite GetRandomAvatar()
        {
            // Unity's integer Range excludes its upper bound, so any index from 0 to Count - 1 can
            // be picked.
            return avatarSprites[UnityEngine.Random.Range(0, avatarSprites.Count)];
        }

        public Sprite GetAvatarAt(int index)
        {
            return avatarSprites[index];
        }

        public int GetAvatarIndex(Sprite avatar)
        {
            for (int i = 0; i < avatarSprites.Count; i++)
            {
                if (avatarSprites[i] == avatar) return i;
            }

            // An avatar not in the list maps to 0, like the first sprite, so callers cannot tell a
            // miss from a match at 0.
            return 0;
        }
        
        public int GetAvatarIndex(string avatar)
        {
            for (int i = 0; i < avatarSprites.Count; i++)
            {
                if (avatarSprites[i].name == avatar) return i;
            }

            return 0;
        }
        
        public Sprite GetAvatar(string avatar)
        {
            // Unlike GetAvatarIndex, a missing name yields null rather than the first sprite.
            return avatarSprites.FirstOrDefault(a => a.name == avatar);
        }
    }
}

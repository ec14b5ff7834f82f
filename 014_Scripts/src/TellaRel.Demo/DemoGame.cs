/*
 * Builds each profile's storage key and converts a State to and from UTF-8 JSON bytes with Unity's
 * JsonUtility, which writes the public fields score and version.
 */
using System;
using System.Text;
using UnityEngine;

namespace TellaRel.Demo
{
    // The demo game's saved progress, one per profile in PlayerPrefs
    public static class DemoGame
    {
        public static string GetStorageKey(string profileId)
        {
            // Profile "p1" gets the key "DemoGame_p1", so each profile's save is kept apart.
            return "DemoGame_" + profileId;
        }

        [Serializable]
        public class State
        {
            public int score;
            public int version;

            public State(int score, int version)
            {
                this.score = score;
                this.version = version;
            }

            public byte[] GetBytes()
            {
                return Encoding.UTF8.GetBytes(JsonUtility.ToJson(this));
            }

            public static State FromBytes(byte[] data)
            {
                // The inverse of GetBytes: the bytes are decoded as UTF-8 and then parsed as JSON.
                return JsonUtility.FromJson<State>(Encoding.UTF8.GetString(data));
            }
        }
    }
}

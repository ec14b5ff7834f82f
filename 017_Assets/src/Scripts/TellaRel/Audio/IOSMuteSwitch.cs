/*
 * Holds a static Ignore method whose body is empty, so calling it has no effect.
 */
using UnityEngine;

namespace TellaRel.Audio
{
    public class IOSMuteSwitch {
        public static void Ignore() {
        }
    }
}

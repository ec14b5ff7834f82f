// An animation clip's event, as the animator's controller plays the clip: once the animator's bools are all on, the clip
// starts, and at the event's time it calls the function on the animator's object (Unity's SendMessage), once per play.
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace Start
{
    public class ClipEvent : MonoBehaviour
    {
        public string[] bools;
        public float time;
        public string function;

        float played = -1;

        void Update()
        {
            if (!bools.All(GetComponent<Animator>().GetBool))
            {
                played = -1;
                return;
            }
            if (played >= time) return;
            played = Mathf.Max(played, 0) + Time.deltaTime;
            if (played < time) return;
            foreach (MonoBehaviour behaviour in GetComponents<MonoBehaviour>())
            {
                behaviour.GetType().GetMethod(function, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(behaviour, null);
            }
        }
    }
}

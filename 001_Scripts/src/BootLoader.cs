/*
 * Scene placeholder that spawns a prefab at most once per prefab name across scene loads, can keep
 * it alive across loads, and then destroys its own GameObject. A static list remembers the spawned
 * instances, and entries destroyed since then are pruned when checked.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;
using Zenject;

namespace TalreLin.BigNumbers.App
{
    public class BootLoader : MonoBehaviour
    {
        private static readonly List<GameObject> uniqueInstances = new List<GameObject>();

        [InjectOptional] IInstantiator instantiator;

        [FormerlySerializedAs("m_PrefabToInstantiate")]
        public GameObject prefabToInstantiate;

        [FormerlySerializedAs("m_KeepAlive")]
        public bool keepAlive = false;

        public void Awake() 
        {
            // this will create the prefab if it doesn't already
            // exist, and add it to the DontDestroyOnLoad list
            
            if (prefabToInstantiate != null && !InstanceExists(prefabToInstantiate))
            {
                // Uses Zenject's instantiator when one was injected, so the prefab's components
                // get injected; otherwise it uses plain Unity Instantiate. The clone's name is
                // reset to the prefab name because InstanceExists matches by name.
                var gameObject = instantiator != null ? instantiator.InstantiatePrefab(prefabToInstantiate) : Instantiate(prefabToInstantiate);
                gameObject.name = prefabToInstantiate.name;

                if (keepAlive)
                    DontDestroyOnLoad(gameObject);
                
                uniqueInstances.Add(gameObject);
            }
            
            // Refers to the loader's own GameObject, since the local above is out of scope here,
            // so the loader is removed whether or not it spawned anything.
            Destroy(gameObject);
        }

        static bool InstanceExists(GameObject prefab)
        {
            // Destroyed entries compare equal to null under Unity's operator, so they are removed
            // and i is stepped back to revisit the element that shifted into that slot.
            for (var i = 0; i < uniqueInstances.Count; i++) 
                if (uniqueInstances[i] == null)
                {
                    uniqueInstances.RemoveAt(i);
                    i -= 1;
                }
                else if (uniqueInstances[i].name == prefab.name) 
                    return true;

            return false;
        }
    }
}

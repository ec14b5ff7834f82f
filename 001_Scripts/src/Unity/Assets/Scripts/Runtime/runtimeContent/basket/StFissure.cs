/*
 * Fissure component that stores its SpriteRenderer on Start; RequireComponent makes sure one
 * exists on the object.
 */
using UnityEngine;
using UnityEngine.Events;

namespace TalreLin.BigNumbers.Core.Models.Stones {
    [RequireComponent(typeof(SpriteRenderer))]
    public class StFissure : MonoBehaviour {

        [HideInInspector]
        public SpriteRenderer spriteRenderer;

        public void Start() {

            this.spriteRenderer = this.GetComponent<SpriteRenderer>();
        }
    }
}

/*
 * Animates a torch: shows one flame sprite at a time, cycling through them at jittered intervals,
 * and randomly rescales a halo around its starting size. Each timer rolls a new delay whenever its
 * stored delay is zero, fires once the elapsed time passes it, then zeroes both so the next frame
 * rolls again.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

namespace TalreLin.BigNumbers.Core.Models.Gold
{
    public class GoldTorch : MonoBehaviour
    {

        [Range(0, 1)] public float flameDelayVariance = 0.3f;
        [Range(0, 2)] public float flameDelay = 0.5f;
        [Range(0, 2)] public float haloSizeDelay = 0.1f;
        [Range(0, 1)] public float haloSizeDelayVariance = 0.3f;
        [Range(0, 1)] public float haloSizeVariance = 0.3f;

        [SerializeField] private List<SpriteRenderer> flames;
        [SerializeField] private SpriteRenderer halo;

        private float flamesElapsed;
        private float flamesDelay;
        private int flameIndex;

        private float haloElapsed;
        private float haloDelay;

        private float haloSize;

		public void Start()
		{
            // Inspector references are kept; missing ones are looked up under the "Flames" and
            // "Halo" children.
            flames = flames.Count > 0 ? flames : transform.Find("Flames").GetComponentsInChildren<SpriteRenderer>().ToList();
            halo = halo ? halo : transform.Find("Halo").GetComponent<SpriteRenderer>();

            // The starting x scale is the base size for both axes.
            haloSize = halo.transform.localScale.x;
		}

        public void Update()
        {
            UpdateFlames();
            UpdateHalo();
        }

        private void UpdateHalo()
        {
            haloElapsed += Time.deltaTime;
            // 0.1 ± 0.3 can come out at or below zero; the next check then fires at once, and a
            // new delay is rolled afterwards.
            haloDelay = haloDelay > 0 ? haloDelay : haloSizeDelay + Random.Range(-haloSizeDelayVariance, haloSizeDelayVariance);
            if (haloElapsed > haloDelay)
            {
                haloElapsed = 0;
                haloDelay = 0;

                float xVariation = Random.Range(-haloSizeVariance, haloSizeVariance);
                float yVariation = Random.Range(-haloSizeVariance, haloSizeVariance);

                // With a base size of 1 and a variance of 0.3, each axis lands between 0.7 and
                // 1.3.
                halo.transform.localScale = new Vector3(haloSize + xVariation, haloSize + yVariation, 1);
            }
        }

        private void UpdateFlames()
        {
            flamesElapsed += Time.deltaTime;
            // With the defaults, each flame lasts 0.2 to 0.8 seconds.
            flamesDelay = flamesDelay > 0 ? flamesDelay : flameDelay + Random.Range(-flameDelayVariance, flameDelayVariance);
            if (flamesElapsed > flamesDelay)
            {
                flamesDelay = 0;
                flamesElapsed = 0;
                flameIndex++;
                // Wraps back to the first flame after the last one.
                flameIndex = flameIndex >= flames.Count ? 0 : flameIndex;

                SetFlameActive(flameIndex);
            }
        }

        /// <summary>
        /// Activates only the flame at index and deactivates all the others.
        /// </summary>
        private void SetFlameActive(int index)
        {
            var count = 0;
            foreach (SpriteRenderer flame in flames)
            {
                flame.gameObject.SetActive(count == index);
                count++;
            }
        }

    }
}

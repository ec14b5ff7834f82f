/*
 * Spawns tappable rocks for the gold stage and removes them when tapped. CreateInstance clones a
 * random template found under "TypeModel/Gold/Rocks", parents it and gives it a random uniform
 * size. A tap on a rock still OnWall calls StartDisappear, which marks it Destroyed and starts its
 * particle burst and sound. Update then shrinks the rock to zero over disapearanceDuration
 * seconds. It destroys the object only after the particle system stops playing, so the burst is
 * not cut off.
 */
using UnityEngine;
using TalreLin.BigNumbers.Utilities;
using TalreLin.BigNumbers.Maths;
using TalreLin.BigNumbers.Sound;

namespace TalreLin.BigNumbers.Core.Models.Gold
{
    public class GoldDigRock : Touchable
    {
        public enum State
        {
            OnWall,
            Destroyed,
            None
        }
        /// <summary>
        /// Only OnWall rocks react to a tap; once Destroyed, a second tap does nothing.
        /// </summary>
        public State state;

        private float startTime = 0.0f;

        private static float disapearanceDuration = 0.25f;
        private float scaleBase = 0.0f;

        /// <summary>
        /// Shared by all rocks and filled on the first CreateInstance call; every rock's Start
        /// clears it, so the next CreateInstance searches the scene again.
        /// </summary>
        private static GoldDigRock[] rockPrefabs = null;

        #region V_Init

        void Start()
        {
            rockPrefabs = null;
        }

        public static GoldDigRock CreateInstance(GameObject parent, Vector3 pos)
        {
            if (rockPrefabs == null)
            {
                // The templates are the GoldDigRock components under that scene object; at least
                // one must exist, because with an empty array the index below would be out of
                // range.
                rockPrefabs = GameObject.Find("TypeModel/Gold/Rocks").transform.GetComponentsInChildren<GoldDigRock>();
            }

            // Int Random.Range excludes its maximum, so rdm is always a valid index from 0 to
            // Length-1.
            int rdm = UnityEngine.Random.Range(0, rockPrefabs.Length);

            GameObject _RockPrefab = Instantiate(rockPrefabs[rdm].gameObject) as GameObject;
            _RockPrefab.transform.parent = parent.transform;
            _RockPrefab.transform.localPosition = pos;

            GoldDigRock goldRockComponent = _RockPrefab.GetComponent<GoldDigRock>();
            // The float range includes both ends, so the size is from 1 to 2; scaleBase is kept so
            // the shrink animation starts from this size.
            goldRockComponent.scaleBase = UnityEngine.Random.Range(1.0f, 2.0f);
            _RockPrefab.transform.localScale = new Vector3(goldRockComponent.scaleBase, goldRockComponent.scaleBase, 1.0f);

            return _RockPrefab.GetComponent<GoldDigRock>();
        }

        #endregion
        #region Interactions
        public override void OnTouchDown()
        {
            base.OnTouchDown();
            if (state == State.OnWall)
                StartDisappear();
        }

        public void StartDisappear()
        {
            state = State.Destroyed;
            // startTime anchors the shrink timing in UpdateDisappear.
            startTime = Time.time;

            if (gameObject)
            {
                GetComponentInChildren<ParticleSystem>().Play();
                SoundMgr.PlaySoundOnCam("Sound/RockExplose", 0.4f, false, 0);
            }
        }
        #endregion
        #region ManualUpdate
        void UpdateDisappear()
        {
            if (state == State.Destroyed)
            {
                float _CurrentTimeDiff = Time.time - startTime;
                // Past the duration, the rock stays at zero scale until its particles finish and
                // is then destroyed. Before that, the scale is eased from scaleBase by -scaleBase,
                // so with scaleBase 1.6 it reaches 0 after 0.25 s.
                if (_CurrentTimeDiff >= disapearanceDuration)
                {
                    transform.localScale = Vector3.zero;
                    if (!GetComponentInChildren<ParticleSystem>().isPlaying)
                    {
                        Destroy(gameObject);
                    }
                }
                else if (_CurrentTimeDiff < disapearanceDuration)
                {
                    float _t = InterpolateFct.Interpol(InterpolateFct.Equations.BackEaseIn, _CurrentTimeDiff, scaleBase, -scaleBase, disapearanceDuration);
                    transform.localScale = new Vector3(_t, _t, 1.0f);
                }
            }
        }

        public void Update()
        {
            UpdateDisappear();
        }
        #endregion
    }
}

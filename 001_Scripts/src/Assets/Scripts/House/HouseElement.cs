/*
 * Shows or hides up to three child objects of a house element (noom, element and mole) according
 * to a serialized HouseElementState. Start fills any unassigned reference by looking up a child of
 * that name, then applies the state once. After that, Update reapplies it only on frames where
 * state differs from stateOld, which UpdateState then syncs, so setting State from outside is the
 * only trigger needed. Activating a child also starts its audio sources and particle systems and
 * fires the loop trigger on its animators. Deactivating stops audio and particles before the
 * object is disabled.
 */
using TalreLin.BigNumbers.Maths;
using TalreLin.BigNumbers.Utilities;
using TalreLin.BigNumbers.Core.Market;

using System.Linq;

using UnityEngine;
using UnityEngine.UI;

namespace TalreLin.BigNumbers.Core.House
{
    public class HouseElement : MonoBehaviour
    {
        [SerializeField]
        private HouseElementState state;
        [SerializeField]
        private HouseElementState stateOld;

        [SerializeField]
        private GameObject noom;
        [SerializeField]
        private GameObject element;
        [SerializeField]
        private GameObject mole;

        [SerializeField]
        private bool noomHidesElement;

        public HouseElementState State { get { return state; } set { state = value; } }

        public void Start()
        {
            // Each lookup keeps an Inspector-assigned object, falls back to the named child, and
            // leaves null if neither exists; UpdateState skips null parts, so an element may lack
            // any of the three.
            noom = noom ? noom : transform.Find("Noom") ? transform.Find("Noom").gameObject : null;
            element = element ? element : transform.Find("Element") ? transform.Find("Element").gameObject : null;
            mole = mole ? mole : transform.Find("Mole") ? transform.Find("Mole").gameObject : null;

            UpdateState();
        }

        public void Update()
        {
            if (state != stateOld)
            {
                UpdateState();
            }
        }

        private void UpdateState()
        {
            if (element)
            {
                // Element shows in every state but Closed, except that states declared at or after
                // OpenNoom hide it when noomHidesElement is set; this depends on the declared
                // order of HouseElementState, so reordering its members changes the result.
                SetActive(element, (state != HouseElementState.Closed && (state < HouseElementState.OpenNoom || noomHidesElement == false)));
            }

            if (noom)
            {
                SetActive(noom, state == HouseElementState.OpenNoom || state == HouseElementState.OpenNoomMole);
            }

            if (mole)
            {
                SetActive(mole, state == HouseElementState.OpenMole || state == HouseElementState.OpenNoomMole);
            }

            stateOld = state;
        }

        private void SetActive(GameObject gameObject, bool active)
        {
            if (active)
            {
                gameObject.SetActive(true);

                // Sounds and particles are restarted on each activation, even when the object was
                // already active.
                gameObject.GetComponentsInChildren<AudioSource>().ToList().ForEach(a => a.Play());
                gameObject.GetComponentsInChildren<ParticleSystem>().ToList().ForEach(p => p.Play());

                gameObject.GetComponentsInChildren<Animator>().ToList().ForEach(a => a.SetTrigger("loop"));
            }
            else
            {
                gameObject.GetComponentsInChildren<AudioSource>().ToList().ForEach(a => a.Stop());
                gameObject.GetComponentsInChildren<ParticleSystem>().ToList().ForEach(p => p.Stop());

                gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Also checks for the named child, so the answer holds before Start has resolved the
        /// field.
        /// </summary>
        public bool HasNoom() { return noom || transform.Find("Noom"); }
    }
}

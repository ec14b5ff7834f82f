/*
 * Shows or hides the decorative parts of one gold-stage element according to four flags. The parts
 * are the element's own rock sprite, a GoldTorch child, and children named "Beam" and
 * "DoubleBeam". Start fills in any reference the inspector left empty, and Update applies the
 * flags every frame.
 */
using UnityEngine;

namespace TalreLin.BigNumbers.Core.Models.Gold
{
    public class GoldDecorElement : MonoBehaviour
    {
        [SerializeField]
        private GoldTorch torch = null;
        [SerializeField]
        private SpriteRenderer rock = null;
        [SerializeField]
        private SpriteRenderer beam = null;
        [SerializeField]
        private SpriteRenderer doubleBeam = null;

        [SerializeField]
        private bool rockEnabled = false;
        [SerializeField]
        private bool beamEnabled = false;
        [SerializeField]
        private bool doubleBeamEnabled = false;
        [SerializeField]
        private bool torchEnabled = false;

        public bool RockEnabled {get { return rockEnabled;}}
        public bool BeamEnabled { get { return beamEnabled; } }
        public bool DoubleBeamEnabled { get { return doubleBeamEnabled; } }
        public bool TorchEnabled { get { return torchEnabled; } }

        public void Start()
        {
            // The `x ? x : lookup` test uses Unity's object truth check, so an unassigned or
            // destroyed reference counts as missing and is looked up again.
            torch = torch ? torch : GetComponentInChildren<GoldTorch>();
            rock = rock ? rock : GetComponent<SpriteRenderer>();
            // Needs a direct child named "Beam" (and "DoubleBeam" below); if none exists, Find
            // returns null and the GetComponent call fails.
            beam = beam ? beam : transform.Find("Beam").GetComponent<SpriteRenderer>();
            doubleBeam = doubleBeam ? doubleBeam : transform.Find("DoubleBeam").GetComponent<SpriteRenderer>();            
        }

        public void Update()
        {
            Configure(rockEnabled, torchEnabled, beamEnabled, doubleBeamEnabled);
            // The rock flag only toggles the renderer, while the other three toggle whole
            // GameObjects, which also hides their children.
            rock.enabled = rockEnabled;
            torch.gameObject.SetActive(torchEnabled);
            beam.gameObject.SetActive(beamEnabled);
            doubleBeam.gameObject.SetActive(doubleBeamEnabled);
        }

        /// <summary>
        /// Only stores the flags; nothing changes on screen until the next Update applies them.
        /// </summary>
        public void Configure(bool rockEnabled, bool torchEnabled, bool beamEnabled, bool doubleBeamEnabled)
        {
            this.rockEnabled = rockEnabled;
            this.torchEnabled = torchEnabled;
            this.beamEnabled = beamEnabled;
            this.doubleBeamEnabled = doubleBeamEnabled;
        }
    }
}

/*
 * Debug shortcut that adds resources or completes the current constellation. In the mode checked
 * by IsModeEditorOrVALROVIA, holding a touch on the diamond stage's Aubergine for longer than
 * hackActivationTime seconds completes the constellation. Holding on the diamond map ceiling adds
 * a fixed amount to every resource counter. Touch handlers are wired once, from Update, after both
 * stages have been supplied, and the two holds share one timer; the inspector toggles fire the
 * same actions once.
 */
using TalreLin.BigNumbers.Core.Basket;
using TalreLin.BigNumbers.Core.Map;
using TalreLin.BigNumbers.Core.Models;
using TalreLin.BigNumbers.Core.Models.Diamonds;
using TalreLin.BigNumbers.Sound;
using TalreLin.BigNumbers.Utilities;
using UnityEngine;

namespace TalreLin.BigNumbers.Core.Progression
{
    public class HackManager : MonoBehaviour
    {
        [SerializeField] private float hackActivationTime = 3.0f;
        [SerializeField] private int hackFreeResourceAmount = 2000;

        [Header("Debug")] [SerializeField] private bool hackResources;
        [SerializeField] private bool hackConstellation;
        /// <summary>
        /// Shared by both holds; each touch-down resets it, so starting a second hold restarts the
        /// count for both.
        /// </summary>
        private float elapsed = 0;

        private MapStage mapStage;
        private DiamondStage diamondStage;
        private bool aubergineTouch = false;
        private bool ceilingTouch = false;
        private bool initialized = false;

        public void SetMapStage(MapStage mapStage)
        {
            this.mapStage = mapStage;
        }

        public void SetDiamondStage(DiamondStage diamondStage)
        {
            this.diamondStage = diamondStage;
        }

        /// <summary>
        /// Needs both stages set and their Touchable components present; Update calls it only once.
        /// </summary>
        public void Initialize()
        {
            var touchable = diamondStage.Aubergine.GetComponentInChildren<Touchable>();
            touchable.OnTouchDownEvent += AubergineTouchDown;
            touchable.OnTouchUpEvent += AubergineTouchUp;

            var mapDiamondSubStage = mapStage.GetSubStage(ScTreasure.StageChoice.Diamond) as MapDiamondSubStage;
            // This local Touchable shadows the bool field of the same name, so the field is not
            // changed here.
            var ceilingTouch = mapDiamondSubStage.Ceiling.GetComponent<Touchable>();

            ceilingTouch.OnTouchDownEvent += CeilingTouchDown;
            ceilingTouch.OnTouchUpEvent += CeilingTouchUp;
        }

        private void CeilingTouchUp(Touchable touchable)
        {
            ceilingTouch = false;
        }

        private void CeilingTouchDown(Touchable touchable)
        {
            ceilingTouch = true;
            elapsed = 0;
        }

        private void AubergineTouchUp(Touchable touchable)
        {
            aubergineTouch = false;
        }

        private void AubergineTouchDown(Touchable touchable)
        {
            aubergineTouch = true;
            elapsed = 0;
        }

        public void Update()
        {
            // Outside that mode both hold flags are cleared every frame, so holds never build up;
            // the inspector toggles below still work.
            if (!ScTreasure.Inst.IsModeEditorOrVALROVIA())
            {
                aubergineTouch = false;
                ceilingTouch = false;
            }

            if (!initialized && mapStage && diamondStage)
            {
                initialized = true;
                Initialize();
            }

            // With the default 3 seconds the action fires on the first frame where the accumulated
            // time passes 3; the flag is then cleared, so another action needs a fresh touch-down.
            if (aubergineTouch)
            {
                elapsed += Time.deltaTime;
                if (elapsed > hackActivationTime)
                {
                    elapsed = 0;
                    aubergineTouch = false;
                    FreeConstellation();
                }
            }

            if (ceilingTouch)
            {
                elapsed += Time.deltaTime;
                if (elapsed > hackActivationTime)
                {
                    elapsed = 0;
                    ceilingTouch = false;
                    FreeResources();
                }
            }

            if (hackConstellation)
            {
                hackConstellation = false;
                FreeConstellation();
            }

            if (hackResources)
            {
                hackResources = false;
                FreeResources();
            }
        }

        public void FreeConstellation()
        {
            diamondStage.GetConstellation().AchieveConstellation();
            SoundMgr.PlaySoundOnCam("Sound/INTRO_Menu_Appear", 0.4f, false, 0f);
            ScTreasure.Inst.Save(false);
        }

        public void FreeResources()
        {
            // Models without a counter are skipped; each existing counter gets
            // hackFreeResourceAmount, 2000 by default, and the game is then saved.
            foreach (Model model in System.Enum.GetValues(typeof(Model)))
            {
                BkCounter counter = BkCounterMgr.Inst.GetCounter(model);
                if (counter)
                {
                    counter.AddNb(hackFreeResourceAmount);
                }
            }

            SoundMgr.PlaySoundOnCam("Sound/INTRO_Menu_Appear", 0.4f, false, 0f);
            ScTreasure.Inst.Save(false);
        }
    }
}

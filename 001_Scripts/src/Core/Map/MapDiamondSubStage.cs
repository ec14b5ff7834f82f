/*
 * Diamond map sub-stage that shows at most one of its star constellations at a time. Start takes
 * the constellations from its children when none are set in the Inspector, and hides them all.
 * SetCurrentConstellation only records the choice; Update or OnEnterMap then hides the previous
 * one and shows the new one.
 */
using TalreLin.BigNumbers.Utilities;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace TalreLin.BigNumbers.Core.Map
{
    public class MapDiamondSubStage : MapSubStage
    {
        [SerializeField]
        private Transform ceiling;
        [SerializeField]
        private List<StarConstellation> constellations;
        [SerializeField]
        private StarConstellation current;
        private StarConstellation currentOld;

        public Transform Ceiling { get => ceiling; }

        public override void Start()
        {
            base.Start();
            // An empty Inspector list is replaced by every StarConstellation found under this
            // object.
            this.constellations = constellations.Count > 0 ? constellations : GetComponentsInChildren<StarConstellation>().ToList();
            this.constellations.ForEach((c) => c.gameObject.SetActive(false));
            this.ceiling = this.ceiling ? this.ceiling : transform.Find("Stage/Ceiling");
        }

        public override void Update()
        {
            base.Update();
            // Change detection, so constellations are toggled only when current has been changed.
            if(this.current != this.currentOld)
            {
                UpdateState();
            }
        }

        public void UpdateState()
        {
            if (this.currentOld)
            {
                this.currentOld.gameObject.SetActive(false);
            }
            if (this.current)
            {
                this.current.gameObject.SetActive(true);
            }
            this.currentOld = this.current;
        }

        /// <summary>
        /// Returns the first constellation whose star count equals count, or null when none does.
        /// </summary>
        public StarConstellation GetConstellation(int count)
        {
            return this.constellations.Find((c) => c.Stars.Count == count);
        }

        public StarConstellation GetConstellation()
        {
            return current;
        }

        public StarConstellation SetCurrentConstellation(StarConstellation mapConstellation)
        {
            this.current = mapConstellation;
            return this.current;
        }

        public override void OnEnterMap()
        {
            base.OnEnterMap();
            if (this.current != this.currentOld)
            {
                UpdateState();
            }
        }
    }
}

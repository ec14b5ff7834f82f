/*
 * Links other Views to this GameObject's View. Views in includes follow its visibility. Views in
 * excludes take the opposite. Each entry's mode decides whether that state is forced every time,
 * or applied only when this View shows and undone when it hides.
 */
using System.Collections.Generic;
using UnityEngine;
// include namespaces

namespace valrovia.ViewSystem
{
    public class ViewCompositor : ViewHandler, IViewHandler
    {
        // variables
        public static ViewCompositor source;

        [SerializeField] private List<ViewComposite> includes;
        [SerializeField] private List<ViewComposite> excludes;

        private bool initialized = false;

        // methods

        public void Start() {
            this.initialized = true;
        }

        public override System.Collections.IEnumerator SetVisibleAnimation(bool visible)
        {
            // Nothing happens until Start has run, so calls made before then change no linked
            // View.
            if (this.initialized) {

                foreach (ViewComposite vc in this.includes)
                {
                    switch (vc.mode)
                    {
                        case ViewComposite.Mode.RespectState:
                            // For example, an included RespectState View B is hidden. When this
                            // View shows, B's hidden state is remembered and B is shown. When this
                            // View later hides, B returns to hidden. A second hide with no show in
                            // between finds refresh false and leaves B alone.
                            if (visible)
                            {
                                vc.refresh = true;
                                vc.remembered = vc.view.Visible;
                                vc.view.SetVisible(visible);
                            }
                            else if (vc.refresh)
                            {
                                vc.refresh = false;
                                vc.view.SetVisible(vc.remembered);
                            }
                            break;

                        case ViewComposite.Mode.ForceState:
                            vc.view.SetVisible(visible);
                            break;
                    }
                }

                foreach (ViewComposite vc in this.excludes)
                {
                    switch (vc.mode)
                    {
                        case ViewComposite.Mode.RespectState:
                            if (visible)
                            {
                                vc.refresh = true;
                                vc.remembered = vc.view.Visible;
                                // Excluded Views are mirrored. An excluded RespectState View that
                                // was visible is hidden while this View shows, then restored to
                                // visible when it hides.
                                vc.view.SetVisible(!visible);
                            }
                            else if (vc.refresh)
                            {
                                vc.refresh = false;
                                vc.view.SetVisible(vc.remembered);
                            }
                            break;

                        case ViewComposite.Mode.ForceState:
                            // ForceState gives excluded Views the opposite of this View's state on
                            // every call.
                            vc.view.SetVisible(!visible);
                            break;
                    }
                }
            }
            yield return null;
        }

        [System.Serializable]
        private class ViewComposite
        {
            [SerializeField] public View view;
            [SerializeField] public Mode mode;

            [System.NonSerialized] public bool refresh;
            [System.NonSerialized] public bool remembered;

            public enum Mode
            {
                RespectState, // Apply the state only when transitioning to the target state, then restore the remembered one
                ForceState, // Force the state at all time while the target is in the target state
            }
        }
    }
}

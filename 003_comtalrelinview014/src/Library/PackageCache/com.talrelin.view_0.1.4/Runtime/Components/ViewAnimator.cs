/*
 * Keeps the Animator's "visible" bool parameter in step with the View's visibility, both when the
 * View initializes and on each later change.
 */
using UnityEngine;
// include namespaces

namespace valrovia.ViewSystem
{
    [RequireComponent(typeof(View))]
    [RequireComponent(typeof(Animator))]
    public class ViewAnimator : ViewHandler, IViewInitializer
    {
        // variables
        [SerializeField] private Animator animator;

        public Animator Animator { get { return animator; } }

        // methods

        public void Initialize(bool visible)
        {
            animator.SetBool("visible", visible);
        }

        public override System.Collections.IEnumerator SetVisibleAnimation(bool visible)
        {
            animator.SetBool("visible", visible);

            // Waits for the frame to end, then for the length in seconds of whatever state layer 0
            // is playing at that point.
            yield return new WaitForEndOfFrame();
            yield return new WaitForSeconds(animator.GetCurrentAnimatorStateInfo(0).length);
        }
    }
}

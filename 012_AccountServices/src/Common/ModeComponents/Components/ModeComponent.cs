/*
 * Base for components that decide whether their GameObject is active. At Start, each one evaluates
 * the ShouldBeActive condition of every ModeComponent on the same object, itself included.
 */
using System.Linq;
using UnityEngine;

namespace TalreLin.AccountServices.ModeComponents
{
    public abstract class ModeComponent : MonoBehaviour
    {
        [SerializeField]
        private bool shouldFulfillAllConditions = true;

        protected abstract bool ShouldBeActive();

        protected virtual void Start()
        {
            Refresh();
        }

        protected virtual void Refresh()
        {
            var components = GetComponents<ModeComponent>();
            if (components.Length > 1)
            {
                // The shouldFulfillAllConditions flag of the component running Refresh picks the
                // rule. For conditions true and false, All deactivates the object and Any keeps it
                // active.
                if(shouldFulfillAllConditions)
                {
                    gameObject.SetActive(components.All(component => component.ShouldBeActive()));
                }
                else
                {
                    gameObject.SetActive(components.Any(component => component.ShouldBeActive()));
                }
            }
            else
            {
                // With a single mode component, its own condition alone decides.
                gameObject.SetActive(ShouldBeActive());
            }
        }
    }
}

/*
 * Hides bypass components unless a real AccessibilityManager is present. The non-generic base
 * deactivates its GameObject in Start when none was injected or the manager uses the stub. The
 * generic layer adds a serialized reference to a component of type T.
 */
using UnityEngine;
using Zenject;

namespace TalreLin.Accessibility
{
    public abstract class AccessibleBypassComponent<T> : AccessibleBypassComponent where T : Component
    {
        [SerializeField] protected T component;
        public T Component => component;
    }

    public abstract class AccessibleBypassComponent : MonoBehaviour
    {
        [InjectOptional] private AccessibilityManager manager;

        protected virtual void Start()
        {
            if(manager == null || manager.UseStub)
            {
                gameObject.SetActive(false);
            }
        }
    }
}

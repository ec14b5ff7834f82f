/*
 * Shows and hides a root Transform and coordinates the other view components on its GameObject.
 * Start runs Initialize once, which passes the starting visibility to the other initializers and
 * collects the enabled handlers. Each visibility change notifies OnVisibleChange subscribers. It
 * then starts every handler's animation together and steps them frame by frame until all have
 * finished.
 */
using System;
using System.Collections;
using System.Linq;
// include namespaces
using UnityEngine;

namespace valrovia.ViewSystem
{
    public class View : ViewHandler, IView, IViewHandler, IViewInitializer
    {
        // variables
        [SerializeField] protected bool visible = true;
        private Action<IView> onVisibilityChange;
        [SerializeField] protected Transform root;

        [SerializeField] protected bool invisibleOnStart;

        private IViewHandler[] handlers = null;
        private IViewInitializer[] initializers;
        private System.Collections.IEnumerator[] enumerators = null;

        private bool initialized;

        
        // properties

		public bool IsInvisibleOnStart { get { return this.invisibleOnStart; } }
        public bool InvisibleOnStart { get { return this.invisibleOnStart; } set { this.invisibleOnStart = value; } }
        public bool Visible { get { return this.visible; } set { this.SetVisible(value); } }
        public Action<IView> OnVisibleChange { get { return this.onVisibilityChange; } set { this.onVisibilityChange = value; } }


        // methods
    
        public virtual void Start()
        {
            // The View starts hidden if invisibleOnStart is set or if visible is false.
            this.Initialize(!this.invisibleOnStart && this.visible);
        }

        public void Initialize(bool visible)
        {
            this.InitializeRoot();
            this.InitializeViewComponents();

            this.visible = visible;

            foreach (var initializer in initializers)
            {
                if (!initializer.Equals(this)) initializer.Initialize(visible);
            }

            // The View counts as one of its own initializers, so this holds only when no other
            // initializer exists. In that case the View toggles the root itself.
            if (initializers.All(i => i.Equals(this)))
            {
                this.root.gameObject.SetActive(visible);
            }

            this.initialized = true;
        }


        private void InitializeRoot()
        {
            this.root = this.root ? this.root : this.transform;
        }

        private void InitializeViewComponents()
        {
            this.initializers = this.GetComponents<IViewInitializer>();
            // Handlers are captured once, here. A handler that is disabled at this moment never
            // animates later.
            this.handlers = this.GetComponents<IViewHandler>().Where(vh => !vh.Equals(this) && vh.Enabled).ToArray();
            enumerators = new System.Collections.IEnumerator[this.handlers.Length];
        }

        public void SetVisible(bool visible)
        {
            // Stops any earlier animation coroutine of this View before the new one starts.
            StopAllCoroutines();

            bool visibilityChanged = this.visible != visible;
            this.visible = visible;

            if (visibilityChanged && this.onVisibilityChange != null)
            {
                this.onVisibilityChange(this);
            }

            // Unity cannot start a coroutine on an inactive GameObject, so the object is activated
            // first.
            if (!gameObject.activeInHierarchy)
            {
                gameObject.SetActive(true);
            }

            StartCoroutine(this.SetVisibleAnimation());
        }

        public System.Collections.IEnumerator SetVisibleAsync(bool visible)
        {
            // Unlike SetVisible, this neither stops a running animation nor activates the
            // GameObject. The caller runs it by yielding it.
            bool visibilityChanged = this.visible != visible;
            this.visible = visible;

            if (visibilityChanged && this.onVisibilityChange != null)
            {
                this.onVisibilityChange(this);
            }

            yield return SetVisibleAnimation();
        }

        private System.Collections.IEnumerator SetVisibleAnimation()
        {
            // Before Initialize has run, only the stored flag and the callbacks change.
            if (this.handlers != null && this.initialized)
            {
                for (int i = 0; i < this.handlers.Length; i++)
                {
                    this.enumerators[i] = this.handlers[i].SetVisibleAnimation(this.visible);
                }
                
                yield return SetVisibleAnimation(this.visible);

                bool allFinished = enumerators.Length == 0;
                while (!allFinished)
                {
                    allFinished = true;
                    for (int i = 0; i < this.enumerators.Length; i++)
                    {
                        var enumerator = this.enumerators[i];
                        // Each handler advances one step per frame, and the value it yields is not
                        // read. For example, a handler that yields null once returns false on the
                        // second pass and counts as finished.
                        if (enumerator != null && enumerator.MoveNext()) allFinished = false;
                    }

                    if (!allFinished) yield return null;
                }

                Array.Clear(this.enumerators, 0, this.enumerators.Length);
            }
        }

        public override System.Collections.IEnumerator SetVisibleAnimation(bool visible)
        {
            // When handlers exist, showing or hiding the content is left to them. The root is
            // toggled here only when there are none.
            if (this.handlers.Length == 0)
            {
                this.root.gameObject.SetActive(visible);
            }
            yield return 0;
        }
    }
}

using System.Collections;
using UnityEngine;

namespace valrovia.ViewSystem
{
    /// <summary>
    /// Base ViewHandler class to use in the View system
    /// </summary>
    public abstract class ViewHandler : MonoBehaviour, IViewHandler
    {
        /// <summary>
        /// Maps to MonoBehaviour.enabled, so a component disabled before Initialize is left out of
        /// View's handlers.
        /// </summary>
        public bool Enabled { get { return this.enabled; } set { this.enabled = value; } }
        
        public abstract IEnumerator SetVisibleAnimation(bool visible);
    }
}

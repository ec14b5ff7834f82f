using System.Collections;

namespace valrovia.ViewSystem
{
    /// <summary> Allow view animations during state change coordinated by a view manager</summary>
    public interface IViewHandler
    {
        /// <summary>
        /// View leaves out handlers whose Enabled is false when it collects them in Initialize.
        /// </summary>
        bool Enabled { get; set; }
        
        /// <summary>Animate view changes (e.g. animate the opening or closing of the view)</summary>
        System.Collections.IEnumerator SetVisibleAnimation(bool visible);
    }
}

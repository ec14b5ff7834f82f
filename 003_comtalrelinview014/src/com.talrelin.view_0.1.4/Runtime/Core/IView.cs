using System;
using System.Collections;

namespace valrovia.ViewSystem
{
    /// <summary>The public interface of a View object</summary>
    public interface IView
    {
        /// <summary>
        /// In View this is raised only when the value actually changes, before any animation
        /// starts.
        /// </summary>
        Action<IView> OnVisibleChange { get; set; }

        /// <summary>Force the visibility of the View</summary>
        bool Visible { get; set; }

        /// <summary>Toggle the visibility of the View</summary>
        void SetVisible(bool visible);

        /// <summary>Toggle the visibility of the View in a yield return statement</summary>
        System.Collections.IEnumerator SetVisibleAsync(bool visible);
    }
}

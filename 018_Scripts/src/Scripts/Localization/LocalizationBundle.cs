/*
 * Defines localization bundles as ScriptableObject assets that enumerate their entries. A
 * non-generic LocalizationBundle base sits under the abstract generic class, and subclasses supply
 * Localizations. All three enumerators read that one property, upcasting to ILocalization where
 * the non-generic view is asked for.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using VALROVIA.Core.Framework;
using VALROVIA.Glocalization;
using System.Linq;

namespace VALROVIA.Glocalization
{
    public interface ILocalizationBundle : IEnumerable<ILocalization>, IEnumerable, IScriptableObject, IUnityObject
    {
        Type LocalizationType { get; }
    }

    public interface ILocalizationBundle<T> : ILocalizationBundle, IEnumerable<ILocalization<T>>
    { }
}

namespace VALROVIA.Glocalization.Plugin
{
    public class LocalizationBundle: ScriptableObject
    { }

    public abstract class LocalizationBundle<T> : LocalizationBundle, ILocalizationBundle<T>
    {
        public abstract IEnumerable<ILocalization<T>> Localizations { get; }
        public Type LocalizationType { get { return typeof(T); } }

        public IEnumerator<ILocalization> GetEnumerator()
        {
            // Cast is lazy, so each enumeration re-reads Localizations.
            return Localizations.Cast<ILocalization>().GetEnumerator();
        }

        IEnumerator<ILocalization<T>> IEnumerable<ILocalization<T>>.GetEnumerator()
        {
            return Localizations.GetEnumerator();
        }

        /// <summary>
        /// The untyped enumerator hands out the typed entries unchanged.
        /// </summary>
        IEnumerator IEnumerable.GetEnumerator()
        {
            return Localizations.GetEnumerator();
        }
    }
}

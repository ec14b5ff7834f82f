/*
 * Defines a keyed localized resource. The non-generic view exposes the value as an object plus its
 * Type. The generic base Localization<T> stores the serialized key and leaves the typed value to
 * subclasses.
 */
using System;
using UnityEngine;

namespace VALROVIA.Glocalization
{
    public interface ILocalization
    {
        string Key { get; }
        object Resource { get; }
        Type Type { get; }
    }

    public interface ILocalization<T> : ILocalization
    {
        T Resource { get; }
    }
}

namespace VALROVIA.Glocalization.Plugin
{
    [Serializable]
    public abstract class Localization<T> : ILocalization<T>
    {
        [SerializeField]
        protected string key;

        public abstract T Resource { get; }
        /// <summary>
        /// Explicit implementation, so non-generic callers receive the typed Resource as an object.
        /// </summary>
        object ILocalization.Resource { get { return Resource; } }

        public virtual string Key
        {
            get { return key; }
        }

        public virtual Type Type
        {
            get { return typeof(T); }
        }
    }
}

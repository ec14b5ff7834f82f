/*
 * Stores the localized entries of one resource type T for a single locale, keyed by string. Three
 * collections are kept in step: a dictionary for lookup by key, and two lists, one typed and one
 * non-generic, that keep insertion order for enumeration. Every Add and Remove updates all three.
 * The non-generic members cast to ILocalization<T> and forward to the typed ones.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace VALROVIA.Glocalization.Internal
{
    /// <summary>
    /// Non-generic view, so a repository can be handled without knowing T; the type is recovered
    /// through GetLocalizationType.
    /// </summary>
    public interface ILocalizationRepository : IEnumerable<ILocalization>, IEnumerable
    {
        IEnumerable<string> Keys { get; }
        Type GetLocalizationType();
        bool ContainsKey(string key);
        void Add(ILocalization localization);
        void Remove(string key);
        void Remove(ILocalization localization);
        ILocalization GetLocalizationNonGeneric(string key);
    }

    public interface ILocalizationRepository<T> : ILocalizationRepository, IEnumerable<ILocalization<T>>
    {
        T Get(string key);
        ILocalization<T> GetLocalization(string key);
        void Add(ILocalization<T> localization);
        void Remove(ILocalization<T> localization);
    }

    public class LocalizationRepository<T> : ILocalizationRepository<T>
    {
        /// <summary>
        /// Keys come straight from the dictionary, so their order is not the insertion order kept
        /// by the lists.
        /// </summary>
        public IEnumerable<string> Keys { get { return localizationMap.Keys; } }

        public Type GetLocalizationType()
        {
            return typeof(T);
        }

        /// <summary>
        /// Lookup by key. The two lists below hold the same entries in insertion order, one typed
        /// and one as ILocalization, so each enumerator can hand out its own list without
        /// converting.
        /// </summary>
        readonly Dictionary<string, ILocalization<T>> localizationMap = new Dictionary<string, ILocalization<T>>();
        readonly List<ILocalization<T>> localizationTypeList = new List<ILocalization<T>>();
        readonly List<ILocalization> localizationList = new List<ILocalization>();

        /// <summary>
        /// Returns default(T) when the key is absent, which is null for reference types such as
        /// Sprite or string, so a miss looks the same as a stored null resource.
        /// </summary>
        public virtual T Get(string key)
        {
            T ret = default(T);
            if (localizationMap.ContainsKey(key))
            {
                ret = localizationMap[key].Resource;
            }
            return ret;
        }

        public virtual ILocalization GetLocalizationNonGeneric(string key)
        {
            ILocalization ret = null;
            if (localizationMap.ContainsKey(key))
            {
                ret = localizationMap[key];
            }
            return ret;
        }

        /// <summary>
        /// Returns the entry itself rather than its resource, or null when the key is absent.
        /// </summary>
        public virtual ILocalization<T> GetLocalization(string key)
        {
            ILocalization<T> ret = null;
            if (localizationMap.ContainsKey(key))
            {
                ret = localizationMap[key];
            }
            return ret;
        }

        public void Add(ILocalization localization)
        {
            // The cast throws InvalidCastException when the entry holds a different resource type.
            Add(((ILocalization<T>)localization));
        }

        public void Add(ILocalization<T> localization)
        {
            // Dictionary.Add throws ArgumentException on a duplicate key before either list is
            // touched, so the three collections stay in step.
            localizationMap.Add(localization.Key, localization);
            localizationTypeList.Add(localization);
            localizationList.Add(localization);
        }

        public bool ContainsKey(string key)
        {
            return localizationMap.ContainsKey(key);
        }

        public void Remove(string key)
        {
            if (localizationMap.ContainsKey(key))
            {
                // List.Remove drops the first match; keys are unique, so each entry sits in each
                // list once.
                var localization = localizationMap[key];
                localizationMap.Remove(key);
                localizationTypeList.Remove(localization);
                localizationList.Remove(localization);
            }            
        }

        public void Remove(ILocalization localization)
        {
            Remove(((ILocalization<T>)localization));
        }

        public void Remove(ILocalization<T> localization)
        {
            // Removal goes by key: the entry stored under that key is removed, even if it is a
            // different object from the argument.
            if (localizationMap.ContainsKey(localization.Key))
            {
                var _localization = localizationMap[localization.Key];
                localizationMap.Remove(localization.Key);
                localizationTypeList.Remove(_localization);
                localizationList.Remove(_localization);
            }
        }

        /// <summary>
        /// Enumeration follows insertion order; changing the repository while enumerating makes the
        /// List enumerator throw.
        /// </summary>
        public IEnumerator<ILocalization<T>> GetEnumerator()
        {
            return localizationTypeList.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return localizationTypeList.GetEnumerator();
        }

        /// <summary>
        /// The non-generic sequence reads the untyped list, so the typed one needs no wrapping.
        /// </summary>
        IEnumerator<ILocalization> IEnumerable<ILocalization>.GetEnumerator()
        {
            return localizationList.GetEnumerator();
        }
    }
}

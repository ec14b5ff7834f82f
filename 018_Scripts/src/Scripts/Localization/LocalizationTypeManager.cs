/*
 * Holds the localized resources of one type T for many locales and answers lookups with fallback.
 * Bundles are loaded into one LocalizationRepository per locale with Add and taken out with
 * Remove. OnLocaleSet picks the UI locale and caches its repository. Get and ContainsKey start at
 * the requested locale, or the UI locale by default, and follow BaseLocale links until a
 * repository holds the key. Subclasses only name their bundle type.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using VALROVIA.Glocalization.Internal;

namespace VALROVIA.Glocalization
{
    public interface ILocalizationTypeManager : ILocaleHandler
    {
        Type LocalizationType { get; }
        Type LocalizationBundleType { get; }
        object GetObject(string key);
        object GetObject(string key, Glocale locale);
        bool ContainsKey(string key);
        bool ContainsKey(string key, Glocale locale);
        IEnumerable<string> GetKeys(Glocale locale);
    }

    public interface ILocalizationTypeManager<T> : ILocalizationTypeManager, ILocaleHandler
    {
        T Get(string key);
        T Get(string key, Glocale locale);
    }
}

namespace VALROVIA.Glocalization.Plugin
{
    public abstract class LocalizationTypeManager<T> : ILocalizationTypeManager<T>
    {
        public abstract Type LocalizationBundleType { get; }

        /// <summary>
        /// One repository per locale, created on demand by ObtainRepository. The localeRepository
        /// field below is the entry for localeUI, cached to skip the lookup.
        /// </summary>
        protected Dictionary<Glocale, LocalizationRepository<T>> localeRepositoryMap = new Dictionary<Glocale, LocalizationRepository<T>>();
        protected Glocale locale;
        protected Glocale localeUI;
        protected LocalizationRepository<T> localeRepository;

        public Type LocalizationType { get { return typeof(T); } }

        public virtual void OnLocaleSet(Glocale locale, Glocale localeUI)
        {
            // The repository is re-fetched only when the UI locale changes. ObtainRepository makes
            // an empty one if no bundle was added yet. Because it is the same instance stored in
            // the map, bundles added later for that locale still show through the cache.
            if (this.localeUI != localeUI)
            {
                localeRepository = ObtainRepository(localeUI);
            }            
            this.localeUI = localeUI;
            this.locale = locale;
        }

        public virtual bool ContainsKey(string key)
        {
            return ContainsKey(key, localeUI);
        }

        public virtual bool ContainsKey(string key, Glocale locale)
        {
            var _loc = locale;
            var found = false;
            // Example: locale A has BaseLocale B, and B has none. A key held only in B is missed
            // in A and then found in B. A key in neither ends the loop when _loc becomes null, and
            // the method returns false. A locale without a repository is skipped, not treated as
            // an error.
            while (!found && _loc != null)
            {
                LocalizationRepository<T> repository = (localeUI == _loc) ? localeRepository : GetRepository(_loc);
                found = (repository != null && repository.ContainsKey(key));
                _loc = found ? _loc : _loc.BaseLocale;
            }
            return found;
        }

        public virtual T Get(string key)
        {
            return Get(key, localeUI);
        }

        public virtual T Get(string key, Glocale locale)
        {
            var _loc = locale;
            var repository = localeRepository;
            var found = false;
            // Same walk as in ContainsKey, but repository is left pointing at the repository that
            // held the key, and that one is then read.
            while (!found && _loc != null)
            {
                repository = (localeUI == _loc) ? localeRepository : GetRepository(_loc);
                found = (repository != null && repository.ContainsKey(key));
                _loc = found ? _loc : _loc.BaseLocale;
            }

            // A key missing from the whole chain throws ArgumentException rather than returning
            // default(T).
            if (!found)
            {
                throw new ArgumentException("The key " + key + " was not found for locale " + locale.name + ".");
            }
            else
            {
                return found ? repository.Get(key) : default(T);
            }
        }

        public virtual object GetObject(string key)
        {
            return GetObject(key, localeUI);
        }

        /// <summary>
        /// The typed result is returned as an object for callers that do not know T.
        /// </summary>
        public virtual object GetObject(string key, Glocale locale)
        {
            return Get(key, locale);
        }
        protected LocalizationRepository<T> GetRepository()
        {
            return GetRepository(localeUI);
        }

        /// <summary>
        /// Read-only lookup: returns null for a locale with no repository, unlike ObtainRepository.
        /// </summary>
        protected LocalizationRepository<T> GetRepository(Glocale locale)
        {
            LocalizationRepository<T> repository = null;
            if (localeRepositoryMap.ContainsKey(locale))
            {
                repository = localeRepositoryMap[locale];
            }
            return repository;
        }

        /// <summary>
        /// Get-or-create: a new empty repository is stored in the map, so later calls for the same
        /// locale share it.
        /// </summary>
        protected LocalizationRepository<T> ObtainRepository(Glocale locale)
        {
            LocalizationRepository<T> ret = null;
            if (localeRepositoryMap.ContainsKey(locale))
            {
                ret = localeRepositoryMap[locale];
            }
            else
            {
                ret = new LocalizationRepository<T>();
                localeRepositoryMap[locale] = ret;
            }
            return ret;
        }

        /// <summary>
        /// Creates the locale's repository if needed. A key already present makes
        /// LocalizationRepository.Add throw, and the entries added before it stay in place.
        /// </summary>
        public virtual void Add(ILocalizationBundle<T> bundle, Glocale locale)
        {
            LocalizationRepository<T> repository = ObtainRepository(locale);
            // The cast picks the typed sequence. The bundle enumerates both ILocalization and
            // ILocalization<T>, so a foreach without it would be ambiguous.
            foreach (ILocalization<T> localization in (IEnumerable<ILocalization<T>>)bundle)
            {
                repository.Add(localization);
            }
        }
        public virtual void Remove(ILocalizationBundle<T> bundle, Glocale locale)
        {
            // Unlike Add, removing from a locale that never received a bundle throws instead of
            // creating a repository.
            LocalizationRepository<T> repository = GetRepository(locale);
            if(repository == null)
            {   
                throw new ArgumentException("Impossible to remove Localization Bundle " + bundle.name + ": no repository found for " + (string)locale + " locale");
            }
            foreach (ILocalization<T> localization in (IEnumerable<ILocalization<T>>)bundle)
            {
                // The repository ignores entries whose key is not present.
                repository.Remove(localization);
            }
        }

        public IEnumerable<string> GetKeys(Glocale locale)
        {
            var _loc = locale;
            LocalizationRepository<T> repository = null;
            bool found = false;
            // Because found stays false, each pass moves to the base locale. The loop stops at the
            // first locale that has any repository, even an empty one, or when the chain runs out.
            while (!found && _loc != null && repository == null)
            {
                repository = (localeUI == _loc) ? localeRepository : GetRepository(_loc);
                _loc = found ? _loc : _loc.BaseLocale;
            }

            if(repository == null)
            {   
                throw new ArgumentException(ToString() + "Impossible to get keys: no repository found for " + (string)locale + " locale");
            }
            // Only the keys of that one repository are returned, without the keys of its base
            // locales.
            return repository.Keys;
        }
    }
}

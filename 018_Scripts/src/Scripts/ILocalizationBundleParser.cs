/*
 * Contracts for parsers that turn a bundle path into a localization bundle. The properties
 * describe the resource type produced, the source asset type, and the source file's extension and
 * format name.
 */
using System;
using UnityEngine;
using UnityEngine.Assertions;

namespace VALROVIA.Glocalization
{
    public interface ILocalizationBundleParser
    {
        Type LocalizationType { get; }
        Type ExternalBundleType { get; }
        string ExternalBundleExtension { get; }
        string ExternalBundleFormat { get; }
        ILocalizationBundle Parse(string bundlePath);
    }

    public interface ILocalizationBundleParser<T> : ILocalizationBundleParser
    {
        ILocalizationBundle<T> ParseGeneric(string bundlePath);
    }
}

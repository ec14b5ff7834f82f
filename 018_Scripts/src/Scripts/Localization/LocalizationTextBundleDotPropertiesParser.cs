/*
 * Parses a text asset from Resources, in a key=value line format, into a new
 * LocalizationTextBundle. The text is first unwrapped from outer quotes and has its doubled quotes
 * collapsed, then read line by line. Comment and blank lines are skipped, each remaining line is
 * split at its first '=', and the two-character sequence backslash-n in a value becomes a newline.
 * Problems are logged rather than thrown.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.Assertions;

namespace VALROVIA.Glocalization.Plugin
{
    public class LocalizationTextBundleDotPropertiesParser : ILocalizationBundleParser<string>
    {
        public Type LocalizationType { get { return typeof(string); } }
        public Type ExternalBundleType { get { return typeof(TextAsset); } }
        public string ExternalBundleExtension { get { return "txt"; } }
        public string ExternalBundleFormat { get { return "DotProperties"; } }

        public ILocalizationBundle Parse(string bundlePath)
        {
            // The path is a Resources path. A missing asset logs an error and yields an empty
            // bundle, never null.
            TextAsset source = Resources.Load<TextAsset>(bundlePath);
            if (source == null || source.text == null)
            {
                Debug.LogError("No text found for resource: " + bundlePath);
                return ScriptableObject.CreateInstance<LocalizationTextBundle>();
            }
            LocalizationTextBundle bundle = ScriptableObject.CreateInstance<LocalizationTextBundle>();

            StringReader reader = new StringReader(CleanXlsmFileContent(source.text));
            var line = reader.ReadLine();
            while (line != null)
            {
                // Only a leading # or // marks a comment; a line such as ' # x' that starts with
                // spaces is parsed as data.
                if (!line.StartsWith("#") && !line.StartsWith("//") && line.Trim().Length != 0)
                {
                    string[] splitedLine = SplitLine(line);
                    // A line without '=' gives an empty array and is logged and skipped. No
                    // whitespace is trimmed, so 'title = Hi' stores key 'title ' and value ' Hi'.
                    if (splitedLine.Length != 2)
                    {
                        Debug.Log("Failed to parse <" + line + ">");
                    }
                    else
                    {
                        // The first occurrence of a key wins; later duplicates are only logged.
                        if (bundle.ContainsKey(splitedLine[0]))
                        {
                            Debug.Log("Key already in dictionary : " + splitedLine[0]);
                        }
                        else
                        {
                            bundle.AddText(splitedLine[0], splitedLine[1].Replace("\\n", "\n"));
                        }
                    }
                }

                line = reader.ReadLine();
            }
            return bundle;
        }

        private static string CleanXlsmFileContent(string _fileContent)
        {
            // Example: the content "a=say ""hi""" becomes a=say "hi". The span between the first
            // and last quote is kept, anything after the last quote is dropped, and then each pair
            // of quotes turns into one.
            if (_fileContent.Length > 0 && _fileContent[0] == '"')
            {
                int lastCharIndex = _fileContent.LastIndexOf('"');
                _fileContent = _fileContent.Substring(1, lastCharIndex - 1);
            }
            return _fileContent.Replace("\"\"", "\"");
        }

        private static string[] SplitLine(string str)
        {
            // Splits at the first '=' only, so 'k=a=b' yields key 'k' and value 'a=b'.
            var index = str.IndexOf('=');
            if (index == -1)
            {
                return new string[0];
            }
            return new string[] { str.Substring(0, index), str.Substring(index + 1) };
        }

        public ILocalizationBundle<string> ParseGeneric(string bundlePath)
        {
            return null;
        }
    }
}

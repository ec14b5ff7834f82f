/*
 * Parses "key=value" translation text into a dictionary, one entry per line. Lines starting with
 * "#" or "//" are skipped, as are blank lines and lines without "=". On a duplicate key the first
 * value is kept. The two characters backslash and n in a value become a real newline.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

namespace TalreLin.BigNumbers.Localization
{
    public class TranslationParser
    {
        internal static Dictionary<string, string> parse( string text )
        {
            Dictionary<string, string> dico = new Dictionary<string, string>();
            StringReader sr = new StringReader( text );

            while (true )
            {
                string l = sr.ReadLine();
                if( l == null )
                {
                    break;
                }
                // Comment markers only count at the very start of a line; leading spaces make the
                // line a normal entry.
                if( l.StartsWith( "#" ) ||  l.StartsWith( "//" ) ||  l.Trim().Length == 0  )
                {
                    continue;
                }

                string[] a = SplitLine(l);
                if( a.Length != 2 )
                {
                    Debug.Log( "Failed to parse <" + l+ ">");
                    continue;
                }

                if( dico.ContainsKey(a[0]))
                {
                    Debug.Log( "Key already in dictionnary : " + a[0]);
                    continue;
                }

                // For example, the line "Title=Big\nNumbers" stores "Big", a newline, then
                // "Numbers" under the key "Title".
                dico.Add( a[0], a[1].Replace( "\\n", "\n" ) );

            }

            return dico;

        }


        /// <summary>
        /// Splits at the first "=" only, so values may contain "=": "a=b=c" gives key "a" and value
        /// "b=c". Spaces around the "=" are kept in both parts. Returns either zero or two
        /// elements.
        /// </summary>
        internal static string[] SplitLine( string str )
        {
            int indexOfEq = str.IndexOf( '=' );

            if( indexOfEq == -1 )
            {
                return new string[ 0 ];
            }

            return new string[] { str.Substring(0, indexOfEq), str.Substring(indexOfEq + 1)}; 
        }
    }
}

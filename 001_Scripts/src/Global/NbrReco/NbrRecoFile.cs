/*
 * Turns one handwriting sample into a block of labelled text lines and writes it to a .txt file,
 * either appending to it or replacing it. Each stroke goes on its own line as space-separated
 * "x,y" pairs.
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using UnityEngine;

// Keeps handwriting samples in a text file, a block a sample: letter found, letter asked, readability, times, strokes.
public class NbrRecoFile
{
    public struct Info
    {
        public List<List<Vector2>> m_LLPnt;
        public string m_NameLetterFound;
        public string m_NameLetterTarget;
        public float m_ReadabilityTarget;
        public List<long> m_TimeDrawingStrokeInTicks;
        public List<long> m_TimeBetweenStrokeInTicks;

        /// <summary>
        /// The argument is not read; the constructor gives empty strings and created lists where
        /// default(Info) would leave nulls.
        /// </summary>
        public Info(bool _Empty)
        {
            m_LLPnt = new List<List<Vector2>>();
            m_NameLetterFound = "";
            m_NameLetterTarget = "";
            m_ReadabilityTarget = 0;
            m_TimeDrawingStrokeInTicks = new List<long>();
            m_TimeBetweenStrokeInTicks = new List<long>();
        }
    }

    // Writes the sample to _Path + ".txt", after the samples already there when _Append.
    public void SaveInfo(string _Path, Info _Info, bool _Append)
    {
        CultureInfo C = CultureInfo.InvariantCulture;
        StringBuilder Text = new StringBuilder();
        // UTC in the round-trip "o" format, with invariant culture, so every block gets the same
        // timestamp layout on any device.
        Text.Append("sample ").Append(System.DateTime.UtcNow.ToString("o", C)).Append('\n');
        Text.Append("found ").Append(_Info.m_NameLetterFound).Append('\n');
        Text.Append("target ").Append(_Info.m_NameLetterTarget).Append('\n');
        // Numbers are written with invariant culture so the decimal mark is always '.'.
        Text.Append("readability ").Append(_Info.m_ReadabilityTarget.ToString(C)).Append('\n');
        // Tick counts are space-separated; an empty list leaves just the label and a space.
        Text.Append("drawingTicks ").Append(string.Join(" ", _Info.m_TimeDrawingStrokeInTicks)).Append('\n');
        Text.Append("betweenTicks ").Append(string.Join(" ", _Info.m_TimeBetweenStrokeInTicks)).Append('\n');
        foreach (List<Vector2> LPnt in _Info.m_LLPnt)
        {
            Text.Append("stroke");
            foreach (Vector2 P in LPnt)
            {
                Text.Append(' ').Append(P.x.ToString(C)).Append(',').Append(P.y.ToString(C));
            }
            Text.Append('\n');
        }
        string File = _Path + ".txt";
        // Creates any missing folders on the path before writing.
        Directory.CreateDirectory(Path.GetDirectoryName(File));
        if (_Append)
        {
            System.IO.File.AppendAllText(File, Text.ToString());
        }
        else
        {
            System.IO.File.WriteAllText(File, Text.ToString());
        }
    }
}

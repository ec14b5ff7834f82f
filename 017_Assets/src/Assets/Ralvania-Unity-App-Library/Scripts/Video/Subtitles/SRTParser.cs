using System;
using System.Collections.Generic;
using UnityEngine;

namespace TellaRel.Video
{
    /// <summary>
    /// Parses SRT text into blocks, then serves them by playback time, dropping blocks whose time
    /// has passed.
    /// </summary>
    public class SRTParser
    {
        private List<SRTSubtitleBlock> subtitles = new List<SRTSubtitleBlock>();

        private enum eReadState { Index, Time, Text }

        public SRTParser()
        {
        }

        public void LoadFromString(string srtFileContent)
        {
            subtitles = LoadText(srtFileContent);
        }

        /// <summary>
        /// A missing resource is only logged; the previously loaded list stays in place.
        /// </summary>
        public void LoadFromResoucesPath(string textAssetResourcePath)
        {
            var resource = Resources.Load<TextAsset>(textAssetResourcePath);
            if (resource != null)
            {
                subtitles = LoadTextAsset(resource);
            }
            else
            {
                Debug.LogException(new Exception("Failed to load subtitle file:" + textAssetResourcePath));
            }
        }

        public void LoadFromTextAsset(TextAsset textAsset)
        {
            subtitles = LoadTextAsset(textAsset);
        }

        private List<SRTSubtitleBlock> LoadTextAsset(TextAsset textAsset)
        {
            return LoadText(textAsset.text);
        }

        private List<SRTSubtitleBlock> LoadText(string text)
        {
            // "\r\n" is listed first so a CRLF pair counts as one break rather than producing an
            // extra empty line.
            string[] lines = text.Split(new string[3] { "\r\n", "\r", "\n" }, StringSplitOptions.None);

            eReadState state = eReadState.Index;

            List<SRTSubtitleBlock> subtitles = new List<SRTSubtitleBlock>();

            int index = 0;
            double start = 0, end = 0;
            string cachedText = string.Empty;

            for (int i = 0; i < lines.Length; i++)
            {
                string line = lines[i];
                switch (state)
                {
                    //Srt files data starts with the index of the subtitle element
                    case eReadState.Index:
                        // Lines that are not an integer are passed over, so extra blank lines
                        // between blocks are skipped.
                        if (!Int32.TryParse(line, out index))
                        {
                            continue;
                        }

                        state = eReadState.Time;
                        continue;
                    //Next follows the formatting in regard to timing at which the subtitle should appear
                    case eReadState.Time:
                        // SRT puts a comma before milliseconds and TimeSpan.TryParse needs a
                        // period, e.g. "00:01:02,500" becomes 62.5 seconds.
                        line = line.Replace(',', '.');
                        //Time is formatted as a start and end timestamps (hh:mm:ss)
                        string[] words = line.Split(new string[1] { "-->" }, StringSplitOptions.RemoveEmptyEntries);
                        // A malformed timing line leaves the state at Time, so the next line is
                        // tried as a timing line.
                        if (words.Length != 2
                         || !TimeSpan.TryParse(words[0], out TimeSpan startSpan)
                         || !TimeSpan.TryParse(words[1], out TimeSpan endSpan))
                        {
                            continue;
                        }

                        //Timestamps are stored as seconds
                        start = startSpan.TotalSeconds;
                        end = endSpan.TotalSeconds;

                        state = eReadState.Text;
                        continue;
                    case eReadState.Text:
                        break;
                    default:
                        continue;
                }

                // Text lines are joined with "\n"; the empty closing line adds nothing. An empty
                // line right after the timing line yields a block with empty text.
                cachedText += (cachedText.Length > 0 && !string.IsNullOrEmpty(line) ? "\n" : string.Empty) + line;

                //At the end of the text or if line is empty, we need to wrap and cache the parsed values into a new subtitle entity
                if (string.IsNullOrEmpty(line) || i == lines.Length - 1)
                {
                    subtitles.Add(new SRTSubtitleBlock(index, start, end, cachedText));
                    cachedText = string.Empty;
                    state = eReadState.Index;
                }
            }

            return subtitles;
        }

        /// <summary>
        /// Expects blocks sorted by time and time only moving forward: at most one expired block is
        /// dropped per call, and dropped blocks never return after seeking back.
        /// </summary>
        public SRTSubtitleBlock GetForTime(double time)
        {
            if (subtitles.Count > 0)
            {
                SRTSubtitleBlock current = subtitles[0];

                //If the time of subtitle elapsed, remove the subtitle from the list to save performance
                if (time >= current.To)
                {
                    subtitles.RemoveAt(0);

                    //Exit that the end of subtitles list
                    if (subtitles.Count == 0)
                    {
                        return null;
                    }

                    current = subtitles[0];
                }

                //Just a way to hide the subtitle for the time that it's not supposed to be displayed
                if (current.From > time)
                {
                    // Blank marks a gap before the next block, while null means the list is empty.
                    return SRTSubtitleBlock.Blank;
                }

                return current; 
            }

            return null;
        }
    }
}

using System;
using System.Collections.Generic;
using UnityEngine;

namespace TellaRel.Video
{
    /// <summary>
    /// Parses VTT text into blocks and serves them by playback time, dropping blocks whose time has
    /// passed.
    /// </summary>
    public class VTTParser
    {
        private List<VTTSubtitleBlock> subtitles = new List<VTTSubtitleBlock>();

        private enum eReadState { Time, Text}

        public VTTParser()
        {
        }

        public void LoadFromString(string vttFileContent)
        {
            subtitles = LoadText(vttFileContent);
        }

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

        private List<VTTSubtitleBlock> LoadTextAsset(TextAsset textAsset)
        {
            return LoadText(textAsset.text);
        }

        private List<VTTSubtitleBlock> LoadText(string text)
        {
            string[] lines = text.Split(new string[3] { "\r\n", "\r", "\n" }, StringSplitOptions.None);
            // There is no index state: a cue starts at its timing line. Header and identifier
            // lines are skipped because they do not split into two parts on "-->".
            eReadState state = eReadState.Time;

            List<VTTSubtitleBlock> subtitles = new List<VTTSubtitleBlock>();
            double start = 0, end = 0;
            string cachedText = string.Empty;

            for (int i = 0; i < lines.Length; i++)
            {
                string rawLine = lines[i];
                switch (state)
                {
                    //VTT file data starts with the formatting in regard to timing at which the subtitle should appear
                    case eReadState.Time:
                        string line = rawLine;
                        //Time is formatted as a start and end timestamps (hh:mm:ss)
                        string[] words = line.Split(new string[] { "-->" }, StringSplitOptions.RemoveEmptyEntries);
                        if (words.Length != 2)
                        {
                            continue;
                        }

                        // Spaces are removed from the start time. The end time keeps only its
                        // first word, which drops cue settings: "00:05.000 --> 00:07.500
                        // align:start" gives "00:07.500".
                        words[0] = words[0].Replace(" ", "");
                        words[1] = words[1].Trim().Split(' ')[0];
                        // A timestamp without hours, "mm:ss.ttt", has 9 characters. Prefixing
                        // "00:" makes TimeSpan read minutes and seconds, e.g. "01:02.500" becomes
                        // 62.5 seconds.
                        if (words[0].Length < 12)
                        {
                            words[0] = "00:" + words[0];
                        }
                        if (words[1].Length < 12)
                        {
                            words[1] = "00:" + words[1];
                        }
                        if (!TimeSpan.TryParse(words[0], out TimeSpan startSpan)
                         || !TimeSpan.TryParse(words[1], out TimeSpan endSpan))
                        {
                            // A malformed timing line keeps the state at Time, so the next line is
                            // tried as timing.
                            continue;
                        }

                        //Timestamps are stored as seconds
                        start = startSpan.TotalSeconds;
                        end = endSpan.TotalSeconds;

                        state = eReadState.Text;
                        continue;
                    case eReadState.Text:
                        // Cue lines are joined with "\n". A blank line directly after the timing
                        // line yields a block with empty text.
                        cachedText += (cachedText.Length > 0 && rawLine.Length > 0 ? "\n" : string.Empty) + rawLine;

                        //At the end of the text or if line is empty, we need to wrap and cache the parsed values into a new subtitle entity
                        if (string.IsNullOrEmpty(rawLine) || i == lines.Length - 1)
                        {
                            subtitles.Add(new VTTSubtitleBlock(start, end, cachedText));
                            cachedText = string.Empty;
                            state = eReadState.Time;
                        }
                        break;
                    default:
                        continue;
                }
            }

            return subtitles;
        }

        /// <summary>
        /// Expects cues sorted by time and time only moving forward. At most one expired cue is
        /// dropped per call, and dropped cues never return.
        /// </summary>
        public VTTSubtitleBlock GetForTime(double time)
        {
            if (subtitles.Count > 0)
            {
                VTTSubtitleBlock current = subtitles[0];
                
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
                    return VTTSubtitleBlock.Blank;
                }

                return current; 
            }

            return null;
        }
    }
}

/*
 * Holds the timing and text of one SRT cue in seconds, with Length derived as To minus From, so
 * 1.5 to 4.0 gives 2.5.
 */
namespace TellaRel.Video
{
    public class SRTSubtitleBlock
    {
        /// <summary>
        /// SRTParser.GetForTime returns this one lazily created empty instance for the gap before
        /// the next cue starts.
        /// </summary>
        public static SRTSubtitleBlock Blank => _blank ?? (_blank = new SRTSubtitleBlock(0,0, 0, string.Empty));
        private static SRTSubtitleBlock _blank;

        public int Index { get; private set; }
        
        public double Length { get; private set; }
        
        public double From { get; private set; }
        
        public double To { get; private set; }

        public string Text { get; private set; }

        public SRTSubtitleBlock(int index, double from, double to, string text)
        {
            Index = index;
            From = from;
            To = to;
            Length = to - from;

            Text = text;
        }
    }
}

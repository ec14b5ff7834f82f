/*
 * Holds one WebVTT cue with start and end in seconds and Length as their difference, so 2.0 to 5.5
 * gives 3.5.
 */
namespace TellaRel.Video
{
    public class VTTSubtitleBlock
    {
        /// <summary>
        /// SubtitleDisplayer recognises this one shared empty instance by reference and hides its
        /// text.
        /// </summary>
        public static VTTSubtitleBlock Blank => _blank ?? (_blank = new VTTSubtitleBlock(0, 0, string.Empty));
        private static VTTSubtitleBlock _blank;

        public double Length { get; private set; }
        
        public double From { get; private set; }
        
        public double To { get; private set; }

        public string Text { get; private set; }

        public VTTSubtitleBlock(double from, double to, string text)
        {
            From = from;
            To = to;
            Length = to - from;

            Text = text;
        }
    }
}

using System.Globalization;

namespace VALROVIA.NumberSentenceToSpeech {
/// <summary>
/// One spoken unit of a sentence: a clip name ("16", "1000 MILLIER", "PLUS", "WAIT"...) with its option,
/// and the path of its clip once the audio clip provider has found it. "WAIT0.25" is a pause of 0.25 s.
/// </summary>
public class NumberInfo {
    private const float DefaultWaitLength = .5f;
    private const string Wait = "WAIT";

    public string Name { get; set; }
    public Option Option { get; }
    public string Path { get; set; }

    //! pause length of a "WAIT" word
    public float WaitLength { get; } = DefaultWaitLength;

    //! the provider points numbers it has no clip for to a web url
    public bool IsWebAsset => Path != null && Path.StartsWith("http");

    public NumberInfo(string name, Option option) {
        Name = name;
        Option = option;
        if (name.StartsWith(Wait) && float.TryParse(name.Substring(Wait.Length), NumberStyles.Float, CultureInfo.InvariantCulture, out float length)) {
            Name = Wait;
            WaitLength = length;
        }
    }
}
}

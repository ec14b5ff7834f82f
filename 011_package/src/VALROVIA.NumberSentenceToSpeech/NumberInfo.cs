namespace VALROVIA.NumberSentenceToSpeech {
/// <summary>
/// One spoken unit of a sentence: a clip name ("16", "1000 MILLIER", "PLUS", "WAIT"...) with its option,
/// and the path of its clip once the audio clip provider has found it.
/// </summary>
public class NumberInfo {
    private const float DefaultWaitLength = .5f;

    public string Name { get; set; }
    public Option Option { get; }
    public string Path { get; set; }

    //! pause length of a "WAIT" word
    public float WaitLength => DefaultWaitLength;

    //! the provider points numbers it has no clip for to a web url
    public bool IsWebAsset => Path != null && Path.StartsWith("http");

    public NumberInfo(string name, Option option) {
        Name = name;
        Option = option;
    }
}
}

using System.Collections.Generic;

// One model of a letter: its name ("4bis", "3Inv" for a mirrored 3) and its strokes, centred in a box of
// NbrRecoLetterBk.k_Size. As the recogniser's hypothesis, it also holds the drawn strokes in the order and direction
// of the model's.
public class NbrRecoOneModel
{
    public string m_Name;
    public List<NbrRecoStrokeBase> m_LStroke = new List<NbrRecoStrokeBase>();
    public List<NbrRecoStrokeBase> m_LStrokeDrawn = new List<NbrRecoStrokeBase>();

    public int GetNum()
    {
        return m_Name[0] - '0';
    }
}

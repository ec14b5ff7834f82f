/*
 * Serializable row data of text, app icons, left and right numbers that default to -1, and
 * checkmark and infinity flags.
 */
using System;
using UnityEngine;

[Serializable]
public class Feature
{
    public UnityEngine.Sprite[] appIcons = Array.Empty<Sprite>();
    public string text;
    public int leftNumber = -1;
    public int rightNumber = -1;

    public bool leftCheckmark = false;
    public bool rightCheckmark = false;
    public bool rightInfinity = false;

    public Feature()
    {
    }

    /// <summary>
    /// This is a copy constructor, but the appIcons array is shared with the source rather than
    /// copied, so element changes show in both.
    /// </summary>
    public Feature(Feature feature)
    {
        text = feature.text;
        appIcons = feature.appIcons;
        leftCheckmark = feature.leftCheckmark;
        rightCheckmark = feature.rightCheckmark;
        leftNumber = feature.leftNumber;
        rightNumber = feature.rightNumber;
        rightInfinity = feature.rightInfinity;
    }
}

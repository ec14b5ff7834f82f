/*
 * Serializable per-app configuration that adds launchpad visuals and text data to AppItem,
 * including a flag for whether freemium mode grants access.
 */
using System;
using com.ralvania.familyapp.productdiscovery;
using UnityEngine;

namespace TellaRel.Launchpad
{
    [Serializable]
    public class LaunchpadAppItem : AppItem
    {
        public bool hasFreemiumMode;
        public Color learnMoreButtonColor;
        public Sprite logo;
        public GameObject island;
        public string ageSpan;
        public Sprite appIcon;
        public string[] screenshotIds;
    }
}

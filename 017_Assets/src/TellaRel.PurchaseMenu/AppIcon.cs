/*
 * Serializable pairing of an app bundle id with the sprite shown for it.
 */
using System;
using UnityEngine;

namespace TellaRel.PurchaseMenu
{
    [Serializable]
    public class AppIcon
    {
        public string bundleId;
        public Sprite appIcon;
    }
}

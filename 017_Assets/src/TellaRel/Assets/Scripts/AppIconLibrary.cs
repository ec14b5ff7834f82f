/*
 * Loads an app icon sprite from Resources by bundle id, returning null when none exists.
 */
using UnityEngine;

public static class AppIconLibrary
{
    public static Sprite Get(string bundleId)
    {
        return Resources.Load<Sprite>("AppIcons/" + bundleId);
    }
}

/*
 * Defines a menu-creatable asset holding clips two ways: as weak reference wrappers and as direct
 * AudioClip references.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using VALROVIA;

[CreateAssetMenu(fileName = "TestAsset", menuName = "TalreLin/Glocalization/Create TestAsset", order = 100)]
public class TestAsset : ScriptableObject
{
    public List<AudioClipWeakReference> weaks;
    public List<AudioClip> strongs;
}

/// <summary>
/// This closed subclass gives Unity a concrete type it can serialize.
/// </summary>
[Serializable]
public class AudioClipWeakReference : WeakObjectReference<AudioClip>
{
}

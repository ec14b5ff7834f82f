// Stand-in for the UAP accessibility plug-in (the project's modified copy): the screen reader, its elements and group roots; it speaks by logging.
using System;
using System.Linq;
using UnityEngine;

/// <summary>The screen reader: switched on or off (kept in PlayerPrefs when asked), initialized on its first update after ReInitialize.</summary>
public class UAP_AccessibilityManager : MonoBehaviour
{
    const string EnabledKey = "UAP_Enabled";

    static UAP_AccessibilityManager instance;
    static bool initialized, isEnabled;
    static int speechRate = 50;

    public bool m_SaveEnabledState;
    public bool m_EditorOverride; // the editor's own state; a player ignores it
    public bool m_DefaultState;

    /// <summary>The app runs without the plug-in: its manager object is off and accessibility stays off.</summary>
    public static bool UseStub { get; set; }
    public static bool IsReaderEnabled { get; set; } = true;
    public bool IsTouchBlockerEnabled { get; set; }

    public static void ReInitialize() => initialized = isEnabled = false;
    public static bool IsEnabled() => isEnabled;
    public static bool IsActive() => isEnabled && instance && instance.isActiveAndEnabled;
    public static int GetSpeechRate() => speechRate;
    public static void SetSpeechRate(int rate) => speechRate = rate;

    public static void EnableAccessibility(bool enable, bool readNotification = false)
    {
        if (UseStub) return;
        isEnabled = enable;
        if (instance && instance.m_SaveEnabledState) PlayerPrefs.SetInt(EnabledKey, enable ? 1 : 0);
        if (readNotification) Say(enable ? "Accessibility on" : "Accessibility off");
    }

    internal static void Say(string text)
    {
        if (IsReaderEnabled) Debug.Log($"[UAP] {text}");
    }

    void Awake() => instance = this;

    void Update()
    {
        if (initialized) return;
        initialized = true;
        EnableAccessibility(m_SaveEnabledState && PlayerPrefs.HasKey(EnabledKey) ? PlayerPrefs.GetInt(EnabledKey) == 1 : m_DefaultState);
    }
}

/// <summary>An element the screen reader can focus and read (its object's name).</summary>
public class UAP_BaseElement : MonoBehaviour { }

/// <summary>A group the reader navigates while it is active; it reads its elements when it becomes active.</summary>
public class AccessibleUIGroupRoot : MonoBehaviour
{
    public Func<bool> ShouldActivateContainer;

    bool refresh = true, active;

    public void RefreshNextUpdate() => refresh = true;

    public void DeactivateContainer_Internal() => active = false;

    void Update()
    {
        if (!refresh || !UAP_AccessibilityManager.IsActive()) return;
        refresh = false;
        bool activate = ShouldActivateContainer == null || ShouldActivateContainer();
        if (activate == active) return;
        active = activate;
        if (active) UAP_AccessibilityManager.Say(string.Join(", ", GetComponentsInChildren<UAP_BaseElement>().Select(e => e.name)));
    }
}

/// <summary>UAP's Windows speech bridge: it asks Windows for a running screen reader, so a Linux player never detects one.</summary>
public static class WindowsTTS
{
    public static bool IsScreenReaderDetected() => false;
}

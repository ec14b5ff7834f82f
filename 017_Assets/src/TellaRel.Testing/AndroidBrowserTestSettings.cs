namespace TellaRel.Testing
{
    // The browser a test run logs in with on Android; Default keeps the app's own choice.
    public enum AndroidBrowserTestSettings
    {
        CustomTabs,
        ExternalBrowser,
        Default
    }
}

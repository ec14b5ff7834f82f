namespace TellaRel.Testing
{
    // The browser a test run logs in with on iOS; Default keeps the app's own choice.
    public enum IOSBrowserTestSettings
    {
        SafariView,
        ExternalBrowser,
        Default
    }
}

namespace TellaRel.DeepLink
{
    // The query parameters of the deep links (and launch URLs) that the apps of the family open each other with.
    public static class DeepLinkParameters
    {
        public const string ReferrerApp = "referrerApp";
        public const string ReferrerProfile = "referrerProfile";
        public const string EnableQAGUI = "enableQAGUI";
        public const string UserId = "userId";
        public const string Logreceipt = "Logreceipt";
        public const string ConsumeNonConsumables = "ConsumeNonConsumables";
        public const string DeleteSharedLoginData = "DeleteSharedLoginData";
    }
}

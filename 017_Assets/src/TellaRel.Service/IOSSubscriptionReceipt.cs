using System;

namespace TellaRel.Service
{
    // fetch_token is the base64 App Store receipt.
    [Serializable]
    public class IOSSubscriptionReceipt : SubscriptionReceipt
    {
    }
}

using System;

namespace TellaRel.Service
{
    // fetch_token is the Google Play purchase token.
    [Serializable]
    public class AndroidSubscriptionReceipt : SubscriptionReceipt
    {
    }
}

using System;

namespace TellaRel.Service
{
    /// <summary>
    /// The body the receipt endpoint takes for a store purchase; "consumable" is set for one-time (non-consumable) purchases.
    /// </summary>
    [Serializable]
    public class SubscriptionReceipt
    {
        public string user_type;
        public bool consumable;
        public string app_user_id;
        public string package_name;
        public string product_id;
        public string fetch_token;
    }
}

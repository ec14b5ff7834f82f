namespace TellaRel.Service
{
    // Same names and order as UnityEngine.Purchasing.ProductType: Store converts between them by name.
    public enum IAPProductType
    {
        Consumable,
        NonConsumable,
        Subscription
    }
}

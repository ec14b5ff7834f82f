// Stand-in for Unity IAP (part of the Unity engine stand-in). The store answers UNPAID: initialisation works and
// lists the products asked for, no product is owned, a purchase fails and a restore finds nothing. Only a test's own
// call to StandardPurchasingModule.MarkPaid sets a product paid. Store callbacks arrive on a later frame, as a store's do.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using UnityEngine.Purchasing.Extension;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable, Subscription }

    public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }

    public enum PurchaseFailureReason
    {
        PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid, UserCancelled, PaymentDeclined,
        DuplicateTransaction, Unknown,
    }

    public enum PurchaseProcessingResult { Complete, Pending }

    public enum FakeStoreUIMode { Default, StandardUser, DeveloperUser }

    public enum AppStore { NotSpecified, GooglePlay, AmazonAppStore, UDP, MacAppStore, AppleAppStore, WinRT, fake }

    public enum StoreSpecificPurchaseErrorCode { Unknown, PaymentCancelled, PaymentInvalid, PaymentNotAllowed }

    public class ProductDefinition
    {
        public ProductDefinition(string id, ProductType type)
        {
            this.id = id;
            this.type = type;
        }

        public string id { get; }
        public string storeSpecificId => id;
        public ProductType type { get; }
    }

    public class ProductMetadata
    {
        public ProductMetadata(string priceString, string title, string description, string currencyCode, decimal localizedPrice)
        {
            localizedPriceString = priceString;
            localizedTitle = title;
            localizedDescription = description;
            isoCurrencyCode = currencyCode;
            this.localizedPrice = localizedPrice;
        }

        public string localizedPriceString { get; }
        public string localizedTitle { get; }
        public string localizedDescription { get; }
        public string isoCurrencyCode { get; }
        public decimal localizedPrice { get; }
    }

    public class GoogleProductMetadata : ProductMetadata
    {
        internal GoogleProductMetadata(ProductMetadata metadata) : base(metadata.localizedPriceString, metadata.localizedTitle, metadata.localizedDescription, metadata.isoCurrencyCode, metadata.localizedPrice) { }

        /// <summary>ISO 8601 duration of the free trial; the stand-in's products have none.</summary>
        public string freeTrialPeriod => "";
        public string subscriptionPeriod => "";
    }

    public static class ProductMetadataExtension
    {
        public static GoogleProductMetadata GetGoogleProductMetadata(this ProductMetadata productMetadata) => new(productMetadata);
    }

    public class Product
    {
        public Product(ProductDefinition definition, ProductMetadata metadata, string receipt)
        {
            this.definition = definition;
            this.metadata = metadata;
            this.receipt = receipt;
        }

        public ProductDefinition definition { get; }
        public ProductMetadata metadata { get; }
        public bool availableToPurchase { get; internal set; } = true;
        /// <summary>Null until the product is bought (only a product a test marked paid is).</summary>
        public string receipt { get; internal set; }
        public string transactionID { get; internal set; }
        public bool hasReceipt => !string.IsNullOrEmpty(receipt);
    }

    public class ProductCollection
    {
        internal ProductCollection(Product[] products) => all = products;

        public Product[] all { get; }

        public Product WithID(string id) => all.FirstOrDefault(p => p.definition.id == id);
    }

    public class PurchaseEventArgs
    {
        internal PurchaseEventArgs(Product purchasedProduct) => this.purchasedProduct = purchasedProduct;

        public Product purchasedProduct { get; }
    }

    public interface IStoreListener
    {
        void OnInitializeFailed(InitializationFailureReason error);
        void OnInitializeFailed(InitializationFailureReason error, string message);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs purchaseEvent);
        void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason);
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(string productId);
        void InitiatePurchase(Product product);
        void ConfirmPendingPurchase(Product product);
    }

    public interface IExtensionProvider
    {
        T GetExtension<T>() where T : IStoreExtension;
    }

    public interface ITransactionHistoryExtensions : IStoreExtension
    {
        PurchaseFailureDescription GetLastPurchaseFailureDescription();
        StoreSpecificPurchaseErrorCode GetLastStoreSpecificPurchaseErrorCode();
    }

    public interface IAppleExtensions : IStoreExtension
    {
        void RestoreTransactions(Action<bool> callback);
        void RegisterPurchaseDeferredListener(Action<Product> callback);
        Dictionary<string, string> GetProductDetails();
    }

    public interface IGooglePlayStoreExtensions : IStoreExtension
    {
        void RestoreTransactions(Action<bool> callback);
    }

    public interface IPurchasingModule { }

    public class StandardPurchasingModule : IPurchasingModule
    {
        static readonly HashSet<string> paid = new();
        static StandardPurchasingModule instance;

        StandardPurchasingModule() { }

        public static StandardPurchasingModule Instance() => instance ??= new StandardPurchasingModule();

        public FakeStoreUIMode useFakeStoreUIMode { get; set; }
        public AppStore appStore => AppStore.NotSpecified;

        /// <summary>TEST-ONLY: the store takes the payment for this product from now on (a purchase succeeds, a restore finds it,
        /// an initialised store shows it owned). No code of the app calls this; a test calls it to stand for a paying user.</summary>
        public static void MarkPaid(string productId) => paid.Add(productId);

        internal static bool IsPaid(string productId) => paid.Contains(productId);

        internal static void Reset() => paid.Clear();
    }

    public class ConfigurationBuilder
    {
        readonly List<ProductDefinition> definitions = new();

        ConfigurationBuilder(IPurchasingModule module) { }

        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest) => new(first);

        public IEnumerable<ProductDefinition> products => definitions;

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            if (definitions.All(p => p.id != id)) definitions.Add(new ProductDefinition(id, type));
            return this;
        }
    }

    public static class UnityPurchasing
    {
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var store = new StandInStore(listener, builder.products);
            StandInStore.Later(store.Initialize);
        }
    }

    /// <summary>The store behind the controller and its extensions.</summary>
    sealed class StandInStore : IStoreController, IExtensionProvider, ITransactionHistoryExtensions, IAppleExtensions, IGooglePlayStoreExtensions
    {
        readonly IStoreListener listener;
        readonly HashSet<Product> pending = new();
        PurchaseFailureDescription lastFailure;

        internal StandInStore(IStoreListener listener, IEnumerable<ProductDefinition> definitions)
        {
            this.listener = listener;
            products = new ProductCollection(definitions.Select(d => new Product(d, new ProductMetadata("", d.id, "", "USD", 0m), null)).ToArray());
        }

        public ProductCollection products { get; }

        internal static void Later(Action action)
        {
            SynchronizationContext context = SynchronizationContext.Current;
            if (context != null) context.Post(_ => action(), null);
            else action();
        }

        internal void Initialize()
        {
            if (products.all.Length == 0)
            {
                listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable, "No product available for purchase");
                return;
            }
            foreach (Product product in products.all.Where(p => p.definition.type != ProductType.Consumable && StandardPurchasingModule.IsPaid(p.definition.id))) GiveReceipt(product);
            listener.OnInitialized(this, this);
        }

        static void GiveReceipt(Product product)
        {
            product.transactionID ??= Guid.NewGuid().ToString("N");
            product.receipt = $"{{\"Store\":\"fake\",\"TransactionID\":\"{product.transactionID}\",\"Payload\":\"{product.definition.id}\"}}";
        }

        public void InitiatePurchase(string productId)
        {
            Product product = products.WithID(productId);
            if (product != null) InitiatePurchase(product);
            else Later(() => Fail(new Product(new ProductDefinition(productId, ProductType.Consumable), new ProductMetadata("", "", "", "", 0m), null) { availableToPurchase = false }, PurchaseFailureReason.ProductUnavailable, "Unknown product"));
        }

        public void InitiatePurchase(Product product)
        {
            Later(() =>
            {
                if (pending.Contains(product)) Fail(product, PurchaseFailureReason.ExistingPurchasePending, "A purchase of this product is pending");
                else if (!StandardPurchasingModule.IsPaid(product.definition.id)) Fail(product, PurchaseFailureReason.PaymentDeclined, "The payment was declined");
                else if (product.definition.type != ProductType.Consumable && product.hasReceipt) Fail(product, PurchaseFailureReason.DuplicateTransaction, "The product is already owned");
                else Process(product);
            });
        }

        void Process(Product product)
        {
            GiveReceipt(product);
            if (listener.ProcessPurchase(new PurchaseEventArgs(product)) == PurchaseProcessingResult.Pending) pending.Add(product);
        }

        void Fail(Product product, PurchaseFailureReason reason, string message)
        {
            lastFailure = new PurchaseFailureDescription(product.definition.id, reason, message);
            listener.OnPurchaseFailed(product, reason);
        }

        public void ConfirmPendingPurchase(Product product)
        {
            if (product != null) pending.Remove(product);
        }

        public T GetExtension<T>() where T : IStoreExtension => (T)(object)this;

        public PurchaseFailureDescription GetLastPurchaseFailureDescription() => lastFailure;

        public StoreSpecificPurchaseErrorCode GetLastStoreSpecificPurchaseErrorCode() =>
            lastFailure?.reason == PurchaseFailureReason.PaymentDeclined ? StoreSpecificPurchaseErrorCode.PaymentInvalid : StoreSpecificPurchaseErrorCode.Unknown;

        /// <summary>Hands on the paid products that are owned (not consumables), then reports success.</summary>
        public void RestoreTransactions(Action<bool> callback)
        {
            Later(() =>
            {
                foreach (Product product in products.all.Where(p => p.definition.type != ProductType.Consumable && StandardPurchasingModule.IsPaid(p.definition.id))) Process(product);
                callback(true);
            });
        }

        public void RegisterPurchaseDeferredListener(Action<Product> callback) { }

        /// <summary>The introductory-offer details per product: the stand-in's products have none.</summary>
        public Dictionary<string, string> GetProductDetails() => products.all.ToDictionary(p => p.definition.id, p => "{}");
    }
}

namespace UnityEngine.Purchasing.Extension
{
    public interface IStoreExtension { }

    public class PurchaseFailureDescription
    {
        public PurchaseFailureDescription(string productId, PurchaseFailureReason reason, string message)
        {
            this.productId = productId;
            this.reason = reason;
            this.message = message;
        }

        public string productId { get; }
        public PurchaseFailureReason reason { get; }
        public string message { get; }
    }
}

namespace UnityEngine.Purchasing.Security
{
    /// <summary>Unity's receipt validators throw it; the code names this namespace in a using line only.</summary>
    public class IAPSecurityException : Exception
    {
        public IAPSecurityException(string message) : base(message) { }
    }
}

namespace Purchasing.Common
{
    // Unity IAP's shared namespace; the code names it in a using line only.
    public static class PurchasingCommon { }
}

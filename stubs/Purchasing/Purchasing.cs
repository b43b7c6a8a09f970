// Stand-in for Unity IAP (UnityEngine.Purchasing): billing is not rebuilt; the store knows the products it is given, and a purchase fails as not paid (PaymentDeclined) unless a test sets UnityPurchasing.testStorePays.
using System;
using System.Collections.Generic;
using System.Linq;
using SimpleJSON;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable, Subscription }
    public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }
    public enum PurchaseFailureReason { PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid, UserCancelled, PaymentDeclined, DuplicateTransaction, Unknown }
    public enum PurchaseProcessingResult { Complete, Pending }

    public class ProductDefinition
    {
        public string id { get; private set; }
        public string storeSpecificId { get; private set; }
        public ProductType type { get; private set; }
        /// <summary>
        /// The store-specific id always equals the id; Unity IAP's ProductDefinition also has a
        /// constructor that takes a separate store-specific id.
        /// </summary>
        public ProductDefinition(string id, ProductType type) { this.id = id; storeSpecificId = id; this.type = type; }
    }

    public class ProductMetadata
    {
        public string localizedPriceString { get; internal set; }
        public string localizedTitle { get; internal set; }
        public string localizedDescription { get; internal set; }
        public string isoCurrencyCode { get; internal set; }
        public decimal localizedPrice { get; internal set; }
    }

    public class Product
    {
        public ProductDefinition definition { get; internal set; }
        public ProductMetadata metadata { get; internal set; }
        public bool availableToPurchase { get; internal set; }
        public string transactionID { get; internal set; }
        public string receipt { get; internal set; }
        public bool hasReceipt { get { return !string.IsNullOrEmpty(receipt); } }
    }

    public class ProductCollection
    {
        internal readonly List<Product> list = new List<Product>();
        public Product[] all { get { return list.ToArray(); } }
        public Product WithID(string id) { return list.FirstOrDefault(p => p.definition.id == id); }
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct { get; private set; }
        internal PurchaseEventArgs(Product p) { purchasedProduct = p; }
    }

    public interface IExtensionProvider { }
    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product, string payload);
        void InitiatePurchase(string productId, string payload);
        void InitiatePurchase(Product product);
        void InitiatePurchase(string productId);
        void ConfirmPendingPurchase(Product product);
    }
    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product i, PurchaseFailureReason p);
    }

    public interface IPurchasingModule { }
    public class StandardPurchasingModule : IPurchasingModule
    {
        public static StandardPurchasingModule Instance() { return new StandardPurchasingModule(); }
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> products = new List<ProductDefinition>();
        /// <summary>
        /// The modules passed in are ignored, where Unity IAP uses them to choose and configure the
        /// store.
        /// </summary>
        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest) { return new ConfigurationBuilder(); }
        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            if (!products.Any(p => p.id == id)) products.Add(new ProductDefinition(id, type));
            return this;
        }
    }

    public static class UnityPurchasing
    {
        /// <summary>Whether the store takes payment. False: every purchase fails as not paid. Only a test sets this; nothing in the game or the Player does.</summary>
        public static bool testStorePays;

        /// <summary>The store answers on the next frame: the products it was given, priced as Unity's fake store prices them.</summary>
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            Store store = new Store(listener, builder.products);
            Engine.ScheduleFrame(() =>
            {
                if (store.products.list.Count == 0) listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
                else listener.OnInitialized(store, store);
            });
        }

        class Store : IStoreController, IExtensionProvider
        {
            readonly IStoreListener listener;
            readonly HashSet<Product> pending = new HashSet<Product>();
            bool purchasing;
            static int transactions;
            public ProductCollection products { get; private set; }

            public Store(IStoreListener listener, IEnumerable<ProductDefinition> definitions)
            {
                this.listener = listener;
                products = new ProductCollection();
                // Every given product is available at 0.01 USD, with its id as title and
                // description; no catalogue is fetched from a store.
                foreach (ProductDefinition d in definitions)
                    products.list.Add(new Product
                    {
                        definition = d,
                        availableToPurchase = true,
                        metadata = new ProductMetadata { localizedPriceString = "$0.01", localizedPrice = 0.01m, isoCurrencyCode = "USD", localizedTitle = d.id, localizedDescription = d.id },
                    });
            }

            public void InitiatePurchase(Product product) { InitiatePurchase(product, ""); }
            public void InitiatePurchase(string productId) { InitiatePurchase(products.WithID(productId), ""); }
            public void InitiatePurchase(string productId, string payload) { InitiatePurchase(products.WithID(productId), payload); }
            public void InitiatePurchase(Product product, string payload)
            {
                Product p = product == null ? null : products.WithID(product.definition.id);
                PurchaseFailureReason? fail = null;
                if (p == null || !p.availableToPurchase) fail = PurchaseFailureReason.ProductUnavailable;
                else if (purchasing || pending.Contains(p)) fail = PurchaseFailureReason.ExistingPurchasePending;
                else if (!testStorePays) fail = PurchaseFailureReason.PaymentDeclined;
                if (fail.HasValue)
                {
                    PurchaseFailureReason reason = fail.Value;
                    Product failed = p ?? product;
                    Engine.ScheduleFrame(() => listener.OnPurchaseFailed(failed, reason));
                    return;
                }
                purchasing = true;
                Engine.ScheduleFrame(() =>
                {
                    purchasing = false;
                    // The transaction id joins a count shared by all stores in the process with
                    // the current clock ticks.
                    p.transactionID = "standin." + (++transactions) + "." + DateTime.UtcNow.Ticks;
                    JSONClass r = new JSONClass();
                    r["Store"] = "StandIn";
                    r["TransactionID"] = p.transactionID;
                    // The Payload field holds a small JSON of product id and payload, not a
                    // platform store's own receipt as in Unity IAP, so code reading receipts sees
                    // only this form.
                    r["Payload"] = new JSONClass { ["productId"] = p.definition.id, ["payload"] = payload ?? "" }.ToString();
                    p.receipt = r.ToString();
                    if (listener.ProcessPurchase(new PurchaseEventArgs(p)) == PurchaseProcessingResult.Pending) pending.Add(p);
                });
            }

            public void ConfirmPendingPurchase(Product product) { if (product != null) pending.Remove(products.WithID(product.definition.id)); }
        }
    }
}

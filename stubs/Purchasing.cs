// Stand-in for the in-app billing service used by src/InAppPurchaseUtil.cs. StandInStore plays the
// platform's store: it has its own price list, and a purchase or restore succeeds only for products
// a test has approved with StandInStore.Approve; any other purchase is answered as unpaid
// (PaymentDeclined). Every step is recorded with Player.Report("store", ...).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    public enum ProductType
    {
        Consumable,
        NonConsumable,
        Subscription
    }

    public enum PurchaseProcessingResult
    {
        Complete,
        Pending
    }

    public enum PurchaseFailureReason
    {
        PurchasingUnavailable,
        ExistingPurchasePending,
        ProductUnavailable,
        SignatureInvalid,
        UserCancelled,
        PaymentDeclined,
        DuplicateTransaction,
        Unknown
    }

    public enum InitializationFailureReason
    {
        PurchasingUnavailable,
        NoProductsAvailable,
        AppNotKnown
    }

    public interface IPurchasingModule
    {
    }

    public class StandardPurchasingModule : IPurchasingModule
    {
        private static readonly StandardPurchasingModule instance = new StandardPurchasingModule();

        public static StandardPurchasingModule Instance()
        {
            return instance;
        }
    }

    public static class AppleAppStore
    {
        public const string Name = "AppleAppStore";
    }

    public static class GooglePlay
    {
        public const string Name = "GooglePlay";
    }

    // Store-specific product ids: pairs of store name and id.
    public class IDs : IEnumerable<KeyValuePair<string, string>>
    {
        private readonly Dictionary<string, string> idsByStore = new Dictionary<string, string>();

        public void Add(string id, string storeName)
        {
            idsByStore[storeName] = id;
        }

        public IEnumerator<KeyValuePair<string, string>> GetEnumerator()
        {
            return idsByStore.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public class ProductDefinition
    {
        public ProductDefinition(string id, string storeSpecificId, ProductType type)
        {
            this.id = id;
            this.storeSpecificId = storeSpecificId;
            this.type = type;
        }

        public string id { get; private set; }
        public string storeSpecificId { get; private set; }
        public ProductType type { get; private set; }
    }

    public class ProductMetadata
    {
        public ProductMetadata(string localizedPriceString)
        {
            this.localizedPriceString = localizedPriceString;
        }

        public string localizedPriceString { get; private set; }
    }

    public class Product
    {
        public Product(ProductDefinition definition, ProductMetadata metadata, bool availableToPurchase)
        {
            this.definition = definition;
            this.metadata = metadata;
            this.availableToPurchase = availableToPurchase;
        }

        public ProductDefinition definition { get; private set; }
        public ProductMetadata metadata { get; private set; }
        public bool availableToPurchase { get; private set; }
    }

    public class ProductCollection
    {
        private readonly List<Product> products;

        public ProductCollection(List<Product> products)
        {
            this.products = products;
        }

        public Product[] all => products.ToArray();

        // The product with the game's id (or, failing that, the store's id), or null.
        public Product WithID(string id)
        {
            Product found = products.Find(p => p.definition.id == id);
            return found ?? products.Find(p => p.definition.storeSpecificId == id);
        }
    }

    public class ConfigurationBuilder
    {
        private readonly List<ProductDefinition> definitions = new List<ProductDefinition>();

        public List<ProductDefinition> products => definitions;

        /// <summary>
        /// The module argument is ignored in this stub; in Unity IAP the module supplies the store
        /// that the builder's configuration is made for.
        /// </summary>
        public static ConfigurationBuilder Instance(IPurchasingModule module)
        {
            return new ConfigurationBuilder();
        }

        // The store-specific id is the one given for this platform's store, else the game's id.
        public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIds)
        {
            string storeSpecificId = id;
            if (storeIds != null)
            {
                foreach (KeyValuePair<string, string> pair in storeIds)
                {
                    if (pair.Key == StandInStore.StoreName)
                    {
                        storeSpecificId = pair.Value;
                    }
                }
            }
            definitions.RemoveAll(d => d.id == id);
            definitions.Add(new ProductDefinition(id, storeSpecificId, type));
            return this;
        }
    }

    public class PurchaseEventArgs
    {
        public PurchaseEventArgs(Product purchasedProduct)
        {
            this.purchasedProduct = purchasedProduct;
        }

        public Product purchasedProduct { get; private set; }
    }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product i, PurchaseFailureReason p);
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
    }

    public interface IStoreExtension
    {
    }

    public interface IAppleExtensions : IStoreExtension
    {
        void RestoreTransactions(Action<bool> callback);
    }

    public interface IExtensionProvider
    {
        T GetExtension<T>() where T : IStoreExtension;
    }

    public static class UnityPurchasing
    {
        // Answers at once: OnInitialized when the store sells at least one configured product,
        // else OnInitializeFailed(NoProductsAvailable).
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var session = new StandInStore.Session(listener, builder.products);
            int available = 0;
            foreach (Product product in session.products.all)
            {
                Player.Report("store", string.Format("product {0} ({1}) {2}", product.definition.id,
                    product.definition.storeSpecificId,
                    product.availableToPurchase ? "at " + product.metadata.localizedPriceString : "not sold"));
                if (product.availableToPurchase)
                {
                    available++;
                }
            }
            if (available == 0)
            {
                Player.Report("store", "initialize failed: " + InitializationFailureReason.NoProductsAvailable);
                listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
                return;
            }
            Player.Report("store", string.Format("initialized store={0} products={1}", StandInStore.StoreName, available));
            // The listener is called before Initialize returns in this stub. Unity IAP reports
            // initialization later, asynchronously, once the store has answered.
            listener.OnInitialized(session, session);
        }
    }

    // The store behind the stand-in: its price list and the purchases a test has approved.
    public static class StandInStore
    {
        private static readonly Dictionary<string, string> prices = new Dictionary<string, string>
        {
            { "com.cyredor.faceoff.purchasing.full", "$4.99" }
        };

        private static readonly HashSet<string> approved = new HashSet<string>();

        // Apple's store on Apple platforms, Google Play everywhere else.
        public static string StoreName
        {
            get
            {
                RuntimePlatform platform = Application.platform;
                if (platform == RuntimePlatform.IPhonePlayer || platform == RuntimePlatform.OSXPlayer)
                {
                    return AppleAppStore.Name;
                }
                return GooglePlay.Name;
            }
        }

        // For tests only: lets purchases of this product (game id or store-specific id) be paid.
        public static void Approve(string productId)
        {
            approved.Add(productId);
            Player.Report("store", "approve " + productId);
        }

        public static void Reset()
        {
            approved.Clear();
        }

        private static bool IsApproved(Product product)
        {
            return approved.Contains(product.definition.id) || approved.Contains(product.definition.storeSpecificId);
        }

        // One initialized connection: the controller, the extension provider and Apple's extension.
        internal class Session : IStoreController, IExtensionProvider, IAppleExtensions
        {
            private readonly IStoreListener listener;

            public Session(IStoreListener listener, List<ProductDefinition> definitions)
            {
                this.listener = listener;
                var list = new List<Product>();
                foreach (ProductDefinition definition in definitions)
                {
                    string price;
                    bool sold = prices.TryGetValue(definition.storeSpecificId, out price);
                    list.Add(new Product(definition, new ProductMetadata(sold ? price : string.Empty), sold));
                }
                products = new ProductCollection(list);
            }

            public ProductCollection products { get; private set; }

            public void InitiatePurchase(Product product)
            {
                if (product == null || !product.availableToPurchase)
                {
                    string id = product == null ? "(none)" : product.definition.storeSpecificId;
                    Player.Report("store", "purchase " + id + " failed: " + PurchaseFailureReason.ProductUnavailable);
                    listener.OnPurchaseFailed(product, PurchaseFailureReason.ProductUnavailable);
                    return;
                }
                if (!IsApproved(product))
                {
                    Player.Report("store", "purchase " + product.definition.storeSpecificId + " failed: " + PurchaseFailureReason.PaymentDeclined);
                    listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                    return;
                }
                Deliver("purchase", product);
            }

            public void RestoreTransactions(Action<bool> callback)
            {
                Player.Report("store", "restore transactions");
                foreach (Product product in products.all)
                {
                    // Here any approved product is restored whatever its type. Apple's store
                    // restores non-consumable purchases and subscriptions but never consumables.
                    if (product.availableToPurchase && IsApproved(product))
                    {
                        Deliver("restore", product);
                    }
                }
                if (callback != null)
                {
                    // The callback always gets true in this stub, whereas in Unity IAP it gets
                    // false when the restore fails.
                    callback(true);
                }
            }

            public T GetExtension<T>() where T : IStoreExtension
            {
                if (this is T)
                {
                    return (T)(object)this;
                }
                return default(T);
            }

            private void Deliver(string step, Product product)
            {
                Player.Report("store", string.Format("{0} {1} paid {2}", step, product.definition.storeSpecificId, product.metadata.localizedPriceString));
                // The returned result is only logged in this stub. In Unity IAP a Pending result
                // leaves the purchase unfinished, and the store delivers it again until it is
                // confirmed.
                PurchaseProcessingResult result = listener.ProcessPurchase(new PurchaseEventArgs(product));
                Player.Report("store", string.Format("{0} {1} processed: {2}", step, product.definition.storeSpecificId, result));
            }
        }
    }
}

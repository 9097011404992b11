// Stand-in for Unity IAP (UnityEngine.Purchasing and UnityEngine.Purchasing.Extension): a store that
// initialises the products of the ConfigurationBuilder and answers every purchase UNPAID
// (OnPurchaseFailed) unless a test's own call to StandInStore.SetPurchaseApproved(true) lets it pay
// (then ProcessPurchase). Restoring never restores anything. Callbacks come on a later frame through
// the player loop. ONLY TESTS MAY CALL StandInStore.SetPurchaseApproved / StandInStore.Reset: no
// setting, environment variable, host command or default makes the store pay.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Purchasing.Extension;

namespace UnityEngine.Purchasing.Extension
{
    public interface IPurchasingModule { }
    public interface IStoreExtension { }
    public interface IStoreConfiguration { }

    public abstract class AbstractPurchasingModule : IPurchasingModule { }
}

namespace UnityEngine.Purchasing
{
    /// <summary>The stand-in store's test-only switches and its record of what it was asked.</summary>
    public static class StandInStore
    {
        /// <summary>Whether purchases are paid. False unless a test's own call sets it.</summary>
        public static bool purchaseApproved { get; private set; }
        /// <summary>The product ids whose purchase was initiated, in order.</summary>
        public static readonly List<string> purchasesInitiated = new List<string>();

        /// <summary>TEST-ONLY. true: purchases initiated from now on are paid and go to ProcessPurchase;
        /// false (the default): they answer OnPurchaseFailed(PaymentDeclined).</summary>
        public static void SetPurchaseApproved(bool approved) => purchaseApproved = approved;

        /// <summary>TEST-ONLY: a fresh process: unpaid again, record cleared.</summary>
        public static void Reset() { purchaseApproved = false; purchasesInitiated.Clear(); }
    }

    public enum ProductType { Consumable, NonConsumable, Subscription }
    public enum PurchaseProcessingResult { Complete, Pending }
    public enum PurchaseFailureReason { PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid, UserCancelled, PaymentDeclined, DuplicateTransaction, Unknown }
    public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }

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

    public interface IExtensionProvider
    {
        T GetExtension<T>() where T : IStoreExtension;
    }

    public interface IAppleExtensions : IStoreExtension
    {
        void RestoreTransactions(Action<bool> callback);
    }

    public interface IGooglePlayConfiguration : IStoreConfiguration
    {
        void SetPublicKey(string key);
    }

    public static class AppleAppStore { public const string Name = "AppleAppStore"; }
    public static class GooglePlay { public const string Name = "GooglePlay"; }

    /// <summary>Store-specific ids of a product: { id, storeName, ... }.</summary>
    public class IDs : IEnumerable<KeyValuePair<string, string>>
    {
        readonly Dictionary<string, string> byStore = new Dictionary<string, string>();
        public void Add(string id, params string[] stores) { foreach (var s in stores) byStore[s] = id; }
        internal string For(string store) => byStore.TryGetValue(store, out var id) ? id : null;
        public IEnumerator<KeyValuePair<string, string>> GetEnumerator() => byStore.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class ProductDefinition
    {
        public string id { get; }
        public string storeSpecificId { get; }
        public ProductType type { get; }
        public ProductDefinition(string id, string storeSpecificId, ProductType type) { this.id = id; this.storeSpecificId = storeSpecificId; this.type = type; }
    }

    public class ProductMetadata
    {
        public string localizedPriceString { get; }
        public ProductMetadata(string localizedPriceString) { this.localizedPriceString = localizedPriceString; }
    }

    public class Product
    {
        public ProductDefinition definition { get; }
        public ProductMetadata metadata { get; }
        public bool availableToPurchase { get; internal set; } = true;
        public string receipt { get; internal set; }
        public bool hasReceipt => receipt != null;
        public string transactionID { get; internal set; }
        internal Product(ProductDefinition definition, ProductMetadata metadata) { this.definition = definition; this.metadata = metadata; }
    }

    public class ProductCollection
    {
        public Product[] all { get; }
        internal ProductCollection(Product[] all) { this.all = all; }
        public Product WithID(string id) => all.FirstOrDefault(p => p.definition.id == id);
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct { get; }
        internal PurchaseEventArgs(Product purchasedProduct) { this.purchasedProduct = purchasedProduct; }
    }

    public class StandardPurchasingModule : AbstractPurchasingModule
    {
        static readonly StandardPurchasingModule instance = new StandardPurchasingModule();
        public static StandardPurchasingModule Instance() => instance;
    }

    public class ConfigurationBuilder
    {
        internal readonly List<(string id, ProductType type, IDs ids)> products = new List<(string, ProductType, IDs)>();
        internal readonly GooglePlayConfiguration googlePlay = new GooglePlayConfiguration();

        /// <summary>
        /// The modules passed in are ignored and every call returns a new builder; in Unity the
        /// module supplies the store the builder configures.
        /// </summary>
        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest) => new ConfigurationBuilder();

        /// <summary>
        /// Only the Google Play configuration exists here, so asking for any other type, such as
        /// Unity's Apple configuration, throws ArgumentException.
        /// </summary>
        public T Configure<T>() where T : IStoreConfiguration => googlePlay is T t ? t : throw new ArgumentException("No such configuration: " + typeof(T).Name);

        public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs)
        {
            products.RemoveAll(p => p.id == id);
            products.Add((id, type, storeIDs));
            return this;
        }
    }

    internal class GooglePlayConfiguration : IGooglePlayConfiguration
    {
        public string publicKey;
        public void SetPublicKey(string key) => publicKey = key;
    }

    public static class UnityPurchasing
    {
        /// <summary>Initialises the builder's products (in the order added, with a yen price) and
        /// calls listener.OnInitialized on the next frame.</summary>
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            string store = Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.OSXPlayer ? AppleAppStore.Name : GooglePlay.Name;
            // Prices are made up from the order added: the first product shows ¥120, the second
            // ¥240 and the third ¥360, where Unity takes the localized price from the store.
            var products = builder.products.Select((p, i) => new Product(
                new ProductDefinition(p.id, p.ids?.For(store) ?? p.id, p.type),
                new ProductMetadata("¥" + (120 * (i + 1))))).ToArray();
            EngineLoop.Later(1, () =>
            {
                if (products.Length == 0) listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
                else listener.OnInitialized(new Controller(listener, new ProductCollection(products)), new Extensions());
            });
        }

        class Controller : IStoreController
        {
            readonly IStoreListener listener;
            bool purchaseInProgress;
            public ProductCollection products { get; }
            public Controller(IStoreListener listener, ProductCollection products) { this.listener = listener; this.products = products; }

            public void InitiatePurchase(Product product)
            {
                if (product == null) { Debug.LogError("InitiatePurchase: product is null"); return; }
                StandInStore.purchasesInitiated.Add(product.definition.id);
                if (!product.availableToPurchase || !products.all.Contains(product)) { EngineLoop.Later(1, () => listener.OnPurchaseFailed(product, PurchaseFailureReason.ProductUnavailable)); return; }
                if (purchaseInProgress) { EngineLoop.Later(1, () => listener.OnPurchaseFailed(product, PurchaseFailureReason.ExistingPurchasePending)); return; }
                purchaseInProgress = true;
                // Approval is read once, when the purchase starts, so switching it before the next
                // frame doesn't change this purchase; in Unity the store's payment flow decides.
                bool paid = StandInStore.purchaseApproved;
                EngineLoop.Later(1, () =>
                {
                    purchaseInProgress = false;
                    if (!paid) { listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined); return; }
                    product.transactionID = Guid.NewGuid().ToString("N");
                    // The receipt's payload is only the store-specific id, not a store's own
                    // receipt as in Unity.
                    product.receipt = "{\"Store\":\"StandInStore\",\"TransactionID\":\"" + product.transactionID + "\",\"Payload\":\"" + product.definition.storeSpecificId + "\"}";
                    // The result of ProcessPurchase is dropped: Pending has no effect here,
                    // whereas Unity keeps a pending purchase open until it is confirmed.
                    listener.ProcessPurchase(new PurchaseEventArgs(product));
                });
            }
        }

        /// <summary>Restoring finds nothing to restore: the callback answers false on the next frame.</summary>
        class Extensions : IExtensionProvider, IAppleExtensions
        {
            public T GetExtension<T>() where T : IStoreExtension => this is T t ? t : default;
            public void RestoreTransactions(Action<bool> callback) => EngineLoop.Later(1, () => callback?.Invoke(false));
        }
    }
}

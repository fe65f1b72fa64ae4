// Stand-in for Unity IAP (UnityEngine.Purchasing), with only what Purchaser calls: a store that
// answers unpaid. No product has a receipt and every purchase fails, unless a test's own call has
// set UnityPurchasing.approvedByTest; then the product gets a receipt and ProcessPurchase runs.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable, Subscription }

    public enum PurchaseProcessingResult { Complete }

    public enum PurchaseFailureReason { PaymentDeclined }

    public enum InitializationFailureReason { PurchasingUnavailable }

    public static class AppleAppStore
    {
        public const string Name = "AppleAppStore";
    }

    public static class GooglePlay
    {
        public const string Name = "GooglePlay";
    }

    // store-specific product identifiers by store name
    public class IDs : IEnumerable
    {
        internal Dictionary<string, string> ids = new Dictionary<string, string>();
        public void Add(string id, string store) => ids[store] = id;
        public IEnumerator GetEnumerator() => ids.GetEnumerator();
    }

    public interface IPurchasingModule { }

    public class StandardPurchasingModule : IPurchasingModule
    {
        public static StandardPurchasingModule Instance() => new StandardPurchasingModule();
    }

    public class ConfigurationBuilder
    {
        internal List<Product> products = new List<Product>();

        public static ConfigurationBuilder Instance(IPurchasingModule module) => new ConfigurationBuilder();

        public void AddProduct(string id, ProductType type) => AddProduct(id, type, new IDs());

        // this store is Google Play's
        public void AddProduct(string id, ProductType type, IDs storeIDs)
        {
            string storeId = storeIDs.ids.TryGetValue(GooglePlay.Name, out string s) ? s : id;
            products.Add(new Product { definition = new ProductDefinition { id = id, storeSpecificId = storeId } });
        }
    }

    public class ProductDefinition
    {
        public string id, storeSpecificId;
    }

    public class Product
    {
        public ProductDefinition definition;
        public bool availableToPurchase = true;
        public bool hasReceipt;
    }

    public class ProductCollection
    {
        internal List<Product> all;
        public Product WithID(string id) => all.Find(p => p.definition.id == id);
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct;
    }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args);
        void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason);
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
    }

    public interface IStoreExtension { }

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
        public static bool approvedByTest;

        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            Store store = new Store(listener, builder.products);
            // OnInitialized runs before Initialize returns here, whereas Unity IAP reports the
            // result asynchronously.
            listener.OnInitialized(store, store);
        }
    }

    class Store : IStoreController, IExtensionProvider, IAppleExtensions
    {
        readonly IStoreListener listener;
        public ProductCollection products { get; }

        public Store(IStoreListener listener, List<Product> all)
        {
            this.listener = listener;
            products = new ProductCollection { all = all };
        }

        public void InitiatePurchase(Product product)
        {
            if (!UnityPurchasing.approvedByTest)
            {
                listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                return;
            }
            product.hasReceipt = true;
            // The listener hears the outcome before InitiatePurchase returns, unlike Unity IAP,
            // where the store answers later.
            listener.ProcessPurchase(new PurchaseEventArgs { purchasedProduct = product });
        }

        public T GetExtension<T>() where T : IStoreExtension => (T)(object)this;

        // the receipts are handed over again
        public void RestoreTransactions(Action<bool> callback)
        {
            foreach (Product p in products.all.FindAll(p => p.hasReceipt)) listener.ProcessPurchase(new PurchaseEventArgs { purchasedProduct = p });
            callback(true);
        }
    }
}

namespace UnityEngine.Purchasing.Security
{
    // receipt validation is not called: the namespace is here for Purchaser's using directive
    static class Receipts { }
}

// Stand-in for Unity IAP (UnityEngine.Purchasing): a billing service that answers unpaid - every purchase fails, restore finds nothing.
using System;
using System.Collections.Generic;
using UnityEngine.Purchasing.Extension;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable, Subscription }
    public enum PurchaseFailureReason { PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid, UserCancelled, PaymentDeclined, DuplicateTransaction, Unknown }
    public enum AppStore { NotSpecified, GooglePlay, AmazonAppStore, CloudMoolah, SamsungApps, XiaomiMiPay, MacAppStore, AppleAppStore, WinRT, TizenStore, FacebookStore, fake }
    public enum RestoreTransactionIDState { NoTransactionToRestore, RestoreSucceed, RestoreFailed, NotKnown }

    public class ProductDefinition
    {
        public ProductDefinition(string id, ProductType type) : this(id, id, type) { }
        public ProductDefinition(string id, string storeSpecificId, ProductType type) { this.id = id; this.storeSpecificId = storeSpecificId; this.type = type; }
        public string id { get; private set; }
        public string storeSpecificId { get; private set; }
        public ProductType type { get; private set; }
    }

    public class Product
    {
        internal Product(ProductDefinition definition) { this.definition = definition; }
        public ProductDefinition definition { get; private set; }
    }

    public interface IStoreExtension { }
    public interface IExtensionProvider { T GetExtension<T>() where T : IStoreExtension; }
    public interface IStoreController
    {
        void InitiatePurchase(string productId);
        void InitiatePurchase(Product product);
        void ConfirmPendingPurchase(Product product);
    }
    public interface IAppleExtensions : IStoreExtension { void RestoreTransactions(Action<bool> callback); }
    public interface IMicrosoftExtensions : IStoreExtension { void RestoreTransactions(); }
    public interface ISamsungAppsExtensions : IStoreExtension { void RestoreTransactions(Action<bool> callback); }
    public interface IMoolahExtension : IStoreExtension { void RestoreTransactionID(Action<RestoreTransactionIDState> result); }
    public interface IGooglePlayStoreExtensions : IStoreExtension { }

    public class StandardPurchasingModule : AbstractPurchasingModule
    {
        static StandardPurchasingModule instance;
        public static StandardPurchasingModule Instance() => instance ?? (instance = new StandardPurchasingModule());
        public static StandardPurchasingModule Instance(AppStore androidStore) { Instance().appStore = androidStore; return instance; }
        // A Google Play build on Android.
        public AppStore appStore { get; internal set; } = Application.platform == RuntimePlatform.Android ? AppStore.GooglePlay : AppStore.NotSpecified;
    }

    public class CodelessIAPStoreListener : IStoreController, IExtensionProvider,
        IAppleExtensions, IMicrosoftExtensions, ISamsungAppsExtensions, IMoolahExtension, IGooglePlayStoreExtensions
    {
        static CodelessIAPStoreListener instance;
        readonly Dictionary<string, Product> products = new Dictionary<string, Product>();
        internal readonly List<IAPButton> buttons = new List<IAPButton>();

        public static CodelessIAPStoreListener Instance => instance ?? (instance = new CodelessIAPStoreListener());
        public IStoreController StoreController => this;
        public IExtensionProvider ExtensionProvider => this;

        public Product GetProduct(string productID)
        {
            if (string.IsNullOrEmpty(productID)) return null;
            // Any non-empty id gets a Consumable product made on its first request, unlike Unity,
            // where GetProduct finds only catalog products and gives null for others.
            if (!products.TryGetValue(productID, out var p)) products[productID] = p = new Product(new ProductDefinition(productID, ProductType.Consumable));
            return p;
        }

        public void InitiatePurchase(string productId) => InitiatePurchase(GetProduct(productId));
        public void InitiatePurchase(Product product)
        {
            if (product == null) { Debug.LogWarning("Purchase of an unknown product"); return; }
            var id = product.definition.id;
            // Every purchase fails with PurchasingUnavailable, reported only through
            // onPurchaseFailed of registered IAPButtons with the same productId; no store is
            // asked, and with no matching button nothing is reported.
            foreach (var b in buttons.ToArray())
            {
                if (!b || b.productId != id) continue;
                Debug.Log("Purchase failed: " + id + " (" + PurchaseFailureReason.PurchasingUnavailable + ")");
                b.onPurchaseFailed.Invoke(product, PurchaseFailureReason.PurchasingUnavailable);
            }
        }
        /// <summary>
        /// Does nothing here, since no purchase is ever left pending.
        /// </summary>
        public void ConfirmPendingPurchase(Product product) { }

        public T GetExtension<T>() where T : IStoreExtension => this is T t ? t : default(T);
        // Restores: the store holds no purchases for this user; the call succeeds with nothing restored.
        public void RestoreTransactions(Action<bool> callback) { Debug.Log("Restore: nothing to restore"); callback?.Invoke(true); }
        public void RestoreTransactions() { Debug.Log("Restore: nothing to restore"); }
        public void RestoreTransactionID(Action<RestoreTransactionIDState> result) { Debug.Log("Restore: nothing to restore"); result?.Invoke(RestoreTransactionIDState.NoTransactionToRestore); }
    }
}

namespace UnityEngine.Purchasing.Extension
{
    public interface IPurchasingModule { }
    public abstract class AbstractPurchasingModule : IPurchasingModule { }
}

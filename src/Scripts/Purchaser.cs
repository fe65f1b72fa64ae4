/*
 * Sets up in-app purchasing for three products and reacts to the store's callbacks. Start calls
 * InitializePurchasing, which registers the products and passes this object to the store as its
 * listener; the store then calls OnInitialized or OnInitializeFailed. The controller and extension
 * provider received in OnInitialized are kept in static fields, so every Purchaser instance shares
 * one initialized store and later instances skip setup. Buying and restoring need that state. A
 * buy finishes asynchronously in ProcessPurchase or OnPurchaseFailed, and ownership of the
 * non-consumable is passed to MainosManager both when it is bought and when the store initializes.
 */
using System;
using UnityEngine;
using UnityEngine.Purchasing.Security;

public class Purchaser : MonoBehaviour, UnityEngine.Purchasing.IStoreListener
{
    public static string kProductIDConsumable = "consumable";
    public static string kProductIDNonConsumable = "pakoforever_remove_ads";
    public static string kProductIDSubscription = "subscription";

    // Apple App Store-specific product identifier for the subscription product.
    private static string kProductNameAppleSubscription =
                                    "com.unity3d.subscription.new";

    // Google Play Store-specific product identifier subscription product.
    private static string kProductNameGooglePlaySubscription =
                                    "com.unity3d.subscription.original";

    /// <summary>
    /// Static, so the store set up by one instance is available to any other instance and across
    /// scene loads; null until OnInitialized runs.
    /// </summary>
    private static UnityEngine.Purchasing.IStoreController m_StoreController;
    private static UnityEngine.Purchasing.IExtensionProvider m_StoreExtensionProvider;

    static Action<bool> onRestoreFinished;

    void Start() {
        // Only the controller is tested here, while IsInitialized also requires the extension
        // provider.
        if (m_StoreController == null) {
            InitializePurchasing();
        }
    }

    public void InitializePurchasing() {
        if (IsInitialized()) {
            return;
        }

        var builder = UnityEngine.Purchasing.ConfigurationBuilder.Instance(UnityEngine.Purchasing.StandardPurchasingModule.Instance());

        // Add a product to sell / restore by way of its identifier, associating the general identifier
        // with its store-specific identifiers.
        builder.AddProduct(kProductIDConsumable, UnityEngine.Purchasing.ProductType.Consumable);
        builder.AddProduct(kProductIDNonConsumable, UnityEngine.Purchasing.ProductType.NonConsumable);
        // Add the subscription product with its store-specific identifiers.
        builder.AddProduct(kProductIDSubscription, UnityEngine.Purchasing.ProductType.Subscription, new UnityEngine.Purchasing.IDs() {
			{ kProductNameAppleSubscription, UnityEngine.Purchasing.AppleAppStore.Name },
			{ kProductNameGooglePlaySubscription, UnityEngine.Purchasing.GooglePlay.Name },});
        // Initialization is asynchronous, so nothing can be bought until the store calls
        // OnInitialized on this object.
        UnityEngine.Purchasing.UnityPurchasing.Initialize(this, builder);
    }

    private bool IsInitialized() {
        return m_StoreController != null && m_StoreExtensionProvider != null;
    }

    public void BuyConsumable() {
        BuyProductID(kProductIDConsumable);
    }

    public void BuyNonConsumable() {
        BuyProductID(kProductIDNonConsumable);
    }

    public void BuySubscription() {
        BuyProductID(kProductIDSubscription);
    }

    /// <summary>
    /// Looks up the product in the store's catalogue by its general ID. A missing product, or one
    /// the store marks unavailable, is only logged. InitiatePurchase returns at once, and the
    /// outcome arrives later in ProcessPurchase or OnPurchaseFailed.
    /// </summary>
    private void BuyProductID(string productId) {
        if (IsInitialized()) {
            UnityEngine.Purchasing.Product product = m_StoreController.products.WithID(productId);

            if (product != null && product.availableToPurchase) {
                Debug.Log(string.Format("Purchasing product asychronously: '{0}'", product.definition.id));
                m_StoreController.InitiatePurchase(product);
            }
            else {
                Debug.Log("BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
            }
        }
        else {
            Debug.Log("BuyProductID FAIL. Not initialized.");
        }
    }

    public void RestorePurchases() {
        if (!IsInitialized()) {
            Debug.Log("RestorePurchases FAIL. Not initialized.");
            return;
        }

        // Restoring is attempted only on iPhone and macOS players, through the Apple extension;
        // every other platform just logs.
        if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.OSXPlayer) {
            Debug.Log("RestorePurchases started ...");

            var apple = m_StoreExtensionProvider.GetExtension<UnityEngine.Purchasing.IAppleExtensions>();

            // Restored items are delivered again through ProcessPurchase, so this callback only
            // logs whether the request succeeded.
            apple.RestoreTransactions((bool result) => {
                Debug.Log("RestorePurchases continuing: " + result + ". If no further messages, no purchases available to restore.");
            });
        } else {
            Debug.Log("RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);
        }
    }

    public void OnInitialized(UnityEngine.Purchasing.IStoreController controller, UnityEngine.Purchasing.IExtensionProvider extensions) {
        Debug.Log("OnInitialized: PASS");
        m_StoreController = controller;
        m_StoreExtensionProvider = extensions;
        // Runs as soon as the store is ready, so a non-consumable bought earlier (one that carries
        // a receipt) takes effect without a new purchase.
        RemoveAdsCheck();
    }

    /// <summary>
    /// Reads m_StoreController directly, so it must not run before OnInitialized has stored the
    /// controller.
    /// </summary>
    public void RemoveAdsCheck () {
        bool removeAdsBought = false;
        var product = m_StoreController.products.WithID(kProductIDNonConsumable);
        if (product != null) {
            if (product.hasReceipt) {
                removeAdsBought = true;
                if (MainosManager.Instance != null) {
                    MainosManager.Instance.MakePurchase ();
                }
            }
        }
        Debug.Log("removeAdsBought: " + removeAdsBought);
    } // RemoveAdsCheck ()

    public void OnInitializeFailed(UnityEngine.Purchasing.InitializationFailureReason error) {
        Debug.Log("OnInitializeFailed InitializationFailureReason:" + error);
    }

    /// <summary>
    /// Identifies the product by an ordinal, case-sensitive comparison of its general ID. Only the
    /// non-consumable triggers a game effect; the other two are only logged. Every branch,
    /// including an unrecognized ID, returns Complete, which tells the store the transaction needs
    /// no further processing.
    /// </summary>
    public UnityEngine.Purchasing.PurchaseProcessingResult ProcessPurchase(UnityEngine.Purchasing.PurchaseEventArgs args) {
        if (String.Equals(args.purchasedProduct.definition.id, kProductIDConsumable, StringComparison.Ordinal)) {
            Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
        } else if (String.Equals(args.purchasedProduct.definition.id, kProductIDNonConsumable, StringComparison.Ordinal)) {
            Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
            // If MainosManager has no instance yet, the purchase has no effect here.
            if (MainosManager.Instance != null) {
                MainosManager.Instance.MakePurchase ();
            }
        } else if (String.Equals(args.purchasedProduct.definition.id, kProductIDSubscription, StringComparison.Ordinal)) {
            Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
        } else {
            Debug.Log(string.Format("ProcessPurchase: FAIL. Unrecognized product: '{0}'", args.purchasedProduct.definition.id));
        }
        return UnityEngine.Purchasing.PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(UnityEngine.Purchasing.Product product, UnityEngine.Purchasing.PurchaseFailureReason failureReason) {
        // Logs the store-specific ID, which for the subscription differs from store to store.
        Debug.Log(string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}", product.definition.storeSpecificId, failureReason));
    }
}

/*
 * Wraps Unity IAP to sell one non-consumable full-version upgrade, fetch its localized price and,
 * on Apple platforms, restore earlier purchases. Init stores the game and starts store set-up,
 * which runs asynchronously. OnInitialized fills the static controller and extension provider,
 * while OnInitializeFailed records a reason that makes later requests retry set-up. Each public
 * request saves its caller's callback in a field and starts a coroutine that waits up to thirty
 * seconds for set-up before acting. Purchase outcomes come back through ProcessPurchase or
 * OnPurchaseFailed, which mark the game as upgraded or report the failure through the saved
 * purchase callback.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Purchasing;
using Fabric.Crashlytics;

public class InAppPurchaseUtil : MonoBehaviour, IStoreListener
{
    /// <summary>
    /// Store-independent product id; both per-store ids below map to it, so lookups and
    /// ProcessPurchase compare against this value.
    /// </summary>
    private static string PRODUCT_ID_FULL_UPGRADE = "full_upgrade";
    private static string PRODUCT_NAME_APPLE_FULL_UPGRADE = "com.cyredor.faceoff.purchasing.full";
    private static string PRODUCT_NAME_GOOGLE_PLAY_FULL_UPGRADE = "com.cyredor.faceoff.purchasing.full";
    private static string PRODUCT_COST_FULL_UPGRADE = "$ 4.99";

    /// <summary>
    /// Static, so set-up finished by one instance is seen by every instance; IsInitialized requires
    /// both this and the extension provider.
    /// </summary>
    private static IStoreController m_StoreController; // The Unity Purchasing system.
    private static IExtensionProvider m_StoreExtensionProvider; // The store-specific Purchasing subsystems.

    private FaceOffGame game;
    /// <summary>
    /// Only one price request and one purchase request are tracked: a new call replaces the
    /// previous callback, and a late store reply goes to whichever callback was set last.
    /// </summary>
    private PriceReturned priceCallback;
    private PurchaseResponse purchaseCallback;

    public delegate void PurchaseResponse(bool success, string productId, string failureReason);

    public delegate void PriceReturned(string price);

    /// <summary>
    /// Empty while no set-up failure is pending; otherwise holds the last
    /// InitializationFailureReason text, which makes the coroutines restart set-up and is appended
    /// to the store-unavailable message.
    /// </summary>
    private string initFailureReason = string.Empty;

    /// <summary>
    /// Must run before any purchase completes, since ProcessPurchase calls into the stored game.
    /// </summary>
    public void Init(FaceOffGame game)
    {
        this.game = game;
        InitializePurchasing();
    }


    public void InitializePurchasing()
    {
        // If we have already connected to Purchasing ...
        if (IsInitialized())
        {
            // ... we are done here.
            return;
        }

        // Create a builder, first passing in a suite of Unity provided stores.
        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());


        // Both store-specific ids map to the one general id, so the controller exposes the upgrade
        // under PRODUCT_ID_FULL_UPGRADE on either store.
        var idName = new IDs();
        idName.Add(PRODUCT_NAME_APPLE_FULL_UPGRADE, AppleAppStore.Name);
        idName.Add(PRODUCT_NAME_GOOGLE_PLAY_FULL_UPGRADE, GooglePlay.Name);

        builder.AddProduct(PRODUCT_ID_FULL_UPGRADE, ProductType.NonConsumable, idName);

        // Kick off the remainder of the set-up with an asynchrounous call, passing the configuration 
        // and this class' instance. Expect a response either in OnInitialized or OnInitializeFailed.
        UnityPurchasing.Initialize(this, builder);
    }

    private bool IsInitialized()
    {
        return m_StoreController != null && m_StoreExtensionProvider != null;
    }


    /// <summary>
    /// The response is kept for ProcessPurchase or OnPurchaseFailed to call later; it is not
    /// invoked here.
    /// </summary>
    public void BuyFullVersion(PurchaseResponse response)
    {
        AnalyticsUtil.TrackInitFullPurchase();
        purchaseCallback = response;
        StartCoroutine(BuyProductID(PRODUCT_ID_FULL_UPGRADE)); 
    }

    public void RestorePurchases(PurchaseResponse response)
    {
        // Restoring relies on the Apple extension, so other platforms only log and the response is
        // never invoked.
        if (Application.platform == RuntimePlatform.IPhonePlayer ||
            Application.platform == RuntimePlatform.OSXPlayer)
        {
            AnalyticsUtil.TrackInitFullPurchase();
            purchaseCallback = response;
            StartCoroutine(RestoreStorePurchases());
        }
        else
        {
            Debug.Log("RestorePurchases SKIP. Not supported on this platform. Current = " + Application.platform);
        }
    }

    /// <summary>
    /// The callback later receives either the store's localized price string or the text ERR.
    /// </summary>
    public void GetFullVersionPrice(PriceReturned callback)
    {
        priceCallback = callback;
        StartCoroutine(GetProductPrice(PRODUCT_ID_FULL_UPGRADE)); 
    }

    public IEnumerator BuyProductID(string productId)
    {
        // A recorded failure means the last set-up attempt has ended, so set-up is started again;
        // otherwise the wait below could only time out.
        if(initFailureReason != string.Empty)
        {
            InitializePurchasing();
        }

        // Polls every five seconds, at most six times: a store that becomes ready within about
        // thirty seconds is used, and after that the request fails.
        int attempts = 0;
        while(!IsInitialized() && attempts < 6)
        {
            yield return new WaitForSeconds(5);
            attempts++;
        }

        if (!IsInitialized())
        {
            Debug.Log("Unable To Initialize store");
            // Goes through the normal failure path with no product, so the caller gets an empty id
            // and the store-unavailable message, plus the set-up error if one was recorded.
            OnPurchaseFailed(null, PurchaseFailureReason.PurchasingUnavailable);
        }
        else
        {
            try
            {
                // Lookup the product. May be null.
                var product = m_StoreController.products.WithID(productId);

                // If the look up found a product for this device's store, purchase it.
                if (product != null && product.availableToPurchase)
                {
                    Debug.Log(string.Format("Purchasing product asychronously: '{0}'", product.definition.id));
                    // The result arrives later through ProcessPurchase or OnPurchaseFailed, not
                    // here.
                    m_StoreController.InitiatePurchase(product);
                }
                else
                {
                    AnalyticsUtil.TrackFailFullPurchase();
                    Debug.Log("BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
                    // The caller receives success false with the product-unavailable message.
                    OnPurchaseFailed(null, PurchaseFailureReason.ProductUnavailable);
                }
            }
            // Otherwise ...
            catch (System.Exception e)
            {
                // ... report the unexpected exception.
                AnalyticsUtil.TrackFailFullPurchase();
                Debug.Log("BuyProductID: FAIL. Exception during purchase. " + e);
                OnPurchaseFailed(null, PurchaseFailureReason.PurchasingUnavailable);
            }
        }
    }


    public IEnumerator GetProductPrice(string productId)
    {
        // Same set-up retry and thirty-second wait as BuyProductID.
        if(initFailureReason != string.Empty)
        {
            InitializePurchasing();
        }

        int attempts = 0;
        while(!IsInitialized() && attempts < 6)
        {
            yield return new WaitForSeconds(5);
            attempts++;
        }

        if (!IsInitialized())
        {
            Debug.Log("Unable To Initialize store");
            // Unlike purchaseCallback, priceCallback is invoked without a null check, so a
            // callback must have been passed in.
            priceCallback("ERR");
        }
        else
        {
            try
            {
                // Lookup the product. May be null.
                var product = m_StoreController.products.WithID(productId);

                // If the look up found a product for this device's store, report its price.
                if (product != null && product.availableToPurchase)
                {
                    Debug.Log(string.Format("Getting Product Price: '{0}'", product.metadata.localizedPriceString));
                    priceCallback(product.metadata.localizedPriceString);
                }
                else
                {
                    Debug.Log("GetProductPrice: FAIL. Either is not found or is not available for purchase");
                    priceCallback("ERR");
                }
            }
            // Otherwise ...
            catch (System.Exception e)
            {
                // ... report the unexpected exception.
                Debug.Log("GetProductPrice: FAIL. Exception during purchase. " + e);
                priceCallback("ERR");
            }
        }
    }

    public IEnumerator RestoreStorePurchases()
    {
        if(initFailureReason != string.Empty)
        {
            InitializePurchasing();
        }

        int attempts = 0;
        while(!IsInitialized() && attempts < 6)
        {
            yield return new WaitForSeconds(5);
            attempts++;
        }

        if (!IsInitialized())
        {
            Debug.Log("Unable To Initialize store");
            // A set-up timeout reaches the caller as a purchase failure with the store-unavailable
            // message.
            OnPurchaseFailed(null, PurchaseFailureReason.PurchasingUnavailable);
        }
        else
        {
            // Restored products arrive one by one through ProcessPurchase, which invokes the saved
            // response with success; if nothing is restored or an exception is only logged, the
            // response is not called.
            try
            {
                Debug.Log("RestoreStorePurchases started ...");

                // Fetch the Apple store-specific subsystem.
                var apple = m_StoreExtensionProvider.GetExtension<IAppleExtensions>();

                // Begin the asynchronous process of restoring purchases. Expect a confirmation response in 
                // the Action<bool> below, and ProcessPurchase if there are previously purchased products to restore.
                apple.RestoreTransactions((result) => {
                    // The flag only reports whether the restore request finished; it is logged and
                    // not passed to the caller.
                    Debug.Log("RestorePurchases continuing: " + result + ". If no further messages, no purchases available to restore.");
                });
            }
            // Otherwise ...
            catch (System.Exception e)
            {
                // ... report the unexpected exception.
                Debug.Log("RestoreStorePurchases: FAIL. Exception during restore. " + e);
            }
        }
    }

    /// <summary>
    /// Turns a failure reason into the localized text handed to the purchase callback.
    /// </summary>
    public string GetFailureString(PurchaseFailureReason failureReason)
    {
        switch (failureReason)
        {
            case PurchaseFailureReason.PurchasingUnavailable:
                {
                    // Example: after OnInitializeFailed with NoProductsAvailable, the text is the
                    // localized message followed by [Error: NoProductsAvailable].
                    string error = StringUtil.Instance.GetString("purchase_error_store_unavailable");
                    if (initFailureReason != string.Empty)
                    {
                        error += string.Format("[Error: {0}]", initFailureReason);
                    }
                    return error;
                }

            case PurchaseFailureReason.ExistingPurchasePending:
                return StringUtil.Instance.GetString("purchase_error_pending");

            case PurchaseFailureReason.ProductUnavailable:
                return StringUtil.Instance.GetString("purchase_error_product_unavailable");

            case PurchaseFailureReason.UserCancelled:
                // Cancelling yields no message to show: the caller receives success false with an
                // empty string.
                return string.Empty;

            case PurchaseFailureReason.SignatureInvalid:
            case PurchaseFailureReason.PaymentDeclined:
            case PurchaseFailureReason.DuplicateTransaction:
            // Any reason not listed above also falls back to the general message.
            default:
                return StringUtil.Instance.GetString("purchase_error_general");
        }
    }

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        Debug.Log("OnInitialized: PASS");
        // Clearing the reason stops the coroutines from restarting set-up and removes the suffix
        // from store-unavailable messages.
        initFailureReason = string.Empty;
        // Purchasing has succeeded initializing. Collect our Purchasing references.
        m_StoreController = controller;
        m_StoreExtensionProvider = extensions;
    }


    public void OnInitializeFailed(InitializationFailureReason error)
    {
        Debug.Log("OnInitializeFailed InitializationFailureReason:" + error);
        AnalyticsUtil.TrackPurchaseInitFailed();

        Crashlytics.RecordCustomException("InAppPurchaseUtil.OnInitializeFailed", error.ToString(), string.Empty);

        // Recorded so the next request starts set-up again rather than only waiting.
        initFailureReason = error.ToString();
    }

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        // Ordinal comparison against the general id, which both store-specific ids were mapped to.
        if (string.Equals(args.purchasedProduct.definition.id, PRODUCT_ID_FULL_UPGRADE, System.StringComparison.Ordinal))
        {
            Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));

            AnalyticsUtil.TrackCompleteFullPurchase();
            // Restored purchases take this path too, so restoring on Apple also unlocks the full
            // version.
            game.SetFullVersionPurchased(true);
        }
        else
        {
            Debug.Log(string.Format("ProcessPurchase: FAIL. Unrecognized product: '{0}'", args.purchasedProduct.definition.id));
        }

        // The callback gets success true whatever product id arrived.
        if (purchaseCallback != null)
            purchaseCallback(true, args.purchasedProduct.definition.id, string.Empty);

        // Complete tells Unity IAP the purchase is finished, so it is not delivered again on later
        // start-ups.
        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        AnalyticsUtil.TrackFailFullPurchase();
        // The coroutines pass a null product, so both ids fall back to empty strings.
        string storeSpecificId = product != null ? product.definition.storeSpecificId : string.Empty;
        Debug.Log(string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}", storeSpecificId, failureReason));
        string id = product != null ? product.definition.id : string.Empty;
        if (purchaseCallback != null)
            purchaseCallback(false, id, GetFailureString(failureReason));
    }
}

using System;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Security;
using System.Collections.Generic;


public class PurchaserIAP : MonoBehaviour, IStoreListener
{
    private static string kProductIDDonation1 = "com.dralenia.vikingvillage.tip.1";
    private static string kProductIDDonation2 = "com.dralenia.vikingvillage.tip.2";
    private static string kProductIDDonation3 = "com.dralenia.vikingvillage.tip.3";
    private static string kProductIDDonation4 = "com.dralenia.vikingvillage.tip.4";

    public static string kProductIdUnlockFullGame = "unlock.full.game";
    public static string kProductIdUnlockPlayerKing = "com.dralenia.vikingvillage.unlock.player.king";
    public static string kProductIdUnlockPlayerWizard = "com.dralenia.vikingvillage.unlock.player.wizard";

    public static string kProductIDSubscription = "subscription";

    // Apple App Store-specific product identifier for the subscription product.
    // iOS app搜索IAP ID的时候, 是以此为关键词
    private static string kProductNameAppleSubscription = "com.unity3d.subscription.new";

    // Google Play Store-specific product identifier subscription product.
    private static string kProductNameGooglePlaySubscription = "com.unity3d.subscription.original";


    private static IStoreController m_StoreController;          // Reference to the Purchasing system.
    private static IExtensionProvider m_StoreExtensionProvider; // Reference to store-specific Purchasing subsystems.

    private HashSet<string> productConsumableSet;

    private Dictionary<int, string> productConsumableDict;


    #region MonoBehaviour function


    void Awake()
    {
        if (productConsumableSet == null)
        {
            productConsumableSet = new HashSet<string>();

            // donation
            productConsumableSet.Add(kProductIDDonation1);
            productConsumableSet.Add(kProductIDDonation2);
            productConsumableSet.Add(kProductIDDonation3);
            productConsumableSet.Add(kProductIDDonation4);
        }

        if (productConsumableDict == null)
        {
            productConsumableDict = new Dictionary<int, string>();

            // donation
            productConsumableDict.Add(1, kProductIDDonation1);
            productConsumableDict.Add(2, kProductIDDonation2);
            productConsumableDict.Add(3, kProductIDDonation3);
            productConsumableDict.Add(4, kProductIDDonation4);
        }
    }


    void Start()
    {
        // If we haven't set up the Unity Purchasing reference
        if (m_StoreController == null)
        {
            // Begin to configure our connection to Purchasing
            InitializePurchasing();
        }

        Debug.Log(string.Format("IAP: {0}", kProductIdUnlockPlayerKing));
    }


    #endregion


    #region IAP API


    public void InitializePurchasing()
    {
        if (IsInitialized())
        {
            return;
        }

        // Create a builder, first passing in a suite of Unity provided stores.
        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

        // Add a product to sell / restore by way of its identifier, associating the
        // general identifier with its store-specific identifiers.
        builder.AddProduct(kProductIDDonation1, ProductType.Consumable);
        builder.AddProduct(kProductIDDonation2, ProductType.Consumable);
        builder.AddProduct(kProductIDDonation3, ProductType.Consumable);
        builder.AddProduct(kProductIDDonation4, ProductType.Consumable);

        // If we're in the free version, add the IAPs for it
        if (DebugEngine.Instance.IsFreeVersion)
        {
            builder.AddProduct(kProductIdUnlockPlayerKing, ProductType.NonConsumable);
            builder.AddProduct(kProductIdUnlockPlayerWizard, ProductType.NonConsumable);
            builder.AddProduct(kProductIdUnlockFullGame, ProductType.NonConsumable);
        }

        // Kick off the remainder of the set-up with an asynchrounous call, passing the configuration
        // and this class's instance. Expect a response either in OnInitialized or OnInitializeFailed.

        // NOTE: 这个函数所需时间挺长, 放在启动流程就可以了, 不建议放在IAP界面弹出的时候才做
        UnityPurchasing.Initialize(this, builder);
    }


    private bool IsInitialized()
    {
        // Only say we are initialized if both the Purchasing references are set.
        return m_StoreController != null && m_StoreExtensionProvider != null;
    }


    public void BuyConsumable(int consumableNum)
    {
        if (productConsumableDict.ContainsKey(consumableNum))
        {
            BuyProductID(productConsumableDict[consumableNum]);
        }
        else
        {
            Debug.LogErrorFormat("找不到消耗品: {0}", consumableNum);
        }
    }


    public string GetIAPConsumablePrice(int consumableNum)
    {
        if (productConsumableDict.ContainsKey(consumableNum))
        {
            return GetPriceStringHelper(productConsumableDict[consumableNum]);
        }
        else
        {
            Debug.LogErrorFormat("找不到消耗品: {0}", consumableNum);
        }

        return string.Empty;
    }
    

    public void BuyFullGame()
    {
        BuyProductID(kProductIdUnlockFullGame);
    }
    

    public bool BuyIAPNonConsumable(string iapType)
    {
        string productId = GetProductIdForIAPType(iapType);
        if (!string.IsNullOrEmpty(productId))
        {
            BuyProductID(productId);
        }
        else
        {
            return false;
        }

        return true;
    }

    private string GetProductIdForIAPType(string iapType)
    {
        string productId = null;
        switch (iapType)
        {
            case "Player_King":
            {
                productId = kProductIdUnlockPlayerKing;
                break;
            }
            case "Player_Wizard":
            {
                productId = kProductIdUnlockPlayerWizard;
                break;
            }
        }

        return productId;
    }
    

    public void BuySubscription()
    {
        BuyProductID(kProductIDSubscription);
    }


    private void SendPurchaseInProgress()
    {
        if (Context.Me != null && Context.Me.EventManager != null)
        {
            Context.Me.EventManager.SendEvent(EventId.IAPPurchaseInProgress);
        }
    }


    private void SendPurchaseSuccess(bool success)
    {
        if (Context.Me != null && Context.Me.EventManager != null)
        {
            Context.Me.EventManager.SendEvent(EventId.IAPPurchaseSuccess, success);
        }
    }


    public string GetPriceStringForGameUnlock()
    {
        return GetPriceStringHelper(kProductIdUnlockFullGame);
    }


    public string GetPriceStringForNonConsumable(string iapType)
    {
        return GetPriceStringHelper(GetProductIdForIAPType(iapType));
    }

    
    private string GetPriceStringHelper(string productId)
    {
        string priceString = string.Empty;
        if (IsInitialized())
        {
            Product product = m_StoreController.products.WithID(productId);
            if (product != null && product.availableToPurchase)
            {
                priceString = product.metadata.localizedPriceString;
            }
        }

        return priceString;
    }
    

    void BuyProductID(string productId)
    {
        // If Purchasing has been initialized ...
        if (IsInitialized())
        {
            // ... look up the Product reference with the general product identifier and the Purchasing 
            // system's products collection.
            Product product = m_StoreController.products.WithID(productId);

            // If the look up found a product for this device's store and that product is ready to be sold ... 
            if (product != null && product.availableToPurchase)
            {
                Debug.Log(string.Format("Purchasing product asychronously: '{0}'", product.definition.id));
                // ... buy the product. Expect a response either through ProcessPurchase or OnPurchaseFailed 
                // asynchronously.
                m_StoreController.InitiatePurchase(product);
                SendPurchaseInProgress();
            }
                // Otherwise ...
            else
            {
                // ... report the product look-up failure situation  
                Debug.LogErrorFormat("BuyProductID: FAIL. Not purchasing product, either is not found: {0} or is not available for purchase: {1}", product == null, (product != null && product.availableToPurchase));
                SendPurchaseSuccess(false);
            }
        }
        // Otherwise ...
        else
        {
            // ... report the fact Purchasing has not succeeded initializing yet. Consider waiting longer or 
            // retrying initiailization.
            Debug.Log("BuyProductID FAIL. Not initialized.");
            SendPurchaseSuccess(false);
        }
    }


    // Restore purchases previously made by this customer. Some platforms automatically restore purchases, like Google. 
    // Apple currently requires explicit purchase restoration for IAP, conditionally displaying a password prompt.
    public void RestorePurchases()
    {
        // If Purchasing has not yet been set up ...
        if (!IsInitialized())
        {
            // ... report the situation and stop restoring. Consider either waiting longer, or retrying initialization.
            Debug.Log("RestorePurchases FAIL. Not initialized.");
            return;
        }

        // If we are running on an Apple device ... 
        if (Application.platform == RuntimePlatform.IPhonePlayer ||
            Application.platform == RuntimePlatform.OSXPlayer)
        {
            // ... begin restoring purchases
            Debug.Log("RestorePurchases started ...");

            // Fetch the Apple store-specific subsystem.
            IAppleExtensions apple = m_StoreExtensionProvider.GetExtension<IAppleExtensions>();

            // Begin the asynchronous process of restoring purchases. Expect a confirmation response in 
            // the Action<bool> below, and ProcessPurchase if there are previously purchased products to restore.
            apple.RestoreTransactions((result) =>
            {
                // The first phase of restoration. If no more responses are received on ProcessPurchase then 
                // no purchases are available to be restored.
                Debug.Log("继续恢复购买: " + result + ". 如果没有进一步的消息，就无法恢复可用的购买.");
            });
        }
        // Otherwise ...
        else
        {
            // We are not running on an Apple device. No work is necessary to restore purchases.
            Debug.Log("RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);
        }
    }


    #endregion


    #region IStoreListener


    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        // Purchasing has succeeded initializing. Collect our Purchasing references.
        Debug.Log("OnInitialized: PASS");

        // Overall Purchasing system, configured with products for this application.
        m_StoreController = controller;
        // Store specific subsystem, for accessing device-specific store features.
        m_StoreExtensionProvider = extensions;
    }


    public void OnInitializeFailed(InitializationFailureReason error)
    {
        // Purchasing set-up has not succeeded. Check error for reason. Consider sharing this reason with the user.
        Debug.Log("OnInitializeFailed InitializationFailureReason:" + error);
    }


    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        bool validPurchase = true;

        if (Application.platform == RuntimePlatform.IPhonePlayer ||
            Application.platform == RuntimePlatform.Android)
        {
            if (ProcessPurchaseWithValidation(args, args.purchasedProduct.definition.id))
            {
                Context.Me.EventManager.SendEvent(EventId.ShowDebugText, string.Format("Purchased IAP successfully: {0}!", args.purchasedProduct.definition.id));
            }
            else
            {
                validPurchase = false;
                Context.Me.EventManager.SendEvent(EventId.ShowDebugText, string.Format("Purchased IAP failed: {0}!", args.purchasedProduct.definition.id));
            }
        }

        if (!validPurchase)
        {
            SendPurchaseSuccess(false);
            return PurchaseProcessingResult.Complete;
        }

        if (productConsumableSet.Contains(args.purchasedProduct.definition.id))
        {
            Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
            // 提示ResourceManager等发奖
            Context.Me.EventManager.SendEvent(EventId.IAPConsumablePurchased, args.purchasedProduct.definition.id);
            Context.Me.EventManager.SendEvent(EventId.ShowDebugText, string.Format("Purchased {0}", args.purchasedProduct.definition.id));
        }
        else if (String.Equals(args.purchasedProduct.definition.id, kProductIdUnlockFullGame, StringComparison.Ordinal))
        {
            // Do something to unlock a full game
            DebugEngine.Instance.UnlockFreeVersion();
            Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
        }
        else if (String.Equals(args.purchasedProduct.definition.id, kProductIdUnlockPlayerKing, StringComparison.Ordinal))
        {
            DebugEngine.Instance.UnlockIAPNonConsumable("Player_King");
        }
        else if (String.Equals(args.purchasedProduct.definition.id, kProductIdUnlockPlayerWizard, StringComparison.Ordinal))
        {
            DebugEngine.Instance.UnlockIAPNonConsumable("Player_Wizard");
        }
        else if (String.Equals(args.purchasedProduct.definition.id, kProductIDSubscription, StringComparison.Ordinal))
        {
            Debug.Log(string.Format("购买流程:通过。产品: '{0}'", args.purchasedProduct.definition.id));
        }
        else
        {
            Debug.Log(string.Format("ProcessPurchase: FAIL. Unrecognized product: '{0}'", args.purchasedProduct.definition.id));
        }

        SendPurchaseSuccess(true);

        // Return a flag indicating wither this product has completely been received, or if the application needs 
        // to be reminded of this purchase at next app launch. Use PurchaseProcessingResult.Pending when still 
        // saving purchased products to the cloud, and when that save is delayed. 
        return PurchaseProcessingResult.Complete;
    }


    public bool ProcessPurchaseWithValidation(PurchaseEventArgs e, string productId)
    {
        bool validPurchase = false;

#if UNITY_IOS || UNITY_ANDROID
        if (Application.platform == RuntimePlatform.IPhonePlayer ||
            Application.platform == RuntimePlatform.Android)
        {
            var validator = new CrossPlatformValidator(GooglePlayTangle.Data(),
                AppleTangle.Data(), Application.identifier);
            try
            {
                // On Google Play, result has a single product ID.
                // On Apple stores, receipts contain multiple products.
                var result = validator.Validate(e.purchasedProduct.receipt);
                // For informational purposes, we list the receipt(s)
                Debug.Log("Receipt is valid. Contents:");
                foreach (IPurchaseReceipt productReceipt in result)
                {
                    Debug.Log(productReceipt.productID);
                    Debug.Log(productReceipt.purchaseDate);
                    Debug.Log(productReceipt.transactionID);

                    if (productReceipt.productID == productId)
                    {
                        validPurchase = true;
                        break;
                    }
                }
            }
            catch (IAPSecurityException)
            {
                Debug.Log("Invalid receipt, not unlocking content");
                validPurchase = false;
            }
        }
#endif

        return validPurchase;
    }
    

    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        // A product purchase attempt did not succeed. Check failureReason for more detail. Consider sharing 
        // this reason with the user to guide their troubleshooting actions.
        Debug.Log(String.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}",
            product.definition.storeSpecificId, failureReason));
        SendPurchaseSuccess(false);
    }


    #endregion
}

/*
 * Sells in-app products through Unity IAP and stores what was bought in PlayerPrefs. Awake
 * registers the no-ads product and starts initialization. OnInitialized keeps the store controller
 * and Apple extensions and raises Initialized. A purchase starts in PurchaseShopItem, which sets
 * the in-progress flag, and ends in ProcessPurchase or OnPurchaseFailed, which clear it. A
 * successful purchase records its product ID, and for no-ads it also sets a separate flag and
 * raises NoAdsPurchased.
 */
using System;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Purchasing;
using Utilities;

public class ShopManager : MonoBehaviour, IStoreListener
{
    public static event Action NoAdsPurchased;
    public static event Action Initialized;
    
    [SerializeField, FoldoutGroup("Settings")] private ShopItem noAds;
    
    private IStoreController storeController;
    private IAppleExtensions appleExtensions;

    public bool IsInitialized { get; private set; }
    public bool IsPurchaseInProgress { get; private set; }
    /// <summary>
    /// Restoring is offered only on the iPhone player; on every other platform RestorePurchases
    /// does nothing after its connectivity check.
    /// </summary>
    public bool IsRestorePurchasesAllowed => Application.platform == RuntimePlatform.IPhonePlayer;
    
    public static bool IsShopItemPurchased(string shopItemID)
    {
        // The key is the store product ID, which differs per platform, so a purchase is found only
        // under the ID of the platform that recorded it.
        return PlayerPrefs.GetInt(shopItemID, 0) == 1;
    }
    
    public static bool IsNoAdsPurchased
    {
        // The key is missing until a purchase or a debug call writes it, and the default of 0
        // reads as false.
        get => PlayerPrefs.GetInt(nameof(IsNoAdsPurchased)) != 0;
        private set => PlayerPrefs.SetInt(nameof(IsNoAdsPurchased), value ? 1 : 0);
    }

    private void Awake()
    {
        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance())
            .AddProduct(noAds.ShopItemID, noAds.ProductType);
        UnityPurchasing.Initialize(this, builder);
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason reason)
    {
        ToastPlugin.ToastHelper.ShowToast("Purchase error: " + reason.ToString().AddSpaces() + ".", true);

        IsPurchaseInProgress = false;
    }

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        storeController = controller;
        appleExtensions = extensions.GetExtension<IAppleExtensions>();
        IsInitialized = true;
        
        Initialized?.Invoke();
    }
    
    private static void SetShopItemPurchase(string shopItemID)
    {
        PlayerPrefs.SetInt(shopItemID, 1);
    }

    public void OnInitializeFailed(InitializationFailureReason reason)
    {
        Debug.Log($"[{nameof(ShopManager)} - {nameof(OnInitializeFailed)}] Reason: {reason}.");
    }

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        // Runs for every product the store delivers, so the same path records items and clears the
        // in-progress flag.
        IsPurchaseInProgress = false;

        var id = args.purchasedProduct.definition.id; 
        SetShopItemPurchase(id);
        
        if (id == noAds.ShopItemID)
        {
            IsNoAdsPurchased = true;
            AnalyticsController.LogEvent("No ADS Purchased");
            NoAdsPurchased?.Invoke();
        }
        
        // Complete tells the store that the product has been delivered, so it is not handed over
        // again.
        return PurchaseProcessingResult.Complete;
    }

    /// <summary>
    /// Changes only the no-ads flag and not the per-item key, and raises the event only when the
    /// flag is set to true.
    /// </summary>
    public static void DebugChangeNoAdsStatus(bool purchase)
    {
        IsNoAdsPurchased = purchase;
        if (purchase)
        {
            NoAdsPurchased?.Invoke();
        }
    }

    public void PurchaseNoAds()
    {
        PurchaseShopItem(noAds.ShopItemID);
    }
    
    public void PurchaseShopItem(string shopItemID)
    {
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            ToastPlugin.ToastHelper.ShowToast("Internet connection unavailable.", false);
            return;
        }
        
        // While another purchase is pending or the store is not ready, the request is dropped
        // without any message.
        if (!IsInitialized || IsPurchaseInProgress)
        {
            return;
        }
        
        IsPurchaseInProgress = true;
        
        storeController.InitiatePurchase(shopItemID);
    }

    public void RestorePurchases()
    {
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            ToastPlugin.ToastHelper.ShowToast("Internet connection unavailable.", false);
            return;
        }
        
        if (IsRestorePurchasesAllowed)
        {
            appleExtensions?.RestoreTransactions(success =>
            {
                ToastPlugin.ToastHelper.ShowToast(success ? "Purchases restored." : "Purchases restoration error.", false);
            });
        }
    }

    /// <summary>
    /// Before initialization this returns an empty string, so the UI shows no price rather than
    /// reading a controller that is not there yet.
    /// </summary>
    public string NoAdsPrice => IsInitialized ? storeController.products.WithID(noAds.ShopItemID).metadata.localizedPriceString : string.Empty;


}

[Serializable]
public class ShopItem
{
    [SerializeField] private string shopItemIDIos;
    [SerializeField] private string shopItemIDAndroid;
    [SerializeField] private ProductType productType;

    /// <summary>
    /// Uses the iOS ID on the iPhone player and the Android ID everywhere else, the editor
    /// included.
    /// </summary>
    public string ShopItemID => Application.platform == RuntimePlatform.IPhonePlayer ? shopItemIDIos : shopItemIDAndroid;
    public ProductType ProductType => productType;
}

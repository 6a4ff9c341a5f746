/*
 * Reuses the upgrade button to sell the no-ads purchase. It hides itself on Awake. If no-ads is
 * not bought yet, it shows once the shop reports it is initialized, with the store price, and
 * hides again when the purchase completes. A click passes the request on to the shop manager.
 */
using System;
using UnityEngine;
using UnityEngine.Purchasing;
using Object = UnityEngine.Object;

public class PurchaseButton : UpgradeButton
{
    [SerializeField] private ShopManager shopManager;
    
    protected override void Awake()
    {
        base.Awake();
        canBeMax = false;
        notUpgradeButton = true;

        if (!ShopManager.IsNoAdsPurchased)
        {
            shopManager = FindObjectOfType<ShopManager>();
            Interactable = true;

            ShopManager.Initialized += OnShopInit;
            ShopManager.NoAdsPurchased += OnNoAdsPurchased;
        }
        
        // Always starts hidden; only OnShopInit shows it.
        gameObject.SetActive(false);
    }

    public override void OnClick()
    {
        shopManager?.PurchaseNoAds();
    }
    
    private void OnShopInit()
    {
        gameObject.SetActive(true);
        Interactable = true;
        
        costText.text = shopManager.NoAdsPrice;
    }

    private void OnNoAdsPurchased()
    {
        gameObject.SetActive(false);
    }
    
    public override void InitData(UpgradeData data)
    {
        // Only stores the data, without the base setup.
        this.data = data;
    }
}

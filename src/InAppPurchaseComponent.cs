/*
 * Sells four add-ons through the store's billing service and records what it learns in
 * ExtensionsHelper. When the singleton starts, it asks the store about the four product ids. The
 * store's callback then stores the products, saves each add-on's price and currency and marks
 * initialization done. Purchase state is read from BillingService.HasReceipt on each call. Buying
 * and restoring save that answer as the add-on's purchase flag, and a failed purchase also shows a
 * popup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Call911.General;
using Stores;

/// <summary>
/// The add-ons on sale, over the store's billing service. What is bought is always asked of the
/// store; the saved flags only mirror it.
/// </summary>
public class InAppPurchaseComponent : Singleton<InAppPurchaseComponent>
{
    [Serializable]
    public class Product
    {
        public string id;
        public ExtensionsHelper.EXTENSION_TYPE type;
    }

    public Product firstResponseDLC = new Product { id = "first_response", type = ExtensionsHelper.EXTENSION_TYPE.FIRST_RESPONSE_DLC };
    public Product specialResourcesDLC = new Product { id = "special_resources", type = ExtensionsHelper.EXTENSION_TYPE.SPECIAL_RESOURCES_DLC };
    public Product everyLifeMattersDLC = new Product { id = "every_life_matters", type = ExtensionsHelper.EXTENSION_TYPE.EVERY_LIFE_MATTERS_DLC };
    public Product searchAndRescueDLC = new Product { id = "search_and_rescue", type = ExtensionsHelper.EXTENSION_TYPE.SEARCH_AND_RESCUE_DLC };

    /// <summary>
    /// Null until the store's callback arrives, which is what IsInitialized checks.
    /// </summary>
    private List<StoreProduct> storeProducts;

    private Product[] products
    {
        // Builds a new array on each read from the four product fields, in this order, for
        // initialization and restore.
        get { return new[] { firstResponseDLC, specialResourcesDLC, everyLifeMattersDLC, searchAndRescueDLC }; }
    }

    protected override void InitializeSingleton()
    {
        InitializePurchasing();
    }

    /// <summary>
    /// Gets the products' prices from the store and saves them.
    /// </summary>
    public void InitializePurchasing()
    {
        BillingService.Initialize(products.Select(product => product.id), found =>
        {
            storeProducts = found;
            foreach (Product product in products)
            {
                // Runs only after storeProducts is set, but an id the store did not return still
                // gives empty price and currency strings.
                ExtensionsHelper.SetPriceAndCurrency(product.type, GetPrice(product.id), GetCurrency(product.id));
            }
            ExtensionsHelper.SetInitializationStatus(true);
        });
    }

    public bool IsInitialized()
    {
        return storeProducts != null;
    }

    /// <summary>
    /// With saveStatus, the answer is also saved as the add-on's purchase flag.
    /// </summary>
    public bool IsPurchased(string productId, bool saveStatus = false)
    {
        bool purchased = BillingService.HasReceipt(productId);
        if (saveStatus)
        {
            // productId must be one of the four products' ids here, because First throws when none
            // matches.
            ExtensionsHelper.SetPurchaseStatus(products.First(product => product.id == productId).type, purchased);
        }
        return purchased;
    }

    public string GetPrice(string productId)
    {
        // Before initialization storeProducts is null, so found is null and the result is an empty
        // string.
        StoreProduct found = storeProducts?.Find(product => product.id == productId);
        return found == null ? "" : found.price;
    }

    public string GetCurrency(string productId)
    {
        StoreProduct found = storeProducts?.Find(product => product.id == productId);
        return found == null ? "" : found.currency;
    }

    public void BuyFirstResponseDLC()
    {
        buy(firstResponseDLC);
    }

    public void BuySpecialResourcesDLC()
    {
        buy(specialResourcesDLC);
    }

    public void BuyEveryLifeMattersDLC()
    {
        buy(everyLifeMattersDLC);
    }

    public void BuySearchAndRescueDLC()
    {
        buy(searchAndRescueDLC);
    }

    /// <summary>
    /// Asks the store again for every add-on and saves the answers.
    /// </summary>
    public void RestorePurchases()
    {
        foreach (Product product in products)
        {
            IsPurchased(product.id, true);
        }
    }

    void buy(Product product)
    {
        // The callback's result is saved whether it is true or false, so a failed purchase also
        // writes false.
        BillingService.Purchase(product.id, purchased =>
        {
            ExtensionsHelper.SetPurchaseStatus(product.type, purchased);
            if (!purchased)
            {
                PopUpManager.instance.displayPopUp(LocalizationEditor.LEManager.Get("popup.message.purchase_failed"));
            }
        });
    }
}

// Stand-in for the app store's billing service (Stores). It knows its catalogue, with prices and
// currencies, but takes no payment: every purchase is answered as not paid, and a product counts
// as bought only after a test's own call to SetBoughtForTest.
using System;
using System.Collections.Generic;

namespace Stores
{
    public class StoreProduct
    {
        public string id;
        public string price;
        public string currency;
    }

    public static class BillingService
    {
        private static readonly Dictionary<string, StoreProduct> catalogue = new Dictionary<string, StoreProduct>
        {
            { "first_response", new StoreProduct { id = "first_response", price = "1.99", currency = "USD" } },
            { "special_resources", new StoreProduct { id = "special_resources", price = "1.99", currency = "USD" } },
            { "every_life_matters", new StoreProduct { id = "every_life_matters", price = "2.99", currency = "USD" } },
            { "search_and_rescue", new StoreProduct { id = "search_and_rescue", price = "2.99", currency = "USD" } }
        };

        private static readonly HashSet<string> bought = new HashSet<string>();

        /// <summary>
        /// Answers with the catalogue's products among those asked for.
        /// </summary>
        public static void Initialize(IEnumerable<string> productIds, Action<List<StoreProduct>> onInitialized)
        {
            List<StoreProduct> products = new List<StoreProduct>();
            foreach (string id in productIds)
            {
                if (catalogue.ContainsKey(id))
                {
                    products.Add(catalogue[id]);
                }
            }
            onInitialized(products);
        }

        public static bool HasReceipt(string productId)
        {
            return bought.Contains(productId);
        }

        /// <summary>
        /// No payment can be made here, so the purchase always fails.
        /// </summary>
        public static void Purchase(string productId, Action<bool> onPurchased)
        {
            onPurchased(false);
        }

        public static void SetBoughtForTest(string productId, bool isBought)
        {
            if (isBought)
            {
                bought.Add(productId);
            }
            else
            {
                bought.Remove(productId);
            }
        }
    }
}

// Stand-in for the OpenIAB billing plug-in (OnePF), written from IAPManager's calls. Billing
// initialises and reports an inventory with the mapped products and no purchases. A purchase is
// never paid here, so it fails; only a test's own call (ApproveNextPurchaseForTest) makes one succeed.
using System;
using System.Collections.Generic;
using System.Linq;

namespace OnePF
{
    public enum OptionsVerifyMode { VERIFY_EVERYTHING, VERIFY_SKIP, VERIFY_ONLY_KNOWN }
    public enum SearchStrategy { INSTALLER, BEST_FIT, INSTALLER_THEN_BEST_FIT }

    public class Options
    {
        public int checkInventoryTimeoutMs;
        public int discoveryTimeoutMs;
        public bool checkInventory;
        public string[] availableStoreNames;
        public string[] prefferedStoreNames;
        public OptionsVerifyMode verifyMode;
        public SearchStrategy storeSearchStrategy;
        public Dictionary<string, string> storeKeys;
    }

    public static class OpenIAB_Android { public const string STORE_GOOGLE = "com.google.play"; }

    public class SkuDetails
    {
        public string Sku, Title, PriceValue = "", CurrencyCode = "";
    }

    public class Purchase { public string Sku; }

    public class Inventory
    {
        internal readonly List<SkuDetails> skus = new List<SkuDetails>();
        internal readonly List<Purchase> purchases = new List<Purchase>();
        public List<SkuDetails> GetAllAvailableSkus() { return skus.ToList(); }
        public List<Purchase> GetAllPurchases() { return purchases.ToList(); }
    }

    public static class OpenIABEventManager
    {
        public static event Action billingSupportedEvent;
        public static event Action<string> billingNotSupportedEvent;
        public static event Action<Inventory> queryInventorySucceededEvent;
        public static event Action<string> queryInventoryFailedEvent;
        public static event Action<Purchase> purchaseSucceededEvent;
        public static event Action<int, string> purchaseFailedEvent;
        public static event Action<Purchase> consumePurchaseSucceededEvent;
        public static event Action<string> consumePurchaseFailedEvent;

        internal static void BillingSupported() { billingSupportedEvent?.Invoke(); }
        internal static void QuerySucceeded(Inventory i) { queryInventorySucceededEvent?.Invoke(i); }
        internal static void PurchaseSucceeded(Purchase p) { purchaseSucceededEvent?.Invoke(p); }
        internal static void PurchaseFailed(int code, string message) { purchaseFailedEvent?.Invoke(code, message); }
        internal static void ConsumeSucceeded(Purchase p) { consumePurchaseSucceededEvent?.Invoke(p); }
    }

    public static class OpenIAB
    {
        static readonly HashSet<string> sSkus = new HashSet<string>();
        static bool sInited;
        static int sApproved;

        /// <summary>For tests only: the next purchase is paid and succeeds.</summary>
        public static void ApproveNextPurchaseForTest() { sApproved++; }

        /// <summary>
        /// storeName and storeSku are ignored and only the sku is kept, so later calls can be
        /// checked against it; OpenIAB maps the sku to that store's own sku.
        /// </summary>
        public static void mapSku(string sku, string storeName, string storeSku) { sSkus.Add(sku); }

        public static void init(Options options)
        {
            // Options are ignored, and billing is always reported as supported during this call;
            // OpenIAB first looks for a store and can report that billing is not supported.
            sInited = true;
            OpenIABEventManager.BillingSupported();
        }

        public static void queryInventory(string[] skus)
        {
            var inventory = new Inventory();
            foreach (var sku in skus.Where(sSkus.Contains)) inventory.skus.Add(new SkuDetails { Sku = sku, Title = sku });
            OpenIABEventManager.QuerySucceeded(inventory);
        }

        public static void purchaseProduct(string sku, string developerPayload)
        {
            if (!sInited || !sSkus.Contains(sku)) { OpenIABEventManager.PurchaseFailed(-1, "Unknown product " + sku); return; }
            if (sApproved <= 0) { OpenIABEventManager.PurchaseFailed(1, "Payment declined: no billing here"); return; }
            sApproved--;
            OpenIABEventManager.PurchaseSucceeded(new Purchase { Sku = sku });
        }

        public static void consumeProduct(Purchase purchase) { OpenIABEventManager.ConsumeSucceeded(purchase); }
    }
}

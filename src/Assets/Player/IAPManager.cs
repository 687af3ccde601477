/*
 * Sells in-app diamond packages through OpenIAB on the Google store, and retries store setup until
 * the packages' store details have loaded. Start waits for a network connection, then calls
 * InitIAP, which maps each package ID as a SKU and starts billing. When billing is supported,
 * OnBillingSupportedEvent queries the inventory for those IDs. The inventory callback copies the
 * store title, price and currency into each package, then claims and consumes any purchases the
 * store still holds. The mOnIniting flag stops a new attempt from starting while one is waiting
 * for its billing callback. IsInited blocks PurchaseItem until billing is confirmed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using AFramework;
using OnePF;

namespace DunkMaster
{
    public class IAPManager : SingletonMono<IAPManager>
    {
        /// <summary>
        /// Raised after each successful inventory query, once package details are filled in and
        /// held purchases are redeemed.
        /// </summary>
        public System.Action EventOnQueryInventorySucceeded;

        [System.Serializable]
        public class IAPPackageInfo
        {
            /// <summary>
            /// Serves as the store SKU and as the lookup key in FindPackage and the purchase
            /// callbacks, so it must match the product ID in the store.
            /// </summary>
            public string PackageID;

            /// <summary>
            /// PackageName, LocalPrice and LocalCurrency stay unset until an inventory query copies
            /// the store's title, price and currency code into them.
            /// </summary>
            [HideInInspector]
            public string PackageName;

            public IAPReward[] Rewards;

            [HideInInspector]
            public string LocalPrice;

            [HideInInspector]
            public string LocalCurrency;

            /// <summary>
            /// Only diamond rewards grant anything, adding Quality diamonds each; every other
            /// reward type is skipped.
            /// </summary>
            public void ClaimRewards()
            {
                foreach (var reward in Rewards)
                {
                    switch (reward.Type)
                    {
                        case IAPRewardType.IAPRewardType_Diamond:
                            {
                                Singleton<GameData>.instance.AddDiamond(reward.Quality);
                                break;
                            }
                        default:
                            continue;
                    }
                }
            }
        }

        public enum IAPRewardType
        {
            IAPRewardType_None = 0,
            IAPRewardType_Diamond,
        }

        [System.Serializable]
        public class IAPReward
        {
            public IAPRewardType Type;
            public int Quality;
        }

        public IAPPackageInfo[] Packages;

        /// <summary>
        /// Does a linear search over Packages and returns null when no package has that ID.
        /// </summary>
        public IAPPackageInfo FindPackage(string packageID)
        {
            return System.Array.Find(Packages, x => x.PackageID == packageID);
        }

        /// <summary>
        /// Set when billing support is confirmed; PurchaseItem returns early until then.
        /// </summary>
        private bool IsInited = false;

        private Inventory mInventory = null;

        /// <summary>
        /// Stays false until an inventory query succeeds, and the init coroutine keeps looping
        /// while it is false.
        /// </summary>
        public bool IsItemLoaded { get; private set; }

        private void Start()
        {
            IsItemLoaded = false;
            StartCoroutine(CRInitIAP());
        }

        /// <summary>
        /// True while an OpenIAB.init call is waiting for a billing callback; either callback
        /// clears it.
        /// </summary>
        private bool mOnIniting = false;

        /// <summary>
        /// Init IAP until success.
        /// </summary>
        private IEnumerator CRInitIAP()
        {
            // Waits for the network only once. After that, a new attempt runs about every 10
            // seconds after the previous callback, until the inventory loads. If neither billing
            // callback ever arrives, the loop keeps waiting on mOnIniting.
            yield return new WaitUntil(() => Application.internetReachability != NetworkReachability.NotReachable);

            while (!IsItemLoaded)
            {
                yield return new WaitUntil(() => !mOnIniting);

                InitIAP();

                yield return new WaitForSeconds(10);
            }
        }

        /// <summary>
        /// Each package ID is mapped to itself for the Google store. checkInventory is off because
        /// OnBillingSupportedEvent queries the inventory separately.
        /// </summary>
        private void InitIAP()
        {
            mOnIniting = true;

            foreach (var package in Packages)
            {
                OpenIAB.mapSku(package.PackageID, OpenIAB_Android.STORE_GOOGLE, package.PackageID);
            }

            Options options = new Options();
            options.checkInventoryTimeoutMs = 20000;
            options.discoveryTimeoutMs = 10000;
            options.checkInventory = false;
            options.availableStoreNames = new string[] { OpenIAB_Android.STORE_GOOGLE };
            options.prefferedStoreNames = new string[] { OpenIAB_Android.STORE_GOOGLE };
            options.verifyMode = OptionsVerifyMode.VERIFY_ONLY_KNOWN;
            options.storeSearchStrategy = SearchStrategy.INSTALLER_THEN_BEST_FIT;
            options.storeKeys = new Dictionary<string, string>() {
        { OpenIAB_Android.STORE_GOOGLE, "YOUR_GOOGLE_PLAY_LICENSE_KEY" }
      };

            OpenIAB.init(options);
        }

        /// <summary>
        /// Handlers attached here are removed in OnDisable, so the two lists must stay in step.
        /// </summary>
        private void OnEnable()
        {
            OpenIABEventManager.billingSupportedEvent += OnBillingSupportedEvent;
            OpenIABEventManager.billingNotSupportedEvent += OnBillingNotSupportedEvent;
            OpenIABEventManager.queryInventorySucceededEvent += OnQueryInventorySucceededEvent;
            OpenIABEventManager.queryInventoryFailedEvent += OnQueryInventoryFailedEvent;
            OpenIABEventManager.purchaseSucceededEvent += OnPurchaseSucceededEvent;
            OpenIABEventManager.purchaseFailedEvent += OnPurchaseFailedEvent;
            OpenIABEventManager.consumePurchaseSucceededEvent += OnConsumeSucceededEvent;
            OpenIABEventManager.consumePurchaseFailedEvent += OnConsumeFailedEvent;
        }

        private void OnDisable()
        {
            OpenIABEventManager.billingSupportedEvent -= OnBillingSupportedEvent;
            OpenIABEventManager.billingNotSupportedEvent -= OnBillingNotSupportedEvent;
            OpenIABEventManager.queryInventorySucceededEvent -= OnQueryInventorySucceededEvent;
            OpenIABEventManager.queryInventoryFailedEvent -= OnQueryInventoryFailedEvent;
            OpenIABEventManager.purchaseSucceededEvent -= OnPurchaseSucceededEvent;
            OpenIABEventManager.purchaseFailedEvent -= OnPurchaseFailedEvent;
            OpenIABEventManager.consumePurchaseSucceededEvent -= OnConsumeSucceededEvent;
            OpenIABEventManager.consumePurchaseFailedEvent -= OnConsumeFailedEvent;
        }

        private void OnBillingSupportedEvent()
        {
            IsInited = true;
            // Clearing the flag here lets the coroutine retry if the inventory query that follows
            // fails.
            mOnIniting = false;

            Debug.Log("IAPManager::OnBillingSupportedEvent");

            List<string> skus = new List<string>();
            foreach (var package in Packages)
            {
                skus.Add(package.PackageID);
            }
            OpenIAB.queryInventory(skus.ToArray());
        }

        private void OnBillingNotSupportedEvent(string _message)
        {
            Debug.LogError(string.Format("IAPManager::OnBillingNotSupportedEvent {0}", _message));
            mOnIniting = false;
        }

        /// <summary>
        /// Redeeming held purchases here grants rewards that were paid for but not yet consumed
        /// when an earlier purchase callback was missed.
        /// </summary>
        private void OnQueryInventorySucceededEvent(Inventory _inventory)
        {
            mInventory = _inventory;

            foreach (var sku in mInventory.GetAllAvailableSkus())
            {
                IAPPackageInfo package = System.Array.Find(Packages, x => x.PackageID == sku.Sku);

                package.PackageName = sku.Title;
                package.LocalPrice = sku.PriceValue;
                package.LocalCurrency = sku.CurrencyCode;
            }

            // Purchases whose SKU matches no package are neither rewarded nor consumed.
            foreach (var p in mInventory.GetAllPurchases())
            {
                IAPPackageInfo package = System.Array.Find(Packages, x => x.PackageID == p.Sku);

                if (package != null)
                {
                    package.ClaimRewards();
                    OpenIAB.consumeProduct(p);
                }
            }

            IsItemLoaded = true;
            if (EventOnQueryInventorySucceeded != null)
            {
                EventOnQueryInventorySucceeded();
            }
        }

        /// <summary>
        /// IsItemLoaded stays false, so the init coroutine starts another attempt.
        /// </summary>
        private void OnQueryInventoryFailedEvent(string _message)
        {
            Debug.LogError(string.Format("IAPManager::OnQueryInventoryFailedEvent {0}", _message));
        }

        private void OnPurchaseSucceededEvent(Purchase _purchase)
        {
            // Rewards are granted before consumption is requested, and consuming the purchase lets
            // the same package be bought again.
            IAPPackageInfo package = System.Array.Find(Packages, x => x.PackageID == _purchase.Sku);

            if (package != null)
            {
                package.ClaimRewards();
                OpenIAB.consumeProduct(_purchase);
            }
        }

        private void OnPurchaseFailedEvent(int _error, string _message)
        {
            Debug.LogError(string.Format("IAPManager::OnPurchaseFailedEvent {0}", _message));
        }

        private void OnConsumeSucceededEvent(Purchase _purchase)
        {

        }

        private void OnConsumeFailedEvent(string _message)
        {
            Debug.LogError(string.Format("IAPManager::OnConsumeFailedEvent {0}", _message));
        }

        /// <summary>
        /// Does nothing until billing support is confirmed. The empty string is sent as the
        /// developer payload.
        /// </summary>
        public void PurchaseItem(string _packageID)
        {
            if (!IsInited)
            {
                return;
            }

            OpenIAB.purchaseProduct(_packageID, string.Empty);
        }
    }
}

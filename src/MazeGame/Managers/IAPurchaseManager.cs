/*
 * Runs the in-app store on top of Unity Purchasing. Awake registers every product and starts an
 * asynchronous initialization, and OnInitialized later stores the controller and extension
 * provider that every other method needs. Until that callback arrives, purchases and restores fail
 * at once through the failure events, and prices come back empty. BuyProduct only starts a
 * purchase; the result comes back through the store callbacks ProcessPurchase or OnPurchaseFailed.
 * Those callbacks turn the product id back into an enum value and raise the matching finished
 * event.
 */
using System;
using UnityEngine;
using UnityEngine.Purchasing;

namespace MazeGame.Managers
{
    /// <summary>
    /// The store's listener. A purchase is granted only when the store hands it to
    /// ProcessPurchase; any failure raises OnProcessingPurchaseFailed and the finished event with
    /// false. Product ids are the package name followed by the enum name, e.g.
    /// "com.example.zaltevik.noads".
    /// </summary>
    public class IAPurchaseManager : Manager<IAPurchaseManager>, IStoreListener
    {
        #region Enumerations

        /// <summary>
        /// The member names become the last part of the store ids and are parsed back
        /// case-sensitively, so renaming a member changes its product id.
        /// </summary>
        public enum ConsumableProducts
        {
            coinpack_small,
            coinpack_medium,
            coinpack_large,
            batterypack_small,
            batterypack_large,
            bundle
        }

        /// <summary>
        /// noads is the only non-consumable, and BuyNoAds and RestorePurchases both work on it by
        /// name.
        /// </summary>
        public enum NonConsumableProducts
        {
            noads
        }

        #endregion Enumerations

        #region Delegates and events

        public delegate void ProcessingPurchaseFailed(string productId);
        /// <summary>
        /// Raised with the raw id string, also for ids that match neither enum, which get no
        /// finished event.
        /// </summary>
        public event ProcessingPurchaseFailed OnProcessingPurchaseFailed;

        public delegate void PurchaseConsumableFinished(ConsumableProducts product, bool isSuccess);
        public event PurchaseConsumableFinished OnPurchaseConsumableFinished;

        public delegate void PurchaseNonConsumableFinished(NonConsumableProducts product, bool isSuccess);
        public event PurchaseNonConsumableFinished OnPurchaseNonConsumableFinished;

        #endregion Delegates and events

        #region Fields

        private IStoreController _storeController;
        private IExtensionProvider _storeExtensionProvider;

        /// <summary>
        /// Both fields are set together in OnInitialized and nowhere else, so this stays false when
        /// initialization fails.
        /// </summary>
        private bool IsInitialized
        {
            get { return _storeController != null && _storeExtensionProvider != null; }
        }

        #endregion Fields

        #region MonoBehaviour Methods

        private void Awake()
        {
            // Initialization answers later through OnInitialized or OnInitializeFailed on this
            // object, not before this call returns.
            InitializePurchasing();
        }

        #endregion MonoBehaviour Methods

        #region Public Methods

        public void BuyConsumable(ConsumableProducts product)
        {
            BuyProduct(GetProductId(product));
        }

        public void BuyNoAds()
        {
            BuyProduct(GetProductId(NonConsumableProducts.noads));
        }

        /// <summary>
        /// Only the Apple store needs an explicit restore; restored products come back through
        /// ProcessPurchase. When nothing was restored the No Ads purchase finishes unsuccessful.
        /// </summary>
        public void RestorePurchases()
        {
            if (!IsInitialized)
            {
                Debug.Log("IAP: RestorePurchases failed, the store is not initialized");
                // A restore reports failure only through the noads finished event; no consumable
                // event is raised.
                RaiseNonConsumableFinished(NonConsumableProducts.noads, false);
                return;
            }

            // iOS and the editor get past this check; any other platform fails the restore at
            // once.
            if (AppSettings.CurrentRunningPlatform != AppSettings.Platform.IOS && AppSettings.CurrentRunningPlatform != AppSettings.Platform.EDITOR)
            {
                Debug.Log("IAP: RestorePurchases is not supported on this platform");
                RaiseNonConsumableFinished(NonConsumableProducts.noads, false);
                return;
            }

            // A successful restore raises nothing here; each restored product arrives through
            // ProcessPurchase, which raises the success event.
            _storeExtensionProvider.GetExtension<IAppleExtensions>().RestoreTransactions(result =>
            {
                Debug.Log("IAP: RestorePurchases finished: " + result);
                Product noAds = _storeController.products.WithID(GetProductId(NonConsumableProducts.noads));
                // For example, if the result is true but noads has no receipt, nothing was
                // restored, so the event reports false.
                if (!result || noAds == null || !noAds.hasReceipt)
                {
                    RaiseNonConsumableFinished(NonConsumableProducts.noads, false);
                }
            });
        }

        public string GetStoreItemPrice(ConsumableProducts product)
        {
            return GetPrice(GetProductId(product));
        }

        public string GetStoreItemPrice(NonConsumableProducts product)
        {
            return GetPrice(GetProductId(product));
        }

        #endregion Public Methods

        #region IStoreListener

        public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
        {
            Debug.Log("IAP: OnInitialized");
            _storeController = controller;
            _storeExtensionProvider = extensions;
        }

        public void OnInitializeFailed(InitializationFailureReason error)
        {
            // Nothing is retried, so the store stays uninitialized and later purchases fail
            // through PurchaseFailed.
            Debug.Log("IAP: OnInitializeFailed: " + error);
        }

        public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
        {
            string productId = args.purchasedProduct.definition.id;
            Debug.Log("IAP: ProcessPurchase: " + productId);

            // Consumables are matched first; an id that matches neither enum is reported as failed
            // but still completed below.
            if (TryGetProduct(productId, out ConsumableProducts consumable))
            {
                RaiseConsumableFinished(consumable, true);
            }
            else if (TryGetProduct(productId, out NonConsumableProducts nonConsumable))
            {
                RaiseNonConsumableFinished(nonConsumable, true);
            }
            else
            {
                Debug.Log("IAP: ProcessPurchase: unrecognized product " + productId);
                RaiseProcessingFailed(productId);
            }

            // Complete tells the store the transaction is done, so subscribers must grant the
            // product inside the finished event raised above.
            return PurchaseProcessingResult.Complete;
        }

        public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
        {
            Debug.Log("IAP: OnPurchaseFailed: " + product.definition.id + ", " + failureReason);
            // A cancelled or refused purchase ends here and goes through the same failure path as
            // a purchase that could not start.
            PurchaseFailed(product.definition.id);
        }

        #endregion IStoreListener

        #region Private Methods

        /// <summary>
        /// Every product of both enums is registered, each under its own id.
        /// </summary>
        private void InitializePurchasing()
        {
            // A second call does nothing once the store is ready, so products are registered only
            // once.
            if (IsInitialized)
            {
                return;
            }

            var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
            // Each id is registered with its product type, for example the package name plus
            // ".coinpack_small" as Consumable.
            foreach (ConsumableProducts product in Enum.GetValues(typeof(ConsumableProducts)))
            {
                builder.AddProduct(GetProductId(product), ProductType.Consumable);
            }
            foreach (NonConsumableProducts product in Enum.GetValues(typeof(NonConsumableProducts)))
            {
                builder.AddProduct(GetProductId(product), ProductType.NonConsumable);
            }

            UnityPurchasing.Initialize(this, builder);
        }

        private void BuyProduct(string productId)
        {
            if (!IsInitialized)
            {
                Debug.Log("IAP: BuyProduct failed, the store is not initialized");
                PurchaseFailed(productId);
                return;
            }

            Product product = _storeController.products.WithID(productId);
            // A product the store did not return, or one it marks unavailable, fails here without
            // opening the store.
            if (product == null || !product.availableToPurchase)
            {
                Debug.Log("IAP: BuyProduct failed, product not found or not available: " + productId);
                PurchaseFailed(productId);
                return;
            }

            Debug.Log("IAP: purchasing " + productId);
            _storeController.InitiatePurchase(product);
        }

        private void PurchaseFailed(string productId)
        {
            // The generic failure is raised first and the typed finished event after it, so
            // listeners to both see them in that order.
            RaiseProcessingFailed(productId);

            if (TryGetProduct(productId, out ConsumableProducts consumable))
            {
                RaiseConsumableFinished(consumable, false);
            }
            else if (TryGetProduct(productId, out NonConsumableProducts nonConsumable))
            {
                RaiseNonConsumableFinished(nonConsumable, false);
            }
        }

        private string GetPrice(string productId)
        {
            if (!IsInitialized)
            {
                // An empty price means the store is not ready or the id is unknown; neither case
                // throws.
                return string.Empty;
            }

            Product product = _storeController.products.WithID(productId);
            return product != null ? product.metadata.localizedPriceString : string.Empty;
        }

        private static string GetProductId<T>(T product) where T : struct, Enum
        {
            // The enum's ToString gives the member name, so coinpack_small becomes the package
            // name plus ".coinpack_small".
            return AppSettings.PACKAGE_NAME + "." + product;
        }

        private static bool TryGetProduct<T>(string productId, out T product) where T : struct, Enum
        {
            product = default(T);
            string prefix = AppSettings.PACKAGE_NAME + ".";
            // The prefix must match exactly before the rest is parsed. IsDefined rejects numeric
            // tails such as "7" that TryParse accepts but no member names.
            return productId != null && productId.StartsWith(prefix, StringComparison.Ordinal)
                && Enum.TryParse(productId.Substring(prefix.Length), false, out product)
                && Enum.IsDefined(typeof(T), product);
        }

        private void RaiseProcessingFailed(string productId)
        {
            // The event is null when nothing subscribed, so it is invoked only after this check.
            if (OnProcessingPurchaseFailed != null)
            {
                OnProcessingPurchaseFailed(productId);
            }
        }

        private void RaiseConsumableFinished(ConsumableProducts product, bool isSuccess)
        {
            // Same null check for the consumable finished event.
            if (OnPurchaseConsumableFinished != null)
            {
                OnPurchaseConsumableFinished(product, isSuccess);
            }
        }

        private void RaiseNonConsumableFinished(NonConsumableProducts product, bool isSuccess)
        {
            // Same null check for the non-consumable finished event.
            if (OnPurchaseNonConsumableFinished != null)
            {
                OnPurchaseNonConsumableFinished(product, isSuccess);
            }
        }

        #endregion Private Methods
    }
}

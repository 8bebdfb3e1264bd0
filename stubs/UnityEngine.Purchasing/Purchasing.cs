// Stands in for Unity IAP: products initialize with a fixed local price; every purchase is declined (unpaid) unless a test accepts payments.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Purchasing
{
    public static class StoreStandIn
    {
        public const string LocalPrice = "$0.99";

        // Set only by a test; while true a purchase pays and goes to ProcessPurchase.
        public static bool TestPaymentsAccepted;

        static StoreStandIn()
        {
            UnityEngine.Host.PlayerLoop.Resetting += () => TestPaymentsAccepted = false;
        }
    }

    public enum ProductType
    {
        Consumable,
        NonConsumable
    }

    public enum PurchaseProcessingResult
    {
        Complete
    }

    public enum PurchaseFailureReason
    {
        PaymentDeclined
    }

    public enum InitializationFailureReason
    {
        PurchasingUnavailable
    }

    public interface IPurchasingModule
    {
    }

    public class StandardPurchasingModule : IPurchasingModule
    {
        private static readonly StandardPurchasingModule Module = new StandardPurchasingModule();

        public static StandardPurchasingModule Instance()
        {
            return Module;
        }
    }

    public class ProductDefinition
    {
        public string id { get; internal set; }
    }

    public class ProductMetadata
    {
        public string localizedPriceString { get; internal set; }
    }

    public class Product
    {
        public ProductDefinition definition { get; internal set; }
        public ProductMetadata metadata { get; internal set; }
        public bool availableToPurchase { get; internal set; }
        public bool hasReceipt { get; internal set; }
    }

    public class ProductCollection
    {
        private readonly List<Product> _products;

        internal ProductCollection(List<Product> products)
        {
            _products = products;
        }

        public Product WithID(string id)
        {
            return _products.FirstOrDefault(p => p.definition.id == id);
        }
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct { get; private set; }

        internal PurchaseEventArgs(Product product)
        {
            purchasedProduct = product;
        }
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> Products = new List<ProductDefinition>();

        private ConfigurationBuilder()
        {
        }

        /// <summary>
        /// Both module arguments are ignored and every call gives a new, empty builder; AddProduct
        /// also drops the product type, so consumables and non-consumables behave alike.
        /// </summary>
        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest)
        {
            return new ConfigurationBuilder();
        }

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            Products.Add(new ProductDefinition { id = id });
            return this;
        }
    }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product i, PurchaseFailureReason p);
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
    }

    public interface IStoreExtension
    {
    }

    public interface IAppleExtensions : IStoreExtension
    {
        void RestoreTransactions(Action<bool> callback);
    }

    public interface IExtensionProvider
    {
        T GetExtension<T>() where T : IStoreExtension;
    }

    public static class UnityPurchasing
    {
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var products = builder.Products.Select(d => new Product
            {
                definition = d,
                availableToPurchase = true,
                metadata = new ProductMetadata { localizedPriceString = StoreStandIn.LocalPrice }
            }).ToList();
            var store = new LocalStore(listener, new ProductCollection(products));
            // OnInitialized runs at once, inside this call, where Unity IAP reports later from the
            // store; every product gets the same fixed price and OnInitializeFailed is never
            // called.
            listener.OnInitialized(store, store);
        }
    }

    internal class LocalStore : IStoreController, IExtensionProvider, IAppleExtensions
    {
        private readonly IStoreListener _listener;

        public ProductCollection products { get; private set; }

        public LocalStore(IStoreListener listener, ProductCollection productCollection)
        {
            _listener = listener;
            products = productCollection;
        }

        public void InitiatePurchase(Product product)
        {
            if (!StoreStandIn.TestPaymentsAccepted)
            {
                Console.WriteLine("[Store] purchase of " + product.definition.id + " declined (unpaid)");
                _listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                return;
            }
            product.hasReceipt = true;
            Console.WriteLine("[Store] purchase of " + product.definition.id + " paid (test)");
            // The ProcessPurchase result is ignored, so nothing is left pending here.
            _listener.ProcessPurchase(new PurchaseEventArgs(product));
        }

        /// <summary>
        /// Any extension other than IAppleExtensions fails this cast and throws, where Unity IAP
        /// returns the platform's extension.
        /// </summary>
        public T GetExtension<T>() where T : IStoreExtension
        {
            return (T)(object)this;
        }

        // Nothing was ever paid, so a restore succeeds with nothing to restore.
        public void RestoreTransactions(Action<bool> callback)
        {
            if (callback != null)
            {
                callback(true);
            }
        }
    }
}

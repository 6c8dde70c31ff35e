// Stand-in for Unity IAP (UnityEngine.Purchasing, a billing service): the store initialises and
// hands the listener its controller, then answers every purchase unpaid (OnPurchaseFailed) and every
// restore with false. Only a test's own call, StoreStandIn.ApproveNext, makes it approve a purchase.
using System;
using System.Collections.Generic;
using UnityEngine.Purchasing.Extension;

namespace UnityEngine.Purchasing
{
    public enum ProductType
    {
        Consumable,
        NonConsumable,
        Subscription
    }

    public enum InitializationFailureReason
    {
        PurchasingUnavailable,
        NoProductsAvailable,
        AppNotKnown
    }

    public enum PurchaseFailureReason
    {
        PurchasingUnavailable,
        ExistingPurchasePending,
        ProductUnavailable,
        SignatureInvalid,
        UserCancelled,
        PaymentDeclined,
        DuplicateTransaction,
        Unknown
    }

    public enum PurchaseProcessingResult
    {
        Complete,
        Pending
    }

    public class ProductDefinition
    {
        public string id { get; private set; }
        public ProductType type { get; private set; }

        public ProductDefinition(string id, ProductType type)
        {
            this.id = id;
            this.type = type;
        }
    }

    public class Product
    {
        public ProductDefinition definition { get; private set; }
        public string receipt { get; internal set; }

        internal Product(ProductDefinition definition)
        {
            this.definition = definition;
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

    public interface IStoreController
    {
        void InitiatePurchase(string productId);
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

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product i, PurchaseFailureReason p);
    }

    public class StandardPurchasingModule : IPurchasingModule
    {
        public static StandardPurchasingModule Instance()
        {
            return new StandardPurchasingModule();
        }
    }

    public class ConfigurationBuilder
    {
        internal List<ProductDefinition> products = new List<ProductDefinition>();

        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest)
        {
            return new ConfigurationBuilder();
        }

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            products.Add(new ProductDefinition(id, type));
            return this;
        }
    }

    /// <summary>Answers arrive on the next frame, as a store's replies come later.</summary>
    public static class UnityPurchasing
    {
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var store = new StandInStore(listener, builder.products);
            // Initialisation here always succeeds on the next tick, even with no products; Unity
            // IAP calls OnInitializeFailed when purchasing is unavailable or no products can be
            // fetched.
            StoreStandIn.Later(() => listener.OnInitialized(store, store));
        }
    }

    public static class StoreStandIn
    {
        static HashSet<string> approved = new HashSet<string>();

        /// <summary>For tests only: the next purchase of productId is paid and reported through ProcessPurchase.</summary>
        public static void ApproveNext(string productId)
        {
            approved.Add(productId);
        }

        internal static bool TakeApproval(string productId)
        {
            return approved.Remove(productId);
        }

        internal static void Later(Action action)
        {
            Action<float, float> once = null;
            once = (dt, udt) =>
            {
                Engine.Ticked -= once;
                action();
            };
            Engine.Ticked += once;
        }
    }

    internal class StandInStore : IStoreController, IExtensionProvider, IAppleExtensions
    {
        IStoreListener listener;
        List<ProductDefinition> products;

        internal StandInStore(IStoreListener listener, List<ProductDefinition> products)
        {
            this.listener = listener;
            this.products = products;
        }

        public void InitiatePurchase(string productId)
        {
            // An id that was never added still gets a consumable product here; in Unity IAP a
            // purchase of an unknown product fails with ProductUnavailable.
            var def = products.Find(p => p.id == productId) ?? new ProductDefinition(productId, ProductType.Consumable);
            var product = new Product(def);
            Debug.Log("store: purchase " + productId);
            if (StoreStandIn.TakeApproval(productId))
            {
                product.receipt = "{\"Store\":\"stand-in\",\"TransactionID\":\"" + Guid.NewGuid() + "\"}";
                // The Complete or Pending result of ProcessPurchase is ignored here, whereas Unity
                // IAP keeps a Pending purchase open until ConfirmPendingPurchase is called.
                StoreStandIn.Later(() => listener.ProcessPurchase(new PurchaseEventArgs(product)));
            }
            else
            {
                StoreStandIn.Later(() => listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined));
            }
        }

        public T GetExtension<T>() where T : IStoreExtension
        {
            return (T)(object)this;
        }

        public void RestoreTransactions(Action<bool> callback)
        {
            StoreStandIn.Later(() => callback(false));
        }
    }
}

namespace UnityEngine.Purchasing.Extension
{
    public interface IPurchasingModule
    {
    }
}

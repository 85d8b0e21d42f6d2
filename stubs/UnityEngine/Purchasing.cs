// Stand-in of the engine's billing (Unity IAP, UnityEngine.Purchasing): no store is reached and
// nobody is charged. It answers unpaid: every purchase fails. Only a test's own call
// (completePurchases, internal and visible to the tests alone) makes it complete purchases.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Purchasing
{
    public enum ProductType
    {
        Consumable,
    }

    public enum PurchaseProcessingResult
    {
        Complete,
        Pending,
    }

    public enum PurchaseFailureReason
    {
        PaymentDeclined,
    }

    public interface IExtensionProvider
    {
    }

    public interface IStoreController
    {
        void InitiatePurchase(string productId);
    }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason);
    }

    public class ProductDefinition
    {
        public string id { get; internal set; }
    }

    public class Product
    {
        public ProductDefinition definition { get; internal set; }
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct { get; internal set; }
    }

    public class StandardPurchasingModule
    {
        public static StandardPurchasingModule Instance() => new StandardPurchasingModule();
    }

    public class ConfigurationBuilder
    {
        internal readonly List<Product> products = new List<Product>();

        public static ConfigurationBuilder Instance(StandardPurchasingModule first) => new ConfigurationBuilder();

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            products.Add(new Product { definition = new ProductDefinition { id = id } });
            return this;
        }
    }

    public static class UnityPurchasing
    {
        internal static bool completePurchases;

        /// <summary>The store answers on a later frame, as a real one does.</summary>
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            // OnInitialized gets null for its extension provider, where Unity IAP passes a real
            // one.
            Engine.Later(0, () => listener.OnInitialized(new StoreController { listener = listener, builder = builder }, null));
        }

        class StoreController : IStoreController
        {
            public IStoreListener listener;
            public ConfigurationBuilder builder;

            public void InitiatePurchase(string productId)
            {
                var product = builder.products.First(p => p.definition.id == productId);
                Debug.Log("[billing] purchase of " + productId);
                Engine.Later(0.5f, () =>
                {
                    if (completePurchases)
                    {
                        // The listener's answer is ignored, so Pending has no effect here, unlike
                        // Unity IAP, which keeps a pending purchase until it is confirmed.
                        listener.ProcessPurchase(new PurchaseEventArgs { purchasedProduct = product });
                    }
                    else
                    {
                        listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                    }
                });
            }
        }
    }
}

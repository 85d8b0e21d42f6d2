using System;
using UnityEngine;
using UnityEngine.Purchasing;

/// <summary>
/// The support purchase through the store: four consumable tiers. A processed purchase answers
/// with the tier's number ("1" to "4"); a failed one, or a store not yet initialised, with a
/// failure.
/// </summary>
public class IAPCustom : MonoBehaviour, IStoreListener
{
    //支持档位1-4的商品ID
    public static readonly string[] productIds = { "support_tier1", "support_tier2", "support_tier3", "support_tier4" };

    IStoreController storeController;
    Action<string> buyCallback;

    void Start()
    {
        ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
        for (int i = 0; i < productIds.Length; i++)
        {
            builder.AddProduct(productIds[i], ProductType.Consumable);
        }
        UnityPurchasing.Initialize(this, builder);
    }

    public void BuyConsumable(int _index, Action<string> _ac)
    {
        if (storeController == null)
        {
            Debug.Log("商店未初始化～");
            _ac("fail");
            return;
        }
        buyCallback = _ac;
        storeController.InitiatePurchase(productIds[_index - 1]);
    }

    public void OnInitialized(IStoreController _controller, IExtensionProvider _extensions)
    {
        storeController = _controller;
    }

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs _args)
    {
        int index = Array.IndexOf(productIds, _args.purchasedProduct.definition.id) + 1;
        buyCallback(index.ToString());
        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(Product _product, PurchaseFailureReason _reason)
    {
        Debug.Log("购买失败:" + _reason);
        buyCallback("fail");
    }
}

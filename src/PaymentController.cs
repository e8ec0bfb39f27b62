/*
 * Singleton that lists the purchasable SKUs and their diamond amounts, read lazily from an
 * assigned JSON asset on first access. A purchase shows a loading dialog and hands off to the
 * platform. The success, failure and cheating handlers each end that dialog. Success also credits
 * the SKU's diamonds and then raises the PaymentSuccess event.
 */
using System.Collections.Generic;
using UnityEngine;
using SimpleJSON;
using System.Linq;

public class PaymentController : MonoSingleton<PaymentController>
{
    [SerializeField]
    TextAsset textAsset;
    List<SkuItem> skuItems;

    public List<SkuItem> SkuItems
    {
        get
        {
            // Parsed only once; later reads return the same list.
            if (skuItems == null)
            {
                skuItems = LoadSkuItems();
            }

            return skuItems;
        }
    }

    private List<SkuItem> LoadSkuItems()
    {
        JSONNode jsonNode = JSON.Parse(textAsset.text);
        JSONNode jsonSkus = jsonNode["skus"];
        List<SkuItem> skus = new List<SkuItem>();

        for (int i = 0; i < jsonSkus.Count; i++)
        {
            SkuItem sku = SkuItem.Parse(jsonSkus[i]);
            skus.Add(sku);
        }

        return skus;
    }

    public int GetDiamondCount(string sku)
    {
        // An unknown SKU gives 0, so a success for it credits nothing.
        SkuItem skuItem = SkuItems.Where(x => x.Sku == sku).FirstOrDefault();
        if (skuItem != null)
        {
            return skuItem.TotalCount;
        }

        return 0;
    }

    public void PurchaseCoins(string sku)
    {
        LoadingDialog2.StartLoading();
        PlatformUtils.PurchaseCoins(sku);
    }

    void PurchaseItem(string sku)
    {
        LoadingDialog2.StartLoading();
        PlatformUtils.PurchaseItem(sku);
    }

    void PaymentSuccess(string sku)
    {
        LoadingDialog2.EndLoading(false);
        // Diamonds are credited before the event is raised, so listeners run after the credit.
        AddDiamonds(sku);

        GameEvents.PaymentSuccess.Value.Invoke(sku);
    }

    void PaymentFailure(string msg)
    {
        LoadingDialog2.EndLoading(false);
    }

    void PaymentCheating(string msg)
    {
        LoadingDialog2.EndLoading(false);
    }

    void AddDiamonds(string sku)
    {
        int count = this.GetDiamondCount(sku);
        AccountRecord.Instance.AddDiamonds(count);
    }
}

using TMPro;
using UnityEngine;

/// <summary>
/// One gem pack in the diamonds shop: its count and price, bought through PaymentController.
/// </summary>
public class ShopItemCell : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI countText;
    [SerializeField] private TextMeshProUGUI priceText;
    [SerializeField] private MButton buyBtn;

    private SkuItem skuItem;

    public void SetSku(SkuItem item)
    {
        skuItem = item;
        countText.text = item.TotalCount.ToString();
        priceText.text = item.Price;
        buyBtn.onClick.AddListener(OnBuyClick);
    }

    private void OnBuyClick()
    {
        buyBtn.PlayClickAnimation(() =>
        {
            UserBehavior.Instance.GemStoreBuy(skuItem.Sku);
            MonoSingleton<PaymentController>.Instance.PurchaseCoins(skuItem.Sku);
        });
    }
}

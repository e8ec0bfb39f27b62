/*
 * Lists diamond packs, one ShopItemCell per SKU from PaymentController. It shows a success message
 * whenever GameEvents.PaymentSuccess fires.
 */
using UnityEngine;

public class DiamondsDialog : Dialog
{
    [SerializeField] private ShopItemCell cellPrefab;
    [SerializeField] private Transform cellContainer;

    public override void Show()
    {
        base.Show();
        LoadCells();
        GameEvents.PaymentSuccess.Value.AddListener(OnPaymetSucess);
    }

    private void OnDestroy()
    {
        GameEvents.PaymentSuccess.Value.RemoveListener(OnPaymetSucess);
    }

    void LoadCells()
    {
        foreach (var item in MonoSingleton<PaymentController>.Instance.SkuItems)
        {
            Instantiate(cellPrefab, cellContainer).SetSku(item);
        }
    }

    void OnPaymetSucess(string sku)
    {
        // The sku argument is not used, so every successful payment gets the same message.
        print("payment");
        ShopMsgDialog.ShowMsg("Purchase success.");
    }
}

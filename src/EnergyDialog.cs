/*
 * Sells energy for diamonds through three fixed offers, one per button. Show attaches the handlers
 * and Close removes them. Each handler checks the diamond balance, debits the diamonds before
 * crediting the energy, reports the diamonds spent through UserBehavior.LifeStoreBuy and then
 * closes the dialog. When the balance is short, DiamondsDialog opens instead.
 */
using UnityEngine;
using UnityEngine.UI;

public class EnergyDialog : Dialog
{
    [SerializeField] private Button trade1;
    [SerializeField] private Button trade2;
    [SerializeField] private Button trade3;

    public override void Show()
    {
        base.Show();
        trade1.onClick.AddListener(TradeClick1);
        trade2.onClick.AddListener(TradeClick2);
        trade3.onClick.AddListener(TradeClick3);
    }

    public override void Close()
    {
        base.Close();
        trade1.onClick.RemoveListener(TradeClick1);
        trade2.onClick.RemoveListener(TradeClick2);
        trade3.onClick.RemoveListener(TradeClick3);
    }

    void TradeClick1()
    {
        if (AccountRecord.Instance.Diamonds >= 5)
        {
            // 5 diamonds buy 5 energy, one per diamond.
            AccountRecord.Instance.ReduceDiamonds(5);
            AccountRecord.Instance.AddEnergy(5);
            UserBehavior.Instance.LifeStoreBuy(5);
            ShopMsgDialog.ShowMsg("Trade 5 energy success.");
            // Close also removes the listeners, so the dialog must be shown again for another
            // trade.
            Close();
        }
        else
        {
            DialogUtil.ShowDialog(nameof(DiamondsDialog));
        }
    }

    void TradeClick2()
    {
        if (AccountRecord.Instance.Diamonds >= 15)
        {
            AccountRecord.Instance.ReduceDiamonds(15);
            // 15 diamonds buy 20 energy, about 1.33 per diamond.
            AccountRecord.Instance.AddEnergy(20);
            UserBehavior.Instance.LifeStoreBuy(15);
            ShopMsgDialog.ShowMsg("Trade 20 energy success.");
            Close();
        }
        else
        {
            DialogUtil.ShowDialog(nameof(DiamondsDialog));
        }
    }

    void TradeClick3()
    {
        if (AccountRecord.Instance.Diamonds >= 30)
        {
            AccountRecord.Instance.ReduceDiamonds(30);
            // 30 diamonds buy 50 energy, about 1.67 per diamond.
            AccountRecord.Instance.AddEnergy(50);
            UserBehavior.Instance.LifeStoreBuy(30);
            ShopMsgDialog.ShowMsg("Trade 50 energy success.");
            Close();
        }
        else
        {
            DialogUtil.ShowDialog(nameof(DiamondsDialog));
        }
    }
}

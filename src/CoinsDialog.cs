/*
 * Sells coins for diamonds through four fixed offers, one per button. Show attaches a handler to
 * each button and Close detaches them, so the handlers exist only while the dialog is open. Each
 * handler checks the diamond balance in AccountRecord. If it is enough, the handler credits the
 * coins, debits the diamonds, reports the diamonds spent through UserBehavior and shows a success
 * message. If it is short, DiamondsDialog opens instead.
 */
using UnityEngine;
using UnityEngine.UI;

public class CoinsDialog : Dialog
{
    [SerializeField] private Button trade1;
    [SerializeField] private Button trade2;
    [SerializeField] private Button trade3;
    [SerializeField] private Button trade4;

    public override void Show()
    {
        base.Show();
        trade1.onClick.AddListener(TradeClick1);
        trade2.onClick.AddListener(TradeClick2);
        trade3.onClick.AddListener(TradeClick3);
        trade4.onClick.AddListener(TradeClick4);
    }

    /// <summary>
    /// RemoveListener matches each method Show added, so reopening the dialog does not stack
    /// handlers.
    /// </summary>
    public override void Close()
    {
        base.Close();
        trade1.onClick.RemoveListener(TradeClick1);
        trade2.onClick.RemoveListener(TradeClick2);
        trade3.onClick.RemoveListener(TradeClick3);
        trade4.onClick.RemoveListener(TradeClick4);
    }

    void TradeClick1()
    {
        // The check uses >=, so a balance of exactly 10 buys the offer and leaves 0. Both the coin
        // credit and the diamond debit sit inside the checked branch.
        if (AccountRecord.Instance.Diamonds >= 10)
        {
            AccountRecord.Instance.AddCoins(6000);
            AccountRecord.Instance.ReduceDiamonds(10);
            // The argument is the diamonds spent, not the coins gained.
            UserBehavior.Instance.CoinStoreBuy(10);
            // The dialog stays open after a trade, so several offers can be bought in a row.
            ShopMsgDialog.ShowMsg("Trade 6000 coins success.");
        }
        else
        {
            // Any shortfall sends the player to the diamond shop and charges nothing.
            DialogUtil.ShowDialog(nameof(DiamondsDialog));
        }
    }

    void TradeClick2()
    {
        if (AccountRecord.Instance.Diamonds >= 60)
        {
            // 60 diamonds yield 39600 coins, 660 per diamond, against 600 in the first offer.
            AccountRecord.Instance.AddCoins(39600);
            AccountRecord.Instance.ReduceDiamonds(60);
            UserBehavior.Instance.CoinStoreBuy(60);
            ShopMsgDialog.ShowMsg("Trade 39600 coins success.");
        }
        else
        {
            DialogUtil.ShowDialog(nameof(DiamondsDialog));
        }
    }

    void TradeClick3()
    {
        if (AccountRecord.Instance.Diamonds >= 120)
        {
            // 120 diamonds yield 86400 coins, 720 per diamond.
            AccountRecord.Instance.AddCoins(86400);
            AccountRecord.Instance.ReduceDiamonds(120);
            UserBehavior.Instance.CoinStoreBuy(120);
            ShopMsgDialog.ShowMsg("Trade 86400 coins success.");
        }
        else
        {
            DialogUtil.ShowDialog(nameof(DiamondsDialog));
        }
    }

    void TradeClick4()
    {
        if (AccountRecord.Instance.Diamonds >= 250)
        {
            // 250 diamonds yield 195000 coins, 780 per diamond, the best rate of the four.
            AccountRecord.Instance.AddCoins(195000);
            AccountRecord.Instance.ReduceDiamonds(250);
            UserBehavior.Instance.CoinStoreBuy(250);
            ShopMsgDialog.ShowMsg("Trade 195000 coins success.");
        }
        else
        {
            DialogUtil.ShowDialog(nameof(DiamondsDialog));
        }
    }
}

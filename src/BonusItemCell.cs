/*
 * Shows one bonus item in a list and toggles its selection, paying either with a ticket of the
 * item's type or with account coins. SetBonusItem must be called first. It stores the item and the
 * selection callback, and it decides once, from the TicketManager counts, whether the cell runs in
 * ticket mode or coin mode. OnButtonClicked then flips IsSelected through the matching path, swaps
 * the background and check mark, and reports the new state through the stored callback.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class BonusItemCell : MonoBehaviour {
	[SerializeField]
	private Image bgImage;
	[SerializeField]
	private Image itemImage;
	[SerializeField]
	private TextMeshProUGUI itemText;
	[SerializeField]
	private Image priceImage;
	[SerializeField]
	private TextMeshProUGUI priceText;
	[SerializeField]
	private Image checkMarkImage;
	[SerializeField]
	private Sprite bgNormal;
	[SerializeField]
	private Sprite bgSelected;
    [SerializeField]
    private Sprite tickets;

	public BonusItem BonusItem {
		get;
		private set;
	}
	public BonusItemType ItemType;
	public bool IsSelected {
		get;
		private set;
	}
	
	/// <summary>
	/// Callback stored by SetBonusItem and raised with the new selection state after each completed
	/// toggle; it may be null.
	/// </summary>
	private System.Action<bool> selectionChanged;
    /// <summary>
    /// Set only in SetBonusItem, so tickets gained or spent later do not switch a cell between
    /// ticket mode and coin mode.
    /// </summary>
    public bool hasTicket { get; private set; }

    
	public void SetBonusItem(BonusItem bonusItem, System.Action<bool> selectionChanged) {
		BonusItem = bonusItem;
		itemText.text = bonusItem.Text;
		this.selectionChanged = selectionChanged;

        // Must run after BonusItem is assigned, because CheckHaveTickets switches on its ItemType.
        // When it returns true, it has already put the ticket count into priceText.
        hasTicket = CheckHaveTickets();
	
        if (!hasTicket)
        {
            priceText.text = bonusItem.Cost.ToString();
        }
	}

    /// <summary>
    /// Returns true when the account holds at least one ticket of the item's type, and in that case
    /// shows the ticket sprite and the count in the price area; for example, a BubbleTicket count
    /// of 3 shows 3. Types outside the five listed cases return false.
    /// </summary>
    private bool CheckHaveTickets()
    {
        switch (BonusItem.ItemType)
        {
            case (BonusItemType.Score):
                if(TicketManager.Instance.ScoreTicket > 0)
                {
                    priceImage.sprite = tickets;
                    priceText.text = TicketManager.Instance.ScoreTicket.ToString();
                    return true;
                }
                return false;
            case (BonusItemType.Bubble):
                if (TicketManager.Instance.BubbleTicket > 0)
                {
                    priceImage.sprite = tickets;
                    priceText.text = TicketManager.Instance.BubbleTicket.ToString();
                    return true;
                }
                return false;
            case (BonusItemType.Coin):
                if (TicketManager.Instance.CoinTicket > 0)
                {
                    priceImage.sprite = tickets;
                    priceText.text = TicketManager.Instance.CoinTicket.ToString();
                    return true;
                }
                return false;
            case (BonusItemType.Reduce):
                if (TicketManager.Instance.ReduceTicket > 0)
                {
                    priceImage.sprite = tickets;
                    priceText.text = TicketManager.Instance.ReduceTicket.ToString();
                    return true;
                }
                return false;
            case (BonusItemType.Time):
                if (TicketManager.Instance.TimeTicket > 0)
                {
                    priceImage.sprite = tickets;
                    priceText.text = TicketManager.Instance.TimeTicket.ToString();
                    return true;
                }
                return false;
            default:
                return false;
        }
    }

	public void SetSelected(bool selected) {
		if (BonusItem == null) {
			return;
		}
		// Selecting needs coins for the full cost. With a Cost of 500 and 300 coins, the coins
		// dialog opens and neither the state nor the visuals change. Deselecting has no such
		// check.
		if (selected && AccountRecord.Instance.Coins < BonusItem.Cost) {
			DialogUtil.ShowDialog("CoinsDialog");
			return;
		}
		// Selecting charges the cost and deselecting refunds the same amount, so toggling on and
		// then off leaves the balance unchanged.
		if (selected) {
			AccountRecord.Instance.ReduceCoins(BonusItem.Cost);
		} else {
			AccountRecord.Instance.AddCoins(BonusItem.Cost);
		}
		IsSelected = selected;
		checkMarkImage.gameObject.SetActive(selected);
		bgImage.sprite = selected ? bgSelected : bgNormal;
		if (selectionChanged != null) {
			selectionChanged(selected);
		}
	}

    public void OnButtonClicked()
    {
        if (hasTicket)
        {
            SetSelectedByTicket(!IsSelected);
        }
        else
        {
            SetSelected(!IsSelected);
        }
    }

    /// <summary>
    /// Ticket-mode counterpart of SetSelected. The visual update and the callback match it, but one
    /// ticket is taken or given back instead of coins.
    /// </summary>
    private void SetSelectedByTicket(bool selected)
    {
        if (BonusItem == null)
        {
            return;
        }
        if (selected)
        {
            UseTicket(true);
        }
        else
        {
            UseTicket(false);
        }
        IsSelected = selected;
        checkMarkImage.gameObject.SetActive(selected);
        bgImage.sprite = selected ? bgSelected : bgNormal;
        if (selectionChanged != null)
        {
            selectionChanged(selected);
        }
    }

    /// <summary>
    /// Takes one ticket of the item's type when isUsed is true and gives one back when it is false,
    /// then shows the new count. For example, 3 Score tickets read 2 after selecting and 3 again
    /// after deselecting. Other item types leave both the tickets and the text untouched.
    /// </summary>
    private void UseTicket(bool isUsed)
    {
        switch (BonusItem.ItemType)
        {
            case (BonusItemType.Score):
                if (isUsed)
                {
                    TicketManager.Instance.UseScoreTicket(1);
                }
                else
                {
                    TicketManager.Instance.GetScoreTicket(1);
                }
                priceText.text = TicketManager.Instance.ScoreTicket.ToString();
                break;
            case (BonusItemType.Bubble):
                if (isUsed)
                {
                    TicketManager.Instance.UseBubbleTicket(1);
                }
                else
                {
                    TicketManager.Instance.GetBubbleTicket(1);
                }
                priceText.text = TicketManager.Instance.BubbleTicket.ToString();
                break;
            case (BonusItemType.Coin):
                if (isUsed)
                {
                    TicketManager.Instance.UseCoinTicket(1);
                }
                else
                {
                    TicketManager.Instance.GetCoinTicket(1);
                }
                priceText.text = TicketManager.Instance.CoinTicket.ToString();
            break;
                case (BonusItemType.Reduce):
                if (isUsed)
                {
                    TicketManager.Instance.UseReduceTicket(1);
                }
                else
                {
                    TicketManager.Instance.GetReduceTicket(1);
                }
                priceText.text = TicketManager.Instance.ReduceTicket.ToString();
                break;
            case (BonusItemType.Time):
                if (isUsed)
                {
                    TicketManager.Instance.UseTimeTicket(1);
                }
                else
                {
                    TicketManager.Instance.GetTimeTicket(1);
                }
                priceText.text = TicketManager.Instance.TimeTicket.ToString();
                break;
            default:
                break;
        }
    }
}

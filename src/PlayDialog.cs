/*
 * Lets the player pick bonus items before a game and start it. Show binds each BonusItemCell to
 * the GameplayRules bonus item of the same type. Selecting a cell swaps the tip text for that
 * item's detail and sprite. Start spends one energy, or opens EnergyDialog when none is left, then
 * builds GameBonusItems from the selected cells and starts the session. Closing without starting
 * refunds each selected item: a ticket for cells with hasTicket, otherwise the item's Cost in
 * coins.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using System.Linq;
public class PlayDialog : Dialog {
	[SerializeField]
	private RectTransform contentTransform;
	[SerializeField]
	private BonusItemCell[] bonusItemCells;
	[SerializeField]
	private TextMeshProUGUI tipText;
	[SerializeField]
	private TextMeshProUGUI bonusDetailText;
	[SerializeField]
	private Image bonusItemImage;
	[SerializeField]
	private BonusItemSpritePair[] itemSprites;
	[SerializeField]
	private CanvasGroup raycaster;
	[SerializeField]
	private MButton startBtn;
	[SerializeField]
	private MButton backBtn;

	private bool coinsCunsomed = false;
	private bool isClicked;

	public override void Show ()
	{	
		base.Show ();
		var bonusItems = Singleton<GameplayRules>.Instance.BonusItems;
		foreach (var itemCell in this.bonusItemCells) {
			// First throws when no item matches, so every cell's ItemType needs an entry in
			// BonusItems.
			var bonusItem = bonusItems.First (x => x.ItemType == itemCell.ItemType);
			if (bonusItem != null) {
				itemCell.SetBonusItem (bonusItem, (selected) => {
					tipText.gameObject.SetActive(!selected);
					bonusDetailText.gameObject.SetActive(selected);
					bonusItemImage.gameObject.SetActive(selected);
					if(selected){
						bonusDetailText.text = bonusItem.Detail;
						bonusItemImage.sprite = GetItemSprite(bonusItem.ItemType);
						bonusItemImage.SetNativeSize();
					}
					Timer.Schedule(0,()=>{
						
					},this);
				});
			}
		}
		RegisterClickEcvent ();
	}

	private void RegisterClickEcvent()
	{
		startBtn.onClick.AddListener(OnPlayClicked);
		backBtn.onClick.AddListener (OnBackClick);
	}

	public void OnPlayClicked()
	{
		startBtn.PlayClickAnimation (() => {
			// The guard is cleared again when energy runs out, so the player can retry after
			// EnergyDialog.
			if(isClicked){
				return;
			}
			isClicked = true;
			if(!ReduceEnergy()){
				DialogUtil.ShowDialog("EnergyDialog");
				isClicked = false;
			}
			else{
				// Set before the session starts so that a later Close does not refund the
				// selections.
				coinsCunsomed = true;
				// Turning off raycast blocking on the dialog's group stops further input on it.
				this.raycaster.blocksRaycasts = false;
				GameBonusItems gameBonusItems = new GameBonusItems();
				foreach(var itemCell in bonusItemCells)
				{
					if(itemCell.IsSelected)
					{
						gameBonusItems.SetBonusItem(itemCell.ItemType);
						UserBehavior.Instance.BonusItemsSelect(itemCell.ItemType);					
					}
				}
				GameSession.StartSession(gameBonusItems);
				GameEvents.HomeStartReduceEnergy.Invoke();

				UserBehavior.Instance.BonusItemsPlay();
			}
		});
	}

	public void OnBackClick()
	{
		backBtn.PlayDisableAnimation (Close,true);
	}

	public override void Close ()
	{
		// Refunds apply only if the game was never started.
		if (!coinsCunsomed) {
			AddBackSelectedCoins ();
		}
		base.Close ();

	}

	private Sprite GetItemSprite(BonusItemType itemType)
	{
		// Like the lookup in Show, this throws when itemSprites has no entry for the type.
		var itemSprite = itemSprites.First (x => x.ItemType == itemType);
		if (itemSprite != null) {
			return itemSprite.Sprite;
		}
		return null;
	}

	private void AddBackSelectedCoins()
	{
		var totalCoin = 0;
		foreach (var itemCell in bonusItemCells) {
			// Ticket cells give back a ticket instead of coins. For example, two selected coin
			// cells costing 100 and 200 give 300 coins in a single AddCoins call.
			if (itemCell.hasTicket && itemCell.IsSelected) {
				AddBackTickets (itemCell.ItemType);
			}else if (itemCell.IsSelected && itemCell.BonusItem != null) {
				totalCoin += itemCell.BonusItem.Cost;
			}
		}
		if (totalCoin > 0) {
			AccountRecord.Instance.AddCoins (totalCoin);
		}
	}

	private bool ReduceEnergy()
	{
		// Energy is spent only when at least one remains; otherwise nothing changes and false is
		// returned.
		if (AccountRecord.Instance.Energy > 0) {
			SoundManager.EnergyBuckleSound ();
			SoundManager.StopHomeMusic ();
			AccountRecord.Instance.ReduceEnergy (1);
			return true;
		}
		return false;
	}

	private void AddBackTickets(BonusItemType type)
	{
		// Gives back one ticket of the matching kind; any other type refunds nothing.
		switch (type) {
		case BonusItemType.Score:
			TicketManager.Instance.GetScoreTicket (1);
			break;
		case BonusItemType.Bubble:
			TicketManager.Instance.GetBubbleTicket (1);
			break;
		case BonusItemType.Coin:
			TicketManager.Instance.GetCoinTicket (1);
			break;
		case BonusItemType.Reduce:
			TicketManager.Instance.GetReduceTicket (1);
			break;
		case BonusItemType.Time:
			TicketManager.Instance.GetTimeTicket (1);
			break;
		default:
			break;
		}

	}
}

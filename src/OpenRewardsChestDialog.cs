/*
 * Opens a chest into a centered row of reward cards, one card per RewardItem. Show sets up
 * OpenChestAnim with the chest type and callbacks, lays out the cards, hides the OK button and
 * attaches the button listeners. Each Open trigger plays the chest animation, whose OnOpen
 * callback reveals the card at openChestCardIndex. When that card's animation ends, Open is
 * triggered again for the next card, and the last card leads to PlayFinalAnim. OK queues every
 * reward with MainGiftQueue and then closes.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;

public class OpenRewardsChestDialogContext : DialogContext
{
	public int Type { get; set;}
	public RewardItem[] RewardItems { get; set; }
}

public class OpenRewardsChestDialog : Dialog<OpenRewardsChestDialogContext> {
	[Header("SerializeField")]
	public Animator chestAnim;
	public RectTransform cardList;
	public RewardCard rewardCardPrefab;
	public MButton tapToOpenButton;
	public TextMeshProUGUI tapToOpenText;
	public MButton okButton;
	private RectTransform okButtonRectTransform;
	private OpenChestAnim openChestAnim;
	private bool isOpened = false;
	List<RewardCard> cardsObjects = new List<RewardCard> ();
	/// <summary>
	/// Index of the next card to reveal; it advances only in a card's animation-finished callback.
	/// </summary>
	private int openChestCardIndex = 0;

  public static void ShowDialog(int type,RewardItem[] rewardItems)
  {
    DialogUtil.ShowDialogWithContext<OpenRewardsChestDialogContext>("OpenRewardsChestDialog", new OpenRewardsChestDialogContext(){
			Type = type,
			RewardItems = rewardItems
		});
  }

	public override void Show ()
	{
		base.Show ();
		chestAnim.gameObject.SetActive (true);
		this.openChestAnim = this.chestAnim.gameObject.GetComponent<OpenChestAnim> ();
		this.openChestAnim.SetType (dialogContext.Type);
		// OnOpen drives the card loop; OnOpenComplete is wired to an empty handler.
		this.openChestAnim.OnOpen = this.OnOpenChestProgress;
		this.openChestAnim.OnOpenComplete = this.OnOpenChestComplete;
		this.okButtonRectTransform = this.okButton.GetComponent<RectTransform> ();
		okButtonRectTransform.localScale = Vector2.zero;
		SetCardList ();
		RegisterClickEvent ();
	}

	private void RegisterClickEvent()
	{
		tapToOpenButton.onClick.AddListener (OnTap);
		okButton.onClick.AddListener (OnOkClick);
	}

	public void SetCardList()
	{
		int cardInfoWidth = 294;
		int padding = 20;
		int rewardCount = dialogContext.RewardItems.Length;
		for (int i = 0; i < rewardCount; i++) {
			RewardItem rewardItem = dialogContext.RewardItems [i];
			RewardCard rewardCard = Instantiate (rewardCardPrefab, cardList);
			// Slot offset from the center: 3 cards give -1, 0, 1, while 4 cards give (int)4/2 = 2
			// plus 0.5, so -1.5, -0.5, 0.5, 1.5.
			float pos = (i - rewardCount/2 + (rewardCount + 1)%2 * 0.5f);
			// Slots are 294 + 20 = 314 units apart, so pos -1.5 gives x = -471.
			float anchoredX = pos * cardInfoWidth + pos * padding;
			rewardCard.GetComponent<RectTransform>().anchoredPosition = new Vector2 (anchoredX, 0);
			rewardCard.SetContent (rewardItem);
			cardsObjects.Add (rewardCard);
		}
	}

	public void OnTap()
	{
		// Only the first tap starts the chest; later taps are ignored.
		if (!isOpened) {
			isOpened = true;
			PlayOpenChestAnim ();
			PlayTapToOpenAnim ();
		}
	}
	private void PlayOpenChestAnim()
	{
		chestAnim.SetTrigger ("Open");
	}
	private void PlayTapToOpenAnim()
	{
		DOTween.Sequence ().Append (tapToOpenText.GetComponent<RectTransform> ().DOScale (2f, 0.5f).SetEase (Ease.InBounce))
			.Join (tapToOpenText.DOFade (0f, 0.5f).SetEase (Ease.InBounce))
			.OnComplete (() => {
				Destroy (tapToOpenButton.gameObject);
			});
	}

	public void PlayCardAnim()
	{
		// Returns at once when every card has already played or the list is empty.
		if (openChestCardIndex >= cardsObjects.Count) {
			return;
		}
		// Fires the chest's Open trigger again after each card, so OnOpen calls back here for the
		// next card; the last card goes to the final animation instead.
		cardsObjects [this.openChestCardIndex].PlayCardAnim (() => {
			openChestCardIndex ++;
			if (openChestCardIndex < cardsObjects.Count) {
				PlayOpenChestAnim ();
			} else {
				PlayFinalAnim ();
			}
		});
	}
  public void OnOpenChestProgress()
	{
		PlayCardAnim ();
	}

	public void OnOpenChestComplete()
	{

	}

	public void PlayFinalAnim()
	{
		// Grows the OK button to full size, then waits 1 s. OnAllCardsShowEnd is called right
		// away, not after these tweens.
		Sequence okButtonSeq = DOTween.Sequence ().Append(this.okButtonRectTransform.DOScale(1f, 0.3f).SetEase(Ease.OutBounce));
		DOTween.Sequence ().Append(okButtonSeq)
						   .AppendInterval(1f).OnComplete(OnAllAnimsComplete);
		openChestAnim.OnAllCardsShowEnd();
	}
	public void ShowPanel()
	{
		DOTween.Sequence ().Append (this.cardList.DOScale (1f , 0.3f).SetEase(Ease.OutBounce))
			.Append(this.okButtonRectTransform.DOScale(1f, 0.3f).SetEase(Ease.OutBounce));
	}
    public void OnOkClick()
    {
	    // Rewards are queued and delivered only after the click animation, just before the dialog
	    // closes.
	    okButton.PlayClickAnimation (() => {			
				foreach(var reward in dialogContext.RewardItems)
				{
					Singleton<MainGiftQueue>.Instance.AppendGiftTask(reward);
				}
				Singleton<MainGiftQueue>.Instance.PerformGiftTask ();
				Close ();
			});
    }

  private void OnAllAnimsComplete()
  {

  }

}

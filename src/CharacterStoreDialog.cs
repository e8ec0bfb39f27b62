/*
 * Store dialog for buying a normal character chest with either one ticket or coins; Show makes the
 * other two chest buttons non-interactable. Show reads the ticket counts into hasNormalTicket and
 * hasPremiumTicket and swaps in ticket icons. It then hooks the button clicks and the
 * ticket-change events, and OnDestroy unhooks the ticket events. A normal-chest click plays the
 * button animation and opens a confirm dialog priced at 1 ticket or NormalCost coins. On confirm
 * it spends the ticket or the coins, then opens a chest dialog with a random normal-box character.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class CharacterStoreDialog : Dialog
{
    private const int NormalCost = 10000;
    private const int SelectCost = 30000;
    private const int PremiumCost = 30000;

    public MButton normalChest;

    public MButton selectChest;

    public MButton premiumChest;

    [SerializeField] private Image normalIcon;
    [SerializeField] private Sprite normalSprite;
    [SerializeField] private TextMeshProUGUI normalText;

    [SerializeField] private Image premiumIcon;
    [SerializeField] private Sprite premiumSprite;
    [SerializeField] private TextMeshProUGUI premiumText;

    private bool hasNormalTicket;
    private bool hasPremiumTicket;

    public static void ShowDialog()
    {
        DialogUtil.ShowDialog("CharacterStoreDialog");
    }

    public override void Show()
    {
        base.Show();
        CheckHasTickets();

        selectChest.interactable = false;
        premiumChest.interactable = false;

        RegisterClickEvent();
    }

    private void RegisterClickEvent()
    {
        normalChest.onClick.AddListener(OnNormalChestClick);
        selectChest.onClick.AddListener(OnSelectChestClick);
        premiumChest.onClick.AddListener(OnPremiumChestClick);

        TicketManager.NormalChestTicketChange.AddListener(ChangeNormalTicketCount);
        TicketManager.PremiumChestTicketChange.AddListener(ChangePremiumTicketCount);
    }

    private void OnDestroy()
    {
        TicketManager.NormalChestTicketChange.RemoveListener(ChangeNormalTicketCount);
        TicketManager.PremiumChestTicketChange.RemoveListener(ChangePremiumTicketCount);
    }

    #region 事件

    public void OnNormalChestClick()
    {
        normalChest.PlayClickAnimation(() =>
        {
            // The price shown is 1 when a ticket is held and 10000 otherwise; the ticket sprite is
            // passed only in the ticket case.
            ConfirmPurchaseDialog.ShowDialog(hasNormalTicket ? 1 : NormalCost, OnConfirmPurchaseNormalBox, null,
                hasNormalTicket ? normalSprite : null);
        });
        UserBehavior.Instance.PetStoreClickChest();
    }

    public void OnSelectChestClick()
    {
    }

    public void OnPremiumChestClick()
    {
    }
    
    public void OnConfirmPurchaseNormalBox()
    {
        // hasNormalTicket is cleared when the last ticket is used, so the next chest costs coins.
        if (hasNormalTicket)
        {
            TicketManager.Instance.UseNormalChestTicket(1);
            hasNormalTicket = TicketManager.Instance.NormalChestTicket > 0;
            // The counter text is refreshed even when it drops to 0, while the icon set in
            // CheckHasTickets is left as it is.
            normalText.text = TicketManager.Instance.NormalChestTicket.ToString();
        }
        else
        {
            int needCoins = NormalCost;
            // Without enough coins the coin dialog opens instead, and nothing is charged or
            // opened.
            if (AccountRecord.Instance.Coins < needCoins)
            {
                DialogUtil.ShowDialog("CoinsDialog");
                return;
            }

            AccountRecord.Instance.ReduceCoins(needCoins);
        }

        OpenChestDialog.ShowDialog(CharacterStoreDatabase.Instance.GetRandomCharacter(BoxType.Normal));
    }
    #endregion

    // 轮抽贮藏
    private void CheckHasTickets()
    {
        // Only a positive count sets the flag, icon and text; with zero tickets the flags stay
        // false and the prefab's icon and text are kept.
        if (TicketManager.Instance.NormalChestTicket > 0)
        {
            hasNormalTicket = true;
            normalIcon.sprite = normalSprite;
            normalText.text = TicketManager.Instance.NormalChestTicket.ToString();
        }

        if (TicketManager.Instance.PremiumChestTicket > 0)
        {
            hasPremiumTicket = true;
            premiumIcon.sprite = premiumSprite;
            premiumText.text = TicketManager.Instance.PremiumChestTicket.ToString();
        }
    }

    private void ChangeNormalTicketCount()
    {
        // Ticket-change events only update the counter once the dialog has seen a ticket, so the
        // coin-mode text is not overwritten.
        if (hasNormalTicket)
        {
            normalText.text = TicketManager.Instance.NormalChestTicket.ToString();
        }
    }

    private void ChangePremiumTicketCount()
    {
        if (hasPremiumTicket)
        {
            premiumText.text = TicketManager.Instance.PremiumChestTicket.ToString();
        }
    }
}

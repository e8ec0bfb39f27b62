/*
 * Asks the player to confirm a coin-priced purchase and hands the choice back to the caller.
 * ShowDialog packs the price, an optional icon and two callbacks into a
 * ConfirmPurchaseDialogContext, which Show then reads. OK and Cancel each play their click
 * animation, close the dialog, and only after closing run the matching callback. The close button
 * runs no callback.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ConfirmPurchaseDialogContext : DialogContext
{
    public int Coins { get; set; }
    public Sprite Icon { get; set; }
    public Action OnOkClickAction { get; set; }
    public Action OnCancelClickAction { get; set; }
}

public class ConfirmPurchaseDialog : Dialog<ConfirmPurchaseDialogContext>
{
    [SerializeField] private MButton closeBtn;
    [SerializeField] private MButton cancelBtn;
    [SerializeField] private MButton okBtn;

    [SerializeField] private Image icon;
    public Text coinsText;

    public static void ShowDialog(int coins, Action onOkClickAction, Action onCancelClickAction, Sprite ticketSprite)
    {
        DialogUtil.ShowDialogWithContext(nameof(ConfirmPurchaseDialog), new ConfirmPurchaseDialogContext()
        {
            Coins = coins,
            Icon = ticketSprite,
            OnOkClickAction = onOkClickAction,
            OnCancelClickAction = onCancelClickAction,
        });
    }

    public override void Show()
    {
        base.Show();
        // The icon is replaced only when one was passed; otherwise the prefab's sprite stays.
        coinsText.text = Utility.FormatNumberWithComma(dialogContext.Coins);
        if (dialogContext.Icon != null)
            icon.sprite = dialogContext.Icon;

        RegisterClickEvent();
    }

    private void RegisterClickEvent()
    {
        okBtn.onClick.AddListener(OnOkClick);
        cancelBtn.onClick.AddListener(OnCancelClick);
        closeBtn.onClick.AddListener(OnCloseClick);
    }
    
    public void OnOkClick()
    {
        // Both ticket events fire and PetStoreOpenChest is logged as soon as OK is pressed.
        // OnOkClickAction waits for the animation and the close.
        TicketManager.PremiumChestTicketChange?.Invoke();
        TicketManager.NormalChestTicketChange?.Invoke();
        okBtn.PlayClickAnimation(() =>
        {
            Close(() =>
            {
                dialogContext.OnOkClickAction?.Invoke();
            });
        });
        UserBehavior.Instance.PetStoreOpenChest();
    }

    public void OnCancelClick()
    {
        cancelBtn.PlayClickAnimation(() =>
        {
            Close(() =>
            {
                dialogContext.OnCancelClickAction?.Invoke();
            });
        });
    }

    private void OnCloseClick()
    {
        closeBtn.PlayClickAnimation(() =>
        {
            Close();
        });
    }
}

/*
 * Confirmation dialog for sending a heart. ShowDialog stores a send callback and a cancel callback
 * in the context, and OK or Cancel closes the dialog and then invokes the matching one.
 */
using System;
using UnityEngine;

public class SendHeartConfirmDialogContext : DialogContext
{
    public Action SendHeartDelegate { get; set; }
    public Action OnCanelAction { get; set; }
}

public class SendHeartConfirmDialog : Dialog<SendHeartConfirmDialogContext>
{ 
    public static void ShowDialog(Action sendHeartDelegate, Action onCancelAction)
    {
        SendHeartConfirmDialogContext context = new SendHeartConfirmDialogContext()
        {
            SendHeartDelegate = sendHeartDelegate,
            OnCanelAction = onCancelAction
        };
        DialogUtil.ShowDialogWithContext("SendHeartConfirmDialog", context);
    }

    public override void Show()
    {
        base.Show();
    }

    public void OnOkClick()
    {
        Close(() =>
        {
            // Both callbacks are invoked without a null check, so callers must supply both.
            dialogContext.SendHeartDelegate();
        });
    }

    public void OnCancelClick()
    {
        Close(() =>
        {
            dialogContext.OnCanelAction();
        });
    }
}

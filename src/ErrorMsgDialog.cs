/*
 * Shows an error text and runs an optional callback when the dialog closes. ShowMsg stores the
 * text and the callback in the context. Show puts the text on the label, and Close passes the
 * callback to the base close.
 */
using System;
using TMPro;
using UnityEngine;

public class ErrorMsgDialogContext : DialogContext
{
    public string Msg { get; set; }
    public Action OnClose { get; set; }
}

public class ErrorMsgDialog : Dialog<ErrorMsgDialogContext>
{
    public TextMeshProUGUI txtMessage;

    private Action onClose;

    public static void ShowMsg(string message, Action onClose = null)
    {
        DialogUtil.ShowDialogWithContext(nameof(ErrorMsgDialog), new ErrorMsgDialogContext()
        {
            Msg = message,
            OnClose = onClose
        });
    }

    public override void Show()
    {
        base.Show();
        txtMessage.text = dialogContext.Msg;
    }

    public override void Close()
    {
        base.Close(dialogContext.OnClose);
    }
}

/*
 * Simple message dialog: ShowMsg wraps a string in a context and opens the shop message dialog,
 * whose Show copies the string into the text field.
 */
using TMPro;

public class ShopMsgDialogContext : DialogContext
{
    public string Msg { get; set; }
}

public class ShopMsgDialog : Dialog<ShopMsgDialogContext>
{
    public TextMeshProUGUI txtMessage;

    public static void ShowMsg(string message)
    {
        DialogUtil.ShowDialogWithContext("ShopMsgDialog",
            new ShopMsgDialogContext { Msg = message});
    }

    public override void Show()
    {
        base.Show();

        txtMessage.text = dialogContext.Msg;
    }
}

/*
 * Opens a gift list through DialogUtil by name. Show and Close only defer to the base class.
 */
using UnityEngine;
using UnityEngine.UI;


public class GiftListDialog : Dialog
{
    public static void ShowDialog()
    {
        DialogUtil.ShowDialog(nameof(GiftListDialog));
    }

    public override void Show()
    {
        base.Show();
    }

    public override void Close()
    {
        base.Close();
    }
}

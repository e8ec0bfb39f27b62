/*
 * Loads the named dialog prefab from Resources and instantiates and shows it. The context variant
 * sets the context before Show, so a Dialog<T> already has it while showing.
 */
using UnityEngine;

/// <summary>
/// Opens dialogs by name from Prefabs/Dialogs.
/// </summary>
public static class DialogUtil
{
    public static Dialog ShowDialog(string dialogName)
    {
        Dialog dialog = Create(dialogName);
        dialog.Show();
        return dialog;
    }

    public static Dialog ShowDialogWithContext<T>(string dialogName, T context) where T : DialogContext
    {
        Dialog dialog = Create(dialogName);
        dialog.SetContext(context);
        dialog.Show();
        return dialog;
    }

    private static Dialog Create(string dialogName)
    {
        return Object.Instantiate(Resources.Load<Dialog>("Prefabs/Dialogs/" + dialogName));
    }
}

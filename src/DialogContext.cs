/// <summary>
/// Data handed to a dialog before it shows; from names where the dialog was opened.
/// </summary>
public class DialogContext
{
    public string From { get; private set; }

    public DialogContext(string from = null)
    {
        From = from;
    }
}

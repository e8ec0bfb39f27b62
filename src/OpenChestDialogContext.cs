/// <summary>
/// Dialog context that carries a single character id.
/// </summary>
public class OpenChestDialogContext : DialogContext
{
    public int CharacterId { get; set; }
}

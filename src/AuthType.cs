/// <summary>
/// Describes linked platform authentication types.
/// </summary>
public enum AuthType
{
	/// <summary>
	/// Values start at 1, so a zero default matches no member.
	/// </summary>
	Facebook = 1,
	Google = 2,
	Guest = 3
}

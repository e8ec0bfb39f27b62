/// <summary>
/// Declares an empty MonoSingleton subclass with no members of its own.
/// </summary>
public class CharacterAssetsManager : MonoSingleton<CharacterAssetsManager>
{
}

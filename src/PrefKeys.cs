/// <summary>
/// Key strings for the quiet-sound and quiet-music settings.
/// </summary>
public static class PrefKeys
{
    public const string IS_QUIET_SOUND = "is_quiet_sound";
    public const string IS_QUIET_MUSIC = "is_quiet_music";
}

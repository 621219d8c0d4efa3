/// <summary>
/// Kind of an Audio entry (music or sound), also passed as a slot to AudioManager.play.
/// </summary>
public enum AudioType
{
    Music,
    Sound,
    background,
    foreground
}

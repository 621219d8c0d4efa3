/// <summary>
/// The undo ghost: a removed piece fades in or out over UNDO_GHOST_FADE_DURATION (0.6 s).
/// </summary>
public class GameGhost
{
    /// <summary>
    /// In logic frames of GameController.FRAME_TIME: 15 x 0.04 s = 0.6 s.
    /// </summary>
    public const int APPEAR_DURATION = 15;
}

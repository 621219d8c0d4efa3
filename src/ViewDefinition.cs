/// <summary>
/// The screens ViewController registers, each with its prefab path under Views/.
/// </summary>
public enum ViewDefinition
{
    INTRO,
    MAIN_MENU,
    LEVEL_SELECTION,
    GAME_HUD,
    LEVEL_COMPLETE,
    LEVEL_FAILURE,
    PAUSE_MENU,
    END_GAME,
    REVIVE_MENU,
    POPUP,
    GAME_SERVICE_MENU,
    TRANSITION_LONDON_TO_EGYPT
}

/// <summary>
/// The application states. INTRO comes first: it is the default value, the state
/// ApplicationController.Awake enters.
/// </summary>
public enum ApplicationStateDefinition
{
    INTRO,
    SERVICE_LOADING,
    MAIN_MENU,
    LEVEL_SELECTION,
    GAME,
    END_GAME
}

/*
 * Loads the main-menu scene and opens its view once the previous scene has unloaded. On play, it
 * closes the view and starts the saved current level if that level is unlocked, or opens level
 * selection otherwise.
 */
using UnityEngine;

public class ApplicationMainMenuState : ApplicationState {
    private MainMenuView m_mainMenu;

    public ApplicationMainMenuState(ApplicationController p_controller) : base(p_controller) {}

    public override void enter()
    {
        m_sceneController.loadScene("MainMenu", onSceneUnload, null);
    }

    private void onSceneUnload()
    {
        m_mainMenu = m_viewController.open(ViewDefinition.MAIN_MENU) as MainMenuView;
        m_mainMenu.addPlayAction(onPlay);
    }

    private void onPlay()
    {
        m_mainMenu.removePlayAction(onPlay);

        m_viewController.close(ViewDefinition.MAIN_MENU);

        var playerData = m_controller.playerData;

        // The menu view has already been closed above, so an out-of-range currentLevel goes to
        // level selection.
        if (playerData == null || playerData.levelData.Count <= playerData.currentLevel)
        {
            m_controller.changeState(ApplicationStateDefinition.LEVEL_SELECTION);
			return;
		}

        var currentLevel = playerData.levelData[playerData.currentLevel];

        // e.g. currentLevel 3 with entry 3 locked goes to LEVEL_SELECTION; with entry 3 unlocked
        // it goes straight to GAME.
        if (currentLevel.unlocked)
        {
            m_controller.changeState(ApplicationStateDefinition.GAME);
        }
        else
        {
            m_controller.changeState(ApplicationStateDefinition.LEVEL_SELECTION);
        }
    }
}

/*
 * Shows level selection over a solid camera background. enter starts the menu music and loads the
 * scene, and the view opens once the previous scene has unloaded. Either button detaches both
 * handlers and closes the view before it switches to GAME or MAIN_MENU.
 */
using UnityEngine;

public class ApplicationLevelSelectionState : ApplicationState {
    private LevelSelectionView m_levelSelection;

    public ApplicationLevelSelectionState(ApplicationController p_controller) : base(p_controller) {}

    public override void enter()
    {
        AudioManager.Instance.playMenuMusic();
        // Solid-colour clearing lasts only while this state is current; exit sets Skybox back.
        Camera.main.clearFlags = CameraClearFlags.Color;
        m_sceneController.loadScene("LevelSelection", onSceneUnloaded, null);
    }

    private void onSceneUnloaded()
    {
        m_levelSelection = m_viewController.open(ViewDefinition.LEVEL_SELECTION) as LevelSelectionView;
        m_levelSelection.addLevelAction(onLevelButton);
        m_levelSelection.addBackAction(onBackButton);
    }

    /// <summary>
    /// The view is closed here rather than in exit, so both buttons must close it themselves.
    /// </summary>
    private void onLevelButton()
    {
        m_levelSelection.removeLevelAction(onLevelButton);
        m_levelSelection.removeBackAction(onBackButton);
        m_viewController.close(ViewDefinition.LEVEL_SELECTION);

        m_controller.changeState(ApplicationStateDefinition.GAME);
    }

    private void onBackButton()
    {
        m_levelSelection.removeLevelAction(onLevelButton);
        m_levelSelection.removeBackAction(onBackButton);
        m_viewController.close(ViewDefinition.LEVEL_SELECTION);

        m_controller.changeState(ApplicationStateDefinition.MAIN_MENU);
    }

    public override void exit()
    {
        Camera.main.clearFlags = CameraClearFlags.Skybox;
    }
}

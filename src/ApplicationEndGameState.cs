/*
 * Shows the end-game view on entry. On its exit button or the Escape key, the state unhooks the
 * handler, closes the view and returns to the main menu.
 */
using UnityEngine;

public class ApplicationEndGameState : ApplicationState {
    private EndGameView m_menu;

    public ApplicationEndGameState(ApplicationController p_controller) : base(p_controller) {}

    public override void enter()
    {
        m_menu = m_viewController.open(ViewDefinition.END_GAME) as EndGameView;
        m_menu.addExitAction(onExitButton);
    }

    private void onExitButton()
    {
        // Removed first so that a later visit, which adds the handler again, fires it only once.
        m_menu.removeExitAction(onExitButton);

        m_viewController.close(ViewDefinition.END_GAME);

        m_controller.changeState(ApplicationStateDefinition.MAIN_MENU);
    }

    public override void update()
    {
        if(Input.GetKeyDown(KeyCode.Escape))
        {
            onExitButton();
        }
    }
}

/*
 * Does no work of its own: its first update switches to the main menu, so the state lasts one
 * frame.
 */
using UnityEngine;

public class ApplicationServiceLoadingState : ApplicationState {
    public ApplicationServiceLoadingState(ApplicationController p_controller) : base(p_controller) {}

    public override void update()
    {
        m_controller.changeState(ApplicationStateDefinition.MAIN_MENU);
    }
}

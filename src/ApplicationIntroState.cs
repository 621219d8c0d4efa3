/*
 * Plays the intro. enter pauses the music and opens the intro view; update moves to service
 * loading on a primary mouse button press or when the view finishes; exit closes the view.
 */
using UnityEngine;

public class ApplicationIntroState : ApplicationState {
    private IntroView m_introView;

    private bool loaded;

    public ApplicationIntroState(ApplicationController p_controller) : base(p_controller) {}

    public override void enter()
    {
        AudioManager.Instance.pauseMusic();
        loaded = true;
        m_introView = m_viewController.open(ViewDefinition.INTRO) as IntroView;
    }

    public override void update()
    {
        if(loaded)
        {
            if(Input.GetMouseButtonDown(0) || m_introView.finished)
            {
                m_controller.changeState(ApplicationStateDefinition.SERVICE_LOADING);
            }
        }
    }

    public override void exit()
    {
        m_viewController.close(ViewDefinition.INTRO);
    }
}

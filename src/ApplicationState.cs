/*
 * Base for each application state. It caches the controller's view and scene controllers at
 * construction and provides empty enter, update and exit methods for subclasses to override as
 * needed.
 */
using UnityEngine;

public class ApplicationState {
    protected ApplicationController m_controller = null;

    protected ViewController m_viewController = null;

    protected SceneController m_sceneController = null;

    public ApplicationState(ApplicationController p_controller) {
        m_controller = p_controller;
        m_viewController = m_controller.viewController;
        m_sceneController = m_controller.sceneController;
    }

    public virtual void enter() {}

    public virtual void update() {}

    public virtual void exit() {}
}

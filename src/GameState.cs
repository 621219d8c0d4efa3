/*
 * Base for the game's states. The constructor caches the controller's state controller, map and
 * player. The turn properties read and write the controller's own counters, so all states share
 * one turn timer and frame count.
 */
using UnityEngine;

public class GameState
{
    protected GameController m_controller;
    protected GameStateController m_stateController;
    
    protected MapController m_map;
    protected Player m_player;

    public GameState(GameController p_controller) {
        m_controller = p_controller;
        m_stateController = m_controller.stateController;
        m_map = m_controller.map;
        m_player = m_controller.player;
    }

    /// <summary>
    /// Updates left in the current turn; states set it to TIME_PER_TURN whenever they start an
    /// action.
    /// </summary>
    protected int m_turnCount {
        get {
            return m_controller.turnCount;
        }
        set {
            m_controller.turnCount = value;
        }
    }

    protected int m_turnFrames {
        get {
            return m_controller.turnFrames;
        }
        set {
            m_controller.turnFrames = value;
        }
    }

    public virtual void start() {

    }

    public virtual void update() {

    }

    public virtual void end() {

    }
}

using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game states.
/// </summary>
public enum GameStateDefinition
{
    /// <summary>
    /// At the start of a new level, where the map gets built and the player slams into the ground.
    /// </summary>
    INTRO,

    /// <summary>
    /// Waiting around, waiting for the player to make a move.
    /// </summary>
    IDLE,

    PRE_PLAYER_MOVE,

    PLAYER_MOVE,

    ENEMY_MOVE,

    /// <summary>
    /// The player has died and is doing a death dive.
    /// </summary>
    DEATH_DIVE,

    /// <summary>
    /// The player has died and is waiting to respawn..
    /// </summary>
    DEATH,

    /// <summary>
    /// The level is completed.
    /// </summary>
    FINISH,

    /// <summary>
    /// The game is paused.
    /// </summary>
    PAUSE
};


public class GameStateController : MonoBehaviour {

    public GameStateDefinition m_current;

    private GameController m_controller;

    private Dictionary<GameStateDefinition, GameState> m_states;

    #region get
    public GameStateDefinition current
    {
        get { return m_current; }
    }
    #endregion

    /// <param name="p_controller"></param>
    public void initialize(GameController p_controller)
    {
        m_controller = p_controller;

        m_states = new Dictionary<GameStateDefinition, GameState>();
        m_states.Add(GameStateDefinition.INTRO, new IntroState(m_controller));
        m_states.Add(GameStateDefinition.IDLE, new IdleState(m_controller));
        m_states.Add(GameStateDefinition.PRE_PLAYER_MOVE, new PrePlayerMoveState(m_controller));
        m_states.Add(GameStateDefinition.PLAYER_MOVE, new PlayerMoveState(m_controller));
        m_states.Add(GameStateDefinition.ENEMY_MOVE, new EnemyMoveState(m_controller));
        m_states.Add(GameStateDefinition.DEATH_DIVE, new DeathDiveState(m_controller));
        m_states.Add(GameStateDefinition.DEATH, new DeathState(m_controller));
        m_states.Add(GameStateDefinition.FINISH, new FinishState(m_controller));
        m_states.Add(GameStateDefinition.PAUSE, new PauseState(m_controller));

        // Every level starts in INTRO, and its start runs directly without a prior end.
        m_current = GameStateDefinition.INTRO;
        m_states[m_current].start();
    }

    public void update ()
    {
        if (m_states.ContainsKey(m_current))
        {
            m_states[m_current].update();
        }
    }

    /// <param name="p_state"></param>
    public void setState (GameStateDefinition p_state)
    {
        // The old state always ends before the new one starts. Setting the same state restarts it.
        if (m_states.ContainsKey(m_current))
        {
            m_states[m_current].end();
        }

        m_current = p_state;

        if (m_states.ContainsKey(m_current))
        {
            m_states[m_current].start();
        }
    }
}

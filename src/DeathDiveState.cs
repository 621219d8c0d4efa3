/*
 * Plays out a death dive turn by turn. Each update moves the player and runs the shared turn
 * counter down. At zero, the player plans another fall step while fallCheck(false) holds;
 * otherwise the game enters DEATH.
 */
using UnityEngine;

public class DeathDiveState : GameState
{
    public DeathDiveState(GameController p_controller) : base(p_controller) {
    }

    public override void start() {
        m_controller.openPrompt();
    }

    public override void update() {
        m_turnCount -= 1;
        ++m_turnFrames;

        m_player.move();

        if(m_turnCount <= 0) {
            if(m_player.fallCheck(false)) {
                m_player.planMove();
                m_turnCount = GameController.TIME_PER_TURN;
            } else {
                m_stateController.setState(GameStateDefinition.DEATH);
            }
        }
    }
}

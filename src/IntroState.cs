/*
 * Resets both shared walk phases to 0, then holds for INTRO_DELAY updates while advancing the turn
 * frame counter, and finally switches to idle.
 */
using UnityEngine;

public class IntroState : GameState
{
    int m_introCount;
    public IntroState(GameController p_controller) : base(p_controller) {

    }

    public override void start() {
        m_introCount = GameController.INTRO_DELAY;
        Character.playerWalkPhase = 0;
        Character.enemyWalkPhase = 0;
    }

    public override void update() {
        m_introCount -= 1;
        ++m_turnFrames;
        if(m_introCount <= 0) {
            m_stateController.setState(GameStateDefinition.IDLE);
        }
    }
}

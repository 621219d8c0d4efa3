/*
 * Counts down DEATH_DELAY one update at a time while running down any turn still in progress. Once
 * the count reaches zero, it reports level failure to the controller.
 */
using UnityEngine;

public class DeathState : GameState
{
    float m_deathCount;
    public DeathState(GameController p_controller) : base(p_controller) {

    }

    public override void start() {
        m_deathCount = GameController.DEATH_DELAY;
    }

    public override void update() {
        m_deathCount -= 1;
        ++m_turnFrames;
        if(m_turnCount > 0) {
            m_turnCount -= 1;

        }
        if(m_deathCount <= 0) {
            m_controller.onLevelFailure();
        }
    }
}

/*
 * On entry, plays the win sound and turns the player to face the other way. Each update then
 * counts down FINISH_DELAY before reporting level completion.
 */
using UnityEngine;

public class FinishState : GameState
{
    float m_finishCount;
    public FinishState(GameController p_controller) : base(p_controller) {

    }

    public override void start() {
        SingletonBehaviour<AudioManager>.Instance.play("Gameplay/Win");
        m_finishCount = GameController.FINISH_DELAY;
        m_player.looking = m_player.looking * -1;
    }

    public override void update() {
        m_finishCount -= 1;
        ++m_turnFrames;
        if(m_finishCount <= 0) {
            m_controller.onLevelComplete();
        }
    }
}

/*
 * Halves the music volume on entering pause and restores full volume on leaving. In between, each
 * update only advances the turn frame counter.
 */
using UnityEngine;

public class PauseState : GameState
{
    public PauseState(GameController p_controller) : base (p_controller) {

    }

    public override void start() {
        SingletonBehaviour<AudioManager>.Instance.setMusicVolume(0.5f);
    }

    public override void update() {
        ++m_turnFrames;
    }

    public override void end() {
        SingletonBehaviour<AudioManager>.Instance.setMusicVolume(1.0f);
    }
}

using UnityEngine;

/// <summary>
/// The hunter's side of a turn: the hunter and the player-side entities (stakes, crates, holy water,
/// gates) move toward their planned cells frame by frame until the turn count runs out.
/// </summary>
public class PrePlayerMoveState : GameState
{
    public PrePlayerMoveState(GameController p_controller) : base(p_controller) {
    }

    public override void update() {
        m_player.move();
        for(int i = 0; i < m_map.playerEntities.Count; ++i) {
            Entity e = m_map.playerEntities[i];
            if(e.active) {
                e.move();
            }
        }
        m_turnCount -= 1;
        ++m_turnFrames;
        if(m_turnCount <= 0) {
            m_stateController.setState(GameStateDefinition.PLAYER_MOVE);
        }
    }
}

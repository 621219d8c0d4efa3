using UnityEngine;

/// <summary>
/// The hunter's own move: the hunter, and a crate he pushes, move toward their planned cells frame
/// by frame until the turn count runs out; then the player-side entities (stakes, crates, holy water,
/// gates) plan their moves and PLAYER_MOVE starts.
/// </summary>
public class PrePlayerMoveState : GameState
{
    public PrePlayerMoveState(GameController p_controller) : base(p_controller) {
    }

    public override void update() {
        m_player.move();
        for(int i = 0; i < m_map.playerEntities.Count; ++i) {
            Entity entity = m_map.playerEntities[i];
            if(entity.active) {
                entity.move();
            }
        }
        m_turnCount -= 1;
        ++m_turnFrames;
        if(m_turnCount <= 0) {
            // A stake fired this turn leaves the hunter's cell now, before any enemy moves.
            int count = m_map.playerEntities.Count;
            for(int i = 0; i < count; ++i) {
                Entity entity = m_map.playerEntities[i];
                if(entity.active) {
                    // Directions are planned afresh each turn; a pushed or landed crate keeps none.
                    entity.direction = Vector2.zero;
                    entity.planMove();
                }
            }
            m_turnCount = GameController.TIME_PER_TURN;
            m_stateController.setState(GameStateDefinition.PLAYER_MOVE);
        }
    }
}

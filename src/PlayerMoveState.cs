using UnityEngine;

/// <summary>
/// The player side's move: the player-side entities move toward their planned cells frame by frame;
/// then the player-side collisions, and only then the enemies plan theirs and ENEMY_MOVE starts, so
/// the two sides never move between the same pair of checks.
/// </summary>
public class PlayerMoveState : GameState
{
    public PlayerMoveState(GameController p_controller) : base(p_controller) {
    }

    public override void update() {
        for(int i = 0; i < m_map.playerEntities.Count; ++i) {
            Entity entity = m_map.playerEntities[i];
            if(entity.active) {
                entity.move();
            }
        }
        m_turnCount -= 1;
        ++m_turnFrames;
        if(m_turnCount > 0) {
            return;
        }
        // Stake hits happen here, before the enemies plan (ReWalker.death counts on it).
        m_player.checkCollision();
        m_map.entityCollisionCheck(m_map.playerEntities, false);
        // A collision that finished the level (the exit) skips the turn handover.
        if(m_stateController.current == GameStateDefinition.FINISH) {
            return;
        }
        Character.playerWalkPhase = Character.playerWalkPhase == 0? 1:0;
        if(!m_player.active) {
            m_controller.death();
            return;
        }
        // Entities added while planning are planned by whoever added them (BulletBlock's
        // fireball), so only the ones listed now are planned here.
        int count = m_map.enemyEntities.Count;
        for(int i = 0; i < count; ++i) {
            Entity entity = m_map.enemyEntities[i];
            if(entity.active) {
                entity.planMove();
                // FastWalker's second step.
                if(entity.doubleMove) {
                    entity.planMove();
                }
            }
        }
        m_turnCount = GameController.TIME_PER_TURN;
        m_stateController.setState(GameStateDefinition.ENEMY_MOVE);
    }
}

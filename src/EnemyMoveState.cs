/*
 * Animates every active enemy on each update until the shared turn counter runs out. It then
 * resolves enemy collisions and picks the next state: death if the player was deactivated, another
 * player move if the player falls, otherwise idle.
 */
using UnityEngine;

public class EnemyMoveState : GameState
{
    public EnemyMoveState(GameController p_controller) : base(p_controller) {
    }

    // Update is called once per frame
    public override void update() {
        for(int i = 0; i < m_map.enemyEntities.Count; ++i) {
            Entity enemy = m_map.enemyEntities[i];
            if(enemy.active) {
                enemy.move();
            }
            
        }
            m_turnCount -= 1;
            ++m_turnFrames;
            if(m_turnCount <= 0) {
                m_map.entityCollisionCheck(m_map.enemyEntities, false);
                // When the collision check has left the state at FINISH, the turn ends without
                // choosing a new state.
                if(m_stateController.current != GameStateDefinition.FINISH) {
                    // The shared enemy walk phase flips between 0 and 1 once per completed enemy
                    // turn.
                    Character.enemyWalkPhase = Character.enemyWalkPhase == 0? 1:0;
                    if(!m_player.active) {
                        m_controller.death();
                        return;
                    }
                    //Either player falls or we move to idle
                    if(m_player.fallCheck(true)) {
                        m_player.planMove();
                        m_turnCount = GameController.TIME_PER_TURN;
                        m_stateController.setState(GameStateDefinition.PRE_PLAYER_MOVE);
                    } else {
                        m_player.checkForHeadStep();
                        m_stateController.setState(GameStateDefinition.IDLE);
                    }
                    
                }
                
            }
    }
}

/*
 * Waits for input on each update and turns it into one turn's action. A pending reload spends the
 * turn. A directional swipe moves the player, pushes a crate sideways, or gets the player killed
 * by walking into an enemy that can kill. A tap fires a missile. A move or shot first saves an
 * undo point. Each of these actions resets the turn counter and switches to PRE_PLAYER_MOVE.
 */
using UnityEngine;

public class IdleState : GameState
{
    public const int PROMPT_DELAY = 90;
    int m_promptCount;
    /// <summary>
    /// Starts true, so the first directional input in this state calls closePrompt.
    /// </summary>
    bool m_promptOpen = true;
    public IdleState(GameController p_controller) : base(p_controller) {

    }

    public override void start() {
        m_promptCount = PROMPT_DELAY;
    }

    public override void update() {
        // Once PROMPT_DELAY (90) updates have passed since entering idle, the flag is set again,
        // so the next directional input calls closePrompt once more.
        m_promptCount -= 1;
        if(m_promptCount <= 0) {
            if(!m_promptOpen) {
                m_promptOpen = true;
            }
        }
        // Direction is cleared before input is read and stays zero when no move is accepted.
        m_player.direction = Vector2.zero;
        //check if player is reloading
        //Ignore all other input when reloading
        if(m_player.reloading) {
            // A shot sets reloading, so the next idle update spends a whole turn reloading: it
            // takes no undo point and ignores input.
            m_player.reloading = false;
            m_turnCount = GameController.TIME_PER_TURN;
            m_stateController.setState(GameStateDefinition.PRE_PLAYER_MOVE);
            SingletonBehaviour<AudioManager>.Instance.play("Hunter/Reload");
            return;
        }
        //Get the input direction
        int inputCode = m_controller.inputDirection;
        bool move = false;
        Crate crate = null;
        // Read before any move is planned; it decides below whether an upward move calls planMove.
        int sinkLevel = m_player.sinkLevel;
        //movement logic
        if((inputCode & (SwipeDirection.UP | SwipeDirection.DOWN | SwipeDirection.LEFT | SwipeDirection.RIGHT)) != 0) { ///Player wants to move in some direction
            if(m_promptOpen) {
                m_controller.closePrompt();
                m_promptOpen = false;
            }
            m_player.direction = SwipeDirection.getDirection(inputCode);
            move = m_map.canMove(m_player, m_player.direction);
            
            //If I couldn't move check if I want to push a crate
            Character enemyCharacter = null;
            // Only blocked horizontal moves look for a crate to push or an enemy in the way; a
            // blocked vertical move spends no turn.
            if(!move && ((inputCode & (SwipeDirection.LEFT | SwipeDirection.RIGHT)) != 0)) {
                if(m_map.hasEntity(MapController.ENTITY_LAYER, m_player.position + m_player.direction)) {
                    //check what type of entity
                    Entity entity = m_map.getEntity(MapController.ENTITY_LAYER, m_player.position + m_player.direction);
                    if(entity is Crate) {
                        crate = entity as Crate;
                    } else if(entity is Character) {
                        enemyCharacter = entity as Character;
                        // An enemy on another team that canKillPlayer kills the player: it is
                        // marked as the killer, the player is hit, and the controller runs death,
                        // ending this update.
                        if(enemyCharacter.team != m_player.team) {
                            if(enemyCharacter.canKillPlayer()) {
                                enemyCharacter.setKilledPlayer();
                                m_player.hit();
                                m_controller.death();
                                return;
                            }
                        }
                    }
                }
                // The push succeeds only if the crate itself can move one cell in the same
                // direction; otherwise move stays false and the turn is not spent.
                if(null != crate && m_map.canMove(crate, m_player.direction)) {
                    move = true;
                }
            
            }
            
            //If I can move:
            if(move) {
                // The undo point is created before the crate or the player plans a move.
                m_map.createUndoPoint();
                if(crate) {
                    //I move the inanimate object first beforce myself
                    crate.direction = m_player.direction;
                    crate.pushed = true;
                    crate.planMove();
                }
                //Left side and right side flip: hunter and vampire will start facing left
                if(m_player.direction.Equals(Vector2.right)) {
                    m_player.looking = Vector2.right;
                } else if(m_player.direction.Equals(Vector2.left)) {
                    m_player.looking = Vector2.left;
                }

                Vector2 lastPosition = m_player.position;
                // When sinkLevel is above 0, an upward move skips planMove here, yet the sound,
                // turn reset and state change below still happen.
                if(sinkLevel > 0 && m_player.direction.Equals(Vector2.up)) {
                    //Move onto the tile block instead of straight passed it
                } else {
                    m_player.planMove();
                }
                // The jump sound needs an upward move from a cell without the 0x0002 flag in the
                // physics layer; otherwise a crate push plays the crate sound and anything else
                // plays a step.
                if(m_player.direction.Equals(Vector2.up) && !m_map.containsObject(MapController.PHYSICS_LAYER, lastPosition, 0x0002)) {
                    SingletonBehaviour<AudioManager>.Instance.play("Hunter/Jump");
                } else if(crate) {
                    SingletonBehaviour<AudioManager>.Instance.play("Crate/Move");
                } else {
                    SingletonBehaviour<AudioManager>.Instance.play("Hunter/Step");
                }
                m_turnCount = GameController.TIME_PER_TURN;
                m_stateController.setState(GameStateDefinition.PRE_PLAYER_MOVE);
                m_player.stakeShake = 0;
            }
        } else if((inputCode & (SwipeDirection.TAP)) != 0) {
            // A tap is handled only when no directional bit is set. It creates a player-team
            // missile at the player's cell, heading toward looking, and sets reloading so the next
            // idle update is spent reloading.
            Debug.Log(inputCode);
            m_map.createUndoPoint();
            m_map.createMissile(1, m_player.position, m_player.looking, Entity.PLAYER);
            SingletonBehaviour<AudioManager>.Instance.play("Hunter/Shoot");
            m_player.reloading = true;
            m_turnCount = GameController.TIME_PER_TURN;
            m_player.stakeShake = 0;
            m_stateController.setState(GameStateDefinition.PRE_PLAYER_MOVE);
        }
    }
}

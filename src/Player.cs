/*
 * The player character reads touch or keyboard input, picks its sprite animation from the game
 * state and its movement, and dies on contact with enemy missiles, certain tiles or ghosts.
 * initialize stores the instance in a static field and fetches the InputController, so it must run
 * before getInput. animate walks a fixed priority of states. lastDirection, written while moving,
 * decides which idle, climbing or falling pose is held once the player stops. death only
 * deactivates the player and plays feedback; revive switches it back on and clears sinking.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using DG.Tweening;

public class Player : Character
{
    public Transform effectTarget;
    private int m_introCount;
    private int m_respawnCount;
    private bool m_respawnKeyLockout = false;
    private bool m_waitKeys = false;
    private int m_promptCount;
    public const int CAMERA_DISPLACE_SPEED = 2;
    public const int CAMERA_DISPLACEMENT = 50;
    public const int WIDTH = 20;
    public const int HEIGHT = 23;
    public const int HIT_RECT_BORDER = 2;
    public const int GUN_LENGTH = 16;
    public const int RESPAWN_DELAY = 60;
    public const int SHIELD_DELAY = 60;
    public const int STAKE_SHAKE_DELAY = 12;
    public const int PROMPT_DELAY = 90;
    public const int RESPAWNING = 3;

    /// <summary>
    /// When false, animate leaves the current animation untouched.
    /// </summary>
    public int m_lastSwipeDirection = 0;
    public bool m_updateAnimations;

    public bool reloading { get; set; }
    public Vector2 lastDirection { get; set; }
    /// <summary>
    /// Countdown read by animate: while it is positive the climb clip plays, and the call where it
    /// equals STAKE_SHAKE_DELAY starts the shake tween.
    /// </summary>
    public int stakeShake { get; set; }
    public bool firing { get; set; }
    private InputController m_inputController;
    private bool m_playedReload = false;
    private Tweener m_shakeTween;
    public static Player instance;

    public override void initialize(GameController p_controller, int p_layer)
    {
        base.initialize(p_controller, p_layer);
        // The static field points at the most recently initialized player.
        Player.instance = this;
        id = Entities.PLAYER;
        setRenderOrder(0);
        lastDirection = Vector2.zero;
        team = Entity.PLAYER;
        falls = true;
        reloading = false;

        // A positive x scale faces right, and anything else faces left.
        looking = base.transform.localScale.x > 0 ? Vector2.right : Vector2.left;
        m_inputController = GetComponent<InputController>();
        m_updateAnimations = true;
        m_usePcControls = true;
    }

    public bool m_usePcControls;

    public virtual int getInput()
    {
        // Presses over a UI element return 0, so they are not read as movement.
        if (EventSystem.current.IsPointerOverGameObject())
            return 0;
        // A swipe or tap wins; without one the arrow/WASD keys and Space are read (ZERO when none).
        int l_swipe = m_inputController.getSwipeDirection();
        if (m_usePcControls && l_swipe <= SwipeDirection.ZERO)
            return m_inputController.getSwipeDirectionPC();
        return l_swipe;
    }

    public override void animate()
    {
        // While paused or disabled, the method leaves whichever clip is running alone.
        if (!m_updateAnimations) return;
        if (m_stateController.current == GameStateDefinition.PAUSE) return;

        // The branch order is the priority: death, intro and finish come first, then a stake
        // shake, then a death dive, then movement, and the idle poses last.
        if (m_stateController.current == GameStateDefinition.DEATH)
        {
            // Sorting order 3000 lifts the dying player above renderers with lower orders.
            m_renderer.sortingOrder = 3000;
            // Each Play is guarded by a name check, so a clip is only started when it is not
            // already the current one.
            if (!m_animator.currentAnimationName.Equals("DEATH"))
            {
                m_animator.Play("DEATH");
            }
        }
        else if (m_stateController.current == GameStateDefinition.INTRO)
        {
            if (!m_animator.currentAnimationName.Equals("INTRO"))
            {
                m_animator.PlayWithOnKeyFrameEvent("INTRO", (animation, data, frame, sprite) =>
                  {
                      // m_playedReload keeps the reload sound to one play even if frame 3 is
                      // reached again.
                      if (frame == 3 && !m_playedReload)
                      {
                          m_playedReload = true;
                          SingletonBehaviour<AudioManager>.Instance.play("Hunter/Reload");
                      }
                  });
            }
        }
        else if (m_stateController.current == GameStateDefinition.FINISH)
        {
            if (!m_animator.currentAnimationName.Equals("FINISH"))
            {
                m_animator.PlayWithOnKeyFrameEvent("FINISH", (animation, data, frame, sprite) =>
                {
                    if (frame == 10)
                    {
                        SingletonBehaviour<AudioManager>.Instance.play("Hunter/Exit");
                    }
                });
            }
        }
        else if (stakeShake > 0)
        {
            // Only the call where the countdown equals 12 starts a shake, and any running punch is
            // completed first so two punches do not overlap on the renderer.
            if (stakeShake.Equals(STAKE_SHAKE_DELAY))
            {
                if (m_shakeTween != null && m_shakeTween.IsActive())
                {
                    m_shakeTween.Complete(true);
                }
                // Punches the sprite 0.5 units downward over 0.48 seconds with vibrato 100 and
                // elasticity 0.1.
                m_shakeTween = m_renderer.gameObject.transform
                    .DOPunchPosition(Vector3.down * 0.5f, 0.3f * 1.6f, 100, 0.1f);
            }
            // Starting from 12, the climb clip shows for up to 12 animate calls, at values 12
            // through 1, before the later branches take over again.
            stakeShake--;
            String animString = String.Format("CLIMB{0}", Character.playerWalkPhase);
            if (!m_animator.currentAnimationName.Equals(animString))
            {
                m_animator.Play(animString);
            }
        }
        else if (m_stateController.current == GameStateDefinition.DEATH_DIVE)
        {
            if (!m_animator.currentAnimationName.Equals("FALL"))
            {
                m_animator.Play("FALL");
            }
        }
        else if (m_stateController.current == GameStateDefinition.PLAYER_MOVE || m_stateController.current == GameStateDefinition.PRE_PLAYER_MOVE || reloading)
        {
            string idleString = String.Format("IDLE{0}", Character.playerWalkPhase);
            string walkString = String.Format("WALK{0}", Character.playerWalkPhase);
            string climbString = String.Format("CLIMB{0}", Character.playerWalkPhase);
            // Firing or reloading shows the idle clip whatever the direction.
            if (reloading || firing)
            {
                if (!m_animator.currentAnimationName.Equals(idleString))
                {
                    m_animator.Play(idleString);
                }
            }
            else if (direction.Equals(Vector2.right) || direction.Equals(Vector2.left))
            {
                if (!m_animator.currentAnimationName.Equals(walkString))
                {
                    m_animator.Play(walkString);
                }
            }
            else if (direction.Equals(Vector2.up) || direction.Equals(Vector2.down))
            {
                if (direction.Equals(Vector2.up))
                {
                    // Climbing rather than jumping depends on the map reporting containsObject
                    // with 2 on the physics layer at the player's cell; the same test picks the
                    // climb poses below.
                    if (m_map.containsObject(MapController.PHYSICS_LAYER, position, 2))
                    {
                        if (!m_animator.currentAnimationName.Equals(climbString))
                        {
                            m_animator.Play(climbString);
                        }
                    }
                    else
                    {
                        if (!m_animator.currentAnimationName.Equals("JUMP"))
                        {
                            m_animator.Play("JUMP");
                        }
                    }
                }
                else if (direction.Equals(Vector2.down))
                {
                    if (m_map.containsObject(MapController.PHYSICS_LAYER, position, 2))
                    {
                        if (!m_animator.currentAnimationName.Equals(climbString))
                        {
                            m_animator.Play(climbString);
                        }
                    }
                    else
                    {
                        if (!m_animator.currentAnimationName.Equals("FALL"))
                        {
                            m_animator.Play("FALL");
                        }
                    }
                }
            }
            // lastDirection is recorded only in this branch, so the idle branch below sees the
            // last direction actually moved in.
            lastDirection = direction;
        }
        else
        {
            string idleString = String.Format("IDLE{0}", Character.playerWalkPhase);
            string climbIdleString = String.Format("CLIMB_IDLE{0}", Character.playerWalkPhase);
            // After vertical movement the player shows a climb pose, then a jump or fall pose if
            // the map says it can fall, then plain idle, in that order.
            if (lastDirection.Equals(Vector2.up) || lastDirection.Equals(Vector2.down))
            {
                if (m_map.containsObject(MapController.PHYSICS_LAYER, position, 2))
                {
                    if (!m_animator.currentAnimationName.Equals(climbIdleString))
                    {
                        m_animator.Play(climbIdleString);
                    }
                }
                else if (m_map.canFall(position, true, true))
                {
                    // Moving up keeps JUMP while airborne, and moving down keeps FALL.
                    if (lastDirection.Equals(Vector2.up))
                    {
                        if (!m_animator.currentAnimationName.Equals("JUMP"))
                        {
                            m_animator.Play("JUMP");
                        }
                    }
                    else
                    {
                        if (!m_animator.currentAnimationName.Equals("FALL"))
                        {
                            m_animator.Play("FALL");
                        }
                    }
                }
                else
                {
                    if (!m_animator.currentAnimationName.Equals(idleString))
                    {
                        m_animator.Play(idleString);
                    }
                }
            }
            else
            {
                // After horizontal movement or none, an airborne player can only show FALL, never
                // JUMP.
                if (m_map.containsObject(MapController.PHYSICS_LAYER, position, 2))
                {
                    if (!m_animator.currentAnimationName.Equals(climbIdleString))
                    {
                        m_animator.Play(climbIdleString);
                    }
                }
                else if (m_map.canFall(position, true, true))
                {
                    if (!m_animator.currentAnimationName.Equals("FALL"))
                    {
                        m_animator.Play("FALL");
                    }
                }
                else
                {
                    if (!m_animator.currentAnimationName.Equals(idleString))
                    {
                        m_animator.Play(idleString);
                    }
                }
            }
        }
    }

    public override void render()
    {
        base.render();
    }

    public override void hit()
    {
        // Any hit goes straight to death.
        death();
    }

    public override void death()
    {
        // Only deactivates the player and plays feedback: two sounds and a controller shake with
        // (0, 8).
        active = false;
        SingletonBehaviour<AudioManager>.Instance.play("Stake/Hit");
        SingletonBehaviour<AudioManager>.Instance.play("Hunter/Death");
        m_controller.shake(new Vector2(0, 8), Vector2.zero);
    }

    public void revive()
    {
        active = true;
        // Re-enables the renderer and resets sinking to level 0 before applying it, so any sinking
        // from quicksand is undone.
        m_renderer.enabled = true;
        m_sinkLevel = 0;
        applySink();
    }

    public void checkForHeadStep()
    {
        // Checks the enemy directly below. PATROLLER is tested as a bit, so an id that carries
        // other flags as well still counts.
        Entity enemy = m_map.getEnemyEntity(position + Vector2.down);
        if (enemy != null && (enemy.id & Entities.PATROLLER) > 0)
        {
            Debug.Log("adding to head count");
            m_controller.addWalkOnHeadCount();
        }
    }

    public override void checkCollision(bool init = false)
    {
        // Missiles are checked first, so the missile is destroyed as well and the return skips the
        // other checks.
        if (m_map.hasEntity(MapController.ENEMY_MISSILE_LAYER, position))
        {
            Entity missile = m_map.getEntity(MapController.ENEMY_MISSILE_LAYER, position);
            if (missile.team != this.team)
            {
                missile.death();
                death();
                return;
            }
        }
        if (m_map.hasEntity(MapController.PHYSICS_LAYER, position))
        {
            Entity tile = m_map.getEntity(MapController.PHYSICS_LAYER, position);
            // Tile ids are tested bitwise: the 256 bit kills, and the 8192 bit only logs.
            if ((tile.id & 256) != 0)
            {
                death();
                return;
            }
            if ((tile.id & 8192) != 0)
            {
                Debug.Log("item pickup! yay!");
            }
        }
        // Any Ghost sharing the cell kills the player; no other enemy type is handled here.
        Ghost ghost = m_map.getEnemyEntity(position) as Ghost;
        if (ghost != null)
        {
            death();
        }
    }
}

/*
 * A boss enemy that survives several fire hits and teleports between preset nodes after each hit
 * that doesn't kill it. setNodes sets its health to the node count. Each hit by a burning or
 * fire-material missile, found by checkCollision, step or hit, sets m_canDie and calls death.
 * death spends one health and then either teleports to the next node or plays the final death. It
 * sits in the map on the tile above its position, so missile checks cover its own tile and that
 * one. m_isTeleporting suspends collision, planning and movement until the teleport animations
 * finish.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using DG.Tweening;

public class KingMummy : Character
{
    public SpriteRenderer m_fireOverlay;

    public FlashWhiteEffect m_flashWhiteEffect;

    private int m_health;

    private int m_maxHealth;

    private int m_currentNode;

    private List<Vector2> m_nodes;

    private bool m_isTeleporting = false;

    /// <summary>
    /// Only a fire hit sets this, just before calling death. death ignores every call made while it
    /// is false, so death calls from elsewhere have no effect.
    /// </summary>
    private bool m_canDie = false;

    public KingMummy() : base()
    {

    }

    public override void initialize(GameController p_controller, int p_layer)
    {
        base.initialize(p_controller, p_layer);

        id = Entities.PATROLLER;
        falls = true;
        patrolling = true;
        team = Entity.ENEMY;

        setRenderOrder(0);

        // Facing comes from the x scale: exactly 1 faces right, and any other value, such as -1,
        // faces left.
        looking = Math.Abs(transform.localScale.x - 1f) < float.Epsilon ? Vector2.right : Vector2.left;
        m_reverseFlip = true;

        // The boss registers on the tile above its position; every later step and teleport removes
        // and re-adds it at that same offset.
        m_map.addEntity(layer, this, position + Vector2.up);

        m_animator.Play("idle");
        m_fireOverlay.gameObject.SetActive(false);
    }

    public void setNodes(List<Vector2> p_nodes)
    {
        m_nodes = new List<Vector2>(p_nodes);
        // Example: three nodes give health 3. The first two hits send the boss to indices 1 and 2,
        // and the third kills it. Index 0 is never a teleport target.
        m_maxHealth = m_nodes.Count;
        m_health = m_maxHealth;
    }

    public override void checkCollision(bool init = false)
    {
        // A missile can't hurt the boss while it is dying, inactive or in the middle of a
        // teleport.
        if (deathDiving || !active || m_isTeleporting)
        {
            return;
        }

        // Player missiles take precedence over enemy missiles on the same tile, so each check
        // handles at most one missile.
        Missile missile = m_map.getEntity(MapController.PLAYER_MISSILE_LAYER, position) as Missile;
        if (null == missile)
        {
            missile = m_map.getEntity(MapController.ENEMY_MISSILE_LAYER, position) as Missile;
        }

        if (null != missile)
        {
            if (missile.isOnFire || missile.material == EntityMaterial.FIRE)
            {
                m_canDie = true;
                missile.death();

                m_hitSide = missile.looking;

                SingletonBehaviour<AudioManager>.Instance.playDistanceSound("Stake/Hit", m_controller.player.position, position, 2, 1f);
                death();
            }
            else
            {
                missile.death();
                m_flashWhiteEffect.flash();
            }
        }

        // This check still runs after the first one, using the position as it stands at that
        // moment, which may already be a new node.
        missile = m_map.getEntity(MapController.PLAYER_MISSILE_LAYER, position + Vector2.up) as Missile;
        if (null == missile)
        {
            missile = m_map.getEntity(MapController.ENEMY_MISSILE_LAYER, position + Vector2.up) as Missile;
        }

        if (null != missile)
        {
            if (missile.isOnFire || missile.material == EntityMaterial.FIRE)
            {
                m_canDie = true;
                missile.death();

                m_hitSide = missile.looking;

                SingletonBehaviour<AudioManager>.Instance.playDistanceSound("Stake/Hit", m_controller.player.position, position, 2, 1f);
                death();
            }
            else
            {
                missile.death();
                m_flashWhiteEffect.flash();
            }
        }
    }

    public override void planMove()
    {
        if (m_isTeleporting)
        {
            return;
        }

        // A player on the tile above is killed unless a physics object with id 2 shares that tile.
        // In both cases the boss skips patrolling this turn.
        Character character = m_map.getEntity(MapController.ENTITY_LAYER, position + Vector2.up) as Character;
        if (null != character && character is Player)
        {
            // Find if there is a Block above
            if (!m_map.containsObject(MapController.PHYSICS_LAYER, position + Vector2.up, 2))
            {
                character.death();
            }
            return;
        }

        killPatrol();
    }

    public override void move()
    {
        if (!m_isTeleporting)
        {
            base.move();
        }
    }

    /// <summary>
    /// Overrides movement. A missile on the destination tile, or on the tile above it, is dealt
    /// with first, and a non-fire missile there is destroyed and also cancels the step.
    /// </summary>
    public override void step(Vector2 p_direction)
    {
        if (!active)
        {
            return;
        }

        Missile missile = m_map.getEntity(MapController.PLAYER_MISSILE_LAYER, position + p_direction) as Missile;
        if (null == missile)
        {
            missile = m_map.getEntity(MapController.ENEMY_MISSILE_LAYER, position + p_direction) as Missile;
        }

        if (null != missile)
        {
            if (missile.isOnFire || missile.material == EntityMaterial.FIRE)
            {
                m_canDie = true;
                missile.death();

                m_hitSide = missile.looking;

                SingletonBehaviour<AudioManager>.Instance.playDistanceSound("Stake/Hit", m_controller.player.position, position, 2, 1f);
                death();
                return;
            }
        }

        if (null != missile)
        {
            missile.death();
            m_flashWhiteEffect.flash();
            return;
        }

        missile = m_map.getEntity(MapController.PLAYER_MISSILE_LAYER, position + Vector2.up + p_direction) as Missile;
        if (null == missile)
        {
            missile = m_map.getEntity(MapController.ENEMY_MISSILE_LAYER, position + Vector2.up + p_direction) as Missile;
        }

        if (null != missile)
        {
            if (missile.isOnFire || missile.material == EntityMaterial.FIRE)
            {
                m_canDie = true;
                missile.death();

                m_hitSide = missile.looking;

                SingletonBehaviour<AudioManager>.Instance.playDistanceSound("Stake/Hit", m_controller.player.position, position, 2, 1f);
                death();
                return;
            }
        }

        if (null != missile)
        {
            missile.death();
            m_flashWhiteEffect.flash();
            return;
        }

        // The map entry must be removed at the old position + up before moving, and added back at
        // the new position + up afterwards, so the registered tile follows the boss.
        m_map.removeEntity(layer, this, position + Vector2.up);
        m_map.move(layer, this, p_direction);
        position += p_direction;
        m_map.addEntity(layer, this, position + Vector2.up);
        m_targetPoint = position;
    }

    /// <summary>
    /// Missile.checkCollision sets m_lastHitEntity before calling this. Only fire-carrying missiles
    /// advance the fight here, and the missile destroys itself after this returns.
    /// </summary>
    public override void hit()
    {
        if (null != m_lastHitEntity && m_lastHitEntity is Missile)
        {
            Missile missile = m_lastHitEntity as Missile;

            if (null == missile)
            {
                missile = m_map.getEntity(MapController.ENEMY_MISSILE_LAYER, position) as Missile;
            }

            if (null != missile)
            {
                if (missile.isOnFire || missile.material == EntityMaterial.FIRE)
                {
                    m_canDie = true;
                    SingletonBehaviour<AudioManager>.Instance.playDistanceSound("Stake/Hit", m_controller.player.position, position, 2, 1f);
                    death();
                }
            }
        }
    }

    private void teleport()
    {
        // Teleport
        // Play animation

        if (!active)
        {
            return;
        }

        SingletonBehaviour<AudioManager>.Instance.play("mummyBossTeleport");
        // The flag is set before the map moves, so checkCollision, planMove and move all stand
        // down until the teleport-in callback clears it.
        m_isTeleporting = true;
        m_map.removeEntity(layer, this, position + Vector2.up);
        // m_currentNode must already point at the target node; death increments it before calling
        // this.
        m_map.teleport(layer, this, m_nodes[m_currentNode]);
        position = m_nodes[m_currentNode];
        m_map.addEntity(layer, this, position + Vector2.up);

        string animationName = string.Empty;

        // With 2 or more health left, the first vanish animation plays; on the last life (health
        // 1) the second one plays.
        if (m_health > 1)
        {
            animationName = "teleport-1";
        }
        else
        {
            animationName = "teleport-2";
        }

        m_animator.PlayWithCallBack(animationName, (vanishAnimation, vanishData) => {
            // The sprite jumps only after the vanish animation ends, while the map position has
            // already changed.
            transform.position = position;
            m_animator.PlayWithCallBack("teleport-in", (inAnimation, inData) => {
                m_isTeleporting = false;

                // After a teleport, health above 1 shows idle2 and the last life shows idle3.
                // applyMeta instead uses idle for health above 2.
                if (m_health > 1)
                {
                    m_animator.Play("idle2");
                }
                else
                {
                    m_animator.Play("idle3");
                }
            });
        });
    }

    public override void death()
    {
        if (m_canDie)
        {
            m_canDie = false;
            // Each accepted call costs exactly one health. m_canDie is cleared first, so a repeat
            // call does nothing until another fire hit sets it again.
            m_health--;

            if (m_health <= 0)
            {

                m_controller.appController.gameService.defeatPharaoh();

                base.death();

                // The raised sorting order draws the dying boss over sprites with lower order.
                m_renderer.sortingOrder = 2000;



                SingletonBehaviour<AudioManager>.Instance.play("mummyBossDeath");
                // At keyframe 11 the fire overlay fades in from transparent over 0.5 s. At
                // keyframe 71 it fades out and, once hidden, completes the level, so level
                // completion waits for the animation to reach frame 71.
                m_animator.PlayWithOnKeyFrameEvent("death", (animation, data, frame, sprite) => {

                    if (frame == 11)
                    {
                        m_fireOverlay.gameObject.SetActive(true);
                        m_fireOverlay.color = new Color(1f, 1f, 1f, 0f);
                        m_fireOverlay.DOFade(1f, .5f);
                    }

                    if (frame == 71)
                    {
                        m_fireOverlay.DOFade(0f, .5f).OnComplete(() =>{
                            m_fireOverlay.gameObject.SetActive(false);
                            m_controller.levelComplete();
                        });
                    }
                });
            }
            else
            {
                // The node index equals the number of hits taken and health is the count minus
                // hits, so while health is above zero this index stays inside the nodes list.
                m_currentNode++;
                teleport();
            }
        }
    }

    private void playFinishAnimation()
    {
        
    }

    public override Meta getMeta()
    {
        Meta meta = base.getMeta();

        meta.values.Add("health", m_health);
        meta.values.Add("currentNode", m_currentNode);

        return meta;
    }

    public override void applyMeta(Meta p_meta)
    {
        base.applyMeta(p_meta);

        // Health and node index are restored together because teleport reads
        // m_nodes[m_currentNode]. The nodes themselves aren't saved, so setNodes must also have
        // run.
        m_health = (int)p_meta.values["health"];
        m_currentNode = (int)p_meta.values["currentNode"];
        // The idle animation follows remaining health: above 2 shows idle, exactly 2 shows idle2,
        // and 1 or less shows idle3.
        if (m_health > 2)
        {
            m_animator.Play("idle");
        }else if(m_health > 1)
        {
            m_animator.Play("idle2");
        }
        else
        {
            m_animator.Play("idle3");
        }
    }
}

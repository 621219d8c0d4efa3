/*
 * Releases holy water from a jar on the physics layer when its linked switch tile is triggered.
 * setSwitch must run before any collision check or meta restore, because both of those use the
 * switch, its tile and its animator. On each call, checkCollision picks the trigger from the
 * switch's openWithStakes flag: either an entity standing on the switch tile or a player missile
 * lying on it. m_open is a latch that stops holy water being created again while the switch stays
 * triggered, and getMeta and applyMeta save and restore it.
 */
using UnityEngine;
using System;
using DG.Tweening;

public class HolyWaterJar : Entity
{
    private TrapDoorSwitch m_switch;

    private Vector2 m_switchPos;

    private SpriteAnimation m_switchAnimator;

    private bool m_open = false;

    public HolyWaterJar() : base()
    {
    }

    public override void initialize(GameController p_controller, int p_layer)
    {
        base.initialize(p_controller, p_layer);

        id = 32;
        layer = MapController.PHYSICS_LAYER;

        setRenderOrder(6);
    }

    public void setSwitch(Vector2 p_pos, SpriteAnimation p_animator, TrapDoorSwitch p_switch)
    {
        m_switchPos = p_pos;
        m_switchAnimator = p_animator;
        m_switch = p_switch;
    }

    /// <summary>
    /// The switch's flag is read on every call, so changing it later changes the trigger straight
    /// away.
    /// </summary>
    public override void checkCollision(bool init = false)
    {
        if (m_switch.openWithStakes)
        {
            checkCollisionWithStake();
        }
        else
        {
            checkCollisionWithPlayer();
        }
    }

    public void checkCollisionWithPlayer()
    {
        // Any entity on the switch tile counts, not only the player. Holy water is created only on
        // the rising edge, because m_open stays true while the tile remains occupied.
        Entity occupant = m_map.getEntity(MapController.ENTITY_LAYER, m_switchPos);
        if (null != occupant)
        {
            if (!m_open)
            {
                m_open = true;
                m_switchAnimator.Play("OPEN");
                m_map.createHolyWater(position + Vector2.down, 1);

                SingletonBehaviour<AudioManager>.Instance.playDistanceSound("Gameplay/Switch", m_controller.player.position, position, 3, 1f);
                SingletonBehaviour<AudioManager>.Instance.playDistanceSound("Gameplay/DoorOpen", m_controller.player.position, position, 3, 1f);
            }
        }
        else
        {
            // When the tile empties the jar closes, so the next entity that steps on the switch
            // opens it again and creates more holy water.
            if (m_open)
            {
                m_open = false;
                id = 32;
                m_switchAnimator.Play("CLOSE");

                SingletonBehaviour<AudioManager>.Instance.playDistanceSound("Gameplay/Switch", m_controller.player.position, position, 3, 1f);
            }
        }
    }

    public void checkCollisionWithStake()
    {
        // This path has no closing branch, so once a missile opens the jar, m_open stays true and
        // it fires only once.
        Entity stake = m_map.getEntity(MapController.PLAYER_MISSILE_LAYER, m_switchPos);
        if (null != stake)
        {
            if (!m_open)
            {
                m_open = true;
                m_switchAnimator.Play("OPEN");
                // The standing path places water one tile below the jar; this path places it on
                // the jar's own tile.
                m_map.createHolyWater(position, 1);

                SingletonBehaviour<AudioManager>.Instance.playDistanceSound("Gameplay/Switch", m_controller.player.position, position, 3, 1f);
                SingletonBehaviour<AudioManager>.Instance.playDistanceSound("Gameplay/DoorOpen", m_controller.player.position, position, 3, 1f);
            }
        }
    }

    public override void applyMeta(Meta p_meta)
    {
        base.applyMeta(p_meta);

        // The cast throws if the saved meta lacks a boolean under "open". An animation is
        // restarted only when it isn't already showing, so restoring the current state replays
        // nothing.
        m_open = (bool)p_meta.values["open"];

        if (m_open)
        {
            if (!m_animator.currentAnimationName.Equals("OPEN"))
            {
                m_animator.Play("OPEN");
            }
            if (!m_switchAnimator.currentAnimationName.Equals("OPEN"))
            {
                m_switchAnimator.Play("OPEN");
            }
        }
        else
        {
            if (!m_animator.currentAnimationName.Equals("CLOSE"))
            {
                m_animator.Play("CLOSE");
            }
            if (!m_switchAnimator.currentAnimationName.Equals("CLOSE"))
            {
                m_switchAnimator.Play("CLOSE");
            }
        }
    }

    public override Meta getMeta()
    {
        Meta meta = base.getMeta();

        meta.values.Add("open", m_open);

        return meta;
    }
}

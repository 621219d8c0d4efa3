/*
 * An ordinary patrolling enemy that only a fire-carrying missile can kill. checkCollision, or hit
 * when a missile reaches it, sets m_canDie and calls death; a non-fire missile is destroyed and
 * only flashes the mummy. death adds the kill to the level's count and to the persistent player
 * data, and reports an achievement from 100 kills on. onRevive takes the level's count back.
 */
using UnityEngine;
using System;
using EasyMobile;

public class Mummy : Character
{
    public FlashWhiteEffect m_flashWhiteEffect;

    private bool m_canDie = false;

    public Mummy() : base()
    {

	}

    public override void initialize(GameController p_controller, int p_layer){

        base.initialize (p_controller, p_layer);

        id = Entities.PATROLLER;
        falls = true;
        patrolling = true;
        team = Entity.ENEMY;

        setRenderOrder(4);

        // Facing comes from the x scale: exactly 1 faces right, any other value faces left.
        looking = Math.Abs(transform.localScale.x - 1f) < float.Epsilon ? Vector2.right : Vector2.left;
        m_reverseFlip = true;
    }

    public override void checkCollision(bool init = false)
    {
        if (deathDiving || !active)
        {
            return;
        }

        // Only the mummy's own tile is checked, with player missiles taking precedence over enemy
        // ones.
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
    }

    public override void planMove()
    {
        killPatrol();
    }

    /// <summary>
    /// Whatever the state, idle is started only when a different animation is showing, so it isn't
    /// restarted every frame.
    /// </summary>
    public override void render()
    {
        if (!active)
        {
            return;
        }

        if (deathDiving)
        {
            if (!m_animator.currentAnimationName.Equals("idle"))
            {
                m_animator.Play("idle");
            }
        }
        else if (!m_map.grounded(position, false, true))
        {
            if (!m_animator.currentAnimationName.Equals("idle"))
            {
                m_animator.Play("idle");
            }
        }
        else if (m_stateController.current == GameStateDefinition.ENEMY_MOVE)
        {
            if (!m_animator.currentAnimationName.Equals("idle"))
            {
                m_animator.Play("idle");
            }
        }
        else if (m_map.canFall(position, false, true))
        {
            if (!m_animator.currentAnimationName.Equals("idle"))
            {
                m_animator.Play("idle");
            }
        }
        else if (!m_animator.currentAnimationName.Equals("idle"))
        {
            m_animator.Play("idle");
        }

        base.render();
    }

    public override void hit()
    {
        // Missile sets m_lastHitEntity before calling this. An enemy missile has fire material, so
        // it kills the mummy through this path.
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

    public override void death()
    {
        // Any death call without a fire hit first setting m_canDie is ignored.
        if (m_canDie)
        {
            base.death();

            m_renderer.sortingOrder = 2000;

            m_animator.Play("death");
            m_controller.addMummyKill();

            SingletonBehaviour<AudioManager>.Instance.playDistanceSound("mummyDeath", m_controller.player.position, position, 2, 1f);

            // The persistent count grows with every death. Once it reaches 100, progress 100 is
            // reported again on each further kill.
            m_controller.appController.playerData.mummyKillCount++;

            if (m_controller.appController.playerData.mummyKillCount >= 100)
            {
                GameServiceManager.ReportAchievementProgress("Mummy Slayer", 100, null);
            }
        }
    }

    /// <summary>
    /// Undoes the level tally that addMummyKill added in death.
    /// </summary>
    public override void onRevive()
    {
        m_controller.removeMummyKill();
    }
}

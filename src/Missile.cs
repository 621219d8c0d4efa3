/*
 * A projectile fired by either team, moving along its looking direction. Before base movement,
 * planMove inspects the next tile: its id bits decide whether the missile dies, pins, or is nudged
 * and then dies. Enemy missiles hit mummies, any missile sets off swap-statue crates, and player
 * missiles turn at reflectors. checkCollision handles a character already on the missile's tile.
 * Team sets material, so enemy missiles are fire and player missiles are wood until they pass a
 * fire tile. getMeta and applyMeta save the animation, rotation and flip, and put a restored
 * pinned missile back into the physics layer.
 */
using UnityEngine;
using System;

public class Missile : Entity
{

	public Missile() : base()
    {
	}

    public override void initialize(GameController p_controller, int p_layer){

        base.initialize (p_controller, p_layer);

        missile = true;
        m_renderer.sortingOrder = 0;
        m_animator.Play("IDLE");

        // Player missiles render only outside sprite masks; pin turns this off.
        if (team == Entity.PLAYER)
        {
            m_renderer.maskInteraction = SpriteMaskInteraction.VisibleOutsideMask;
        }
        if (team == Entity.PLAYER)
        {
            material = EntityMaterial.WOOD;
        }
        // Material follows team: wood for player and fire for enemy. Any other team value keeps
        // the existing material.
        if (team == Entity.ENEMY)
        {
            material = EntityMaterial.FIRE;
        }

    }

    /// <summary>
    /// The two teams' sprites face opposite ways, so a rightward enemy missile is flipped and a
    /// rightward player missile isn't. For up and down, the enemy rotation is the reverse of the
    /// player's and its flip stays unchanged.
    /// </summary>
    public virtual void applyLooking()
    {
        if (looking.Equals(Vector2.right))
        {
            rotation = 0f;
            flipX = team.Equals(Entity.ENEMY);
        }
        else if (looking.Equals(Vector2.left))
        {
            rotation = 0f;
            flipX = team.Equals(Entity.PLAYER);
        }
        else if (looking.Equals(Vector2.up))
        {
            if (team == Entity.PLAYER)
            {
                flipX = false;
                rotation = 90f;
            }
            else
            {
                rotation = 270f;
            }
        }
        else if (looking.Equals(Vector2.down))
        {
            if (team == Entity.PLAYER)
            {
                flipX = false;
                rotation = 270f;
            }
            else
            {
                rotation = 90f;
            }
        }
    }

    public override void checkCollision(bool init = false)
    {
        // Check if the missile is in valid position
        if (!m_map.inBounds(position))
        {
            // Here an out-of-bounds missile is only deactivated; the next planMove finds it
            // inactive and calls death.
            active = false;
            return;
        }

        setRenderOrder(2);
        m_renderer.sortingOrder = 199;

        Character character = m_map.getEntity(MapController.ENTITY_LAYER, position) as Character;
        // Only a living character of the other team for which canKillPlayer is true is hit. Any
        // such contact destroys the missile, even when the character is indestructible.
        if (null != character && !character.deathDiving && character.team != team && character.canKillPlayer())
        {
            if (!character.indestructible)
            {
                // These two fields must be set before hit(), because Mummy and KingMummy read the
                // last hit entity to decide whether the hit carried fire.
                character.m_hitSide = looking;
                character.m_lastHitEntity = this;
                character.hit();
            }
            else if (character is VampireBride)
            {
                VampireBride vbride = character as VampireBride;
                vbride.m_flashWhiteEffect.flash();
            }
            death();
        }
    }

    public override void planMove()
    {
        if (!active)
        {
            death();
            return;
        }

        direction = this.looking;
        Entity nextEntity = m_map.getEntity(MapController.PHYSICS_LAYER, position + direction);
        Entity currentTile = m_map.getEntity(MapController.PHYSICS_LAYER, position);

        checkFireCollision(position + direction);

        // Only player missiles catch fire, from a fire-material physics tile ahead. Once set, the
        // flag stays, and the fire animation is started on every later planMove.
        if (null != nextEntity && nextEntity.material == EntityMaterial.FIRE && team == Entity.PLAYER)
        {
            m_isOnFire = true;
        }

        if (m_isOnFire)
        {
            m_animator.Play("fire");
        }

        // Bit 2048 on the current or next physics tile destroys the missile. This is checked
        // before bit 1, so a tile carrying both, such as id 2049, never pins.
        if (null != currentTile && (currentTile.id & 2048) != 0)
        {
            death();
            return;
        }

        if (null != nextEntity && (nextEntity.id & 2048) != 0)
        {
            death();
            return;
        }

        if (null != nextEntity && (nextEntity.id & 1) != 0)
        {
            // Only a player missile whose own id is 1 pins into a bit-1 tile; every other missile
            // dies against it.
            if (team == Entity.PLAYER && id == 1 && (nextEntity.id & 2048) == 0)
            {
                pin();
            }
            else
            {
                death();
            }

            return;
        }

        if (null != nextEntity && (nextEntity.id & 4) != 0)
        {
            // The sprite is pushed a quarter tile toward a bit-4 tile before dying, but the map
            // position doesn't move.
            transform.position += ((Vector3)direction) * 0.25f;
            death();
            return;
        }

        nextEntity = m_map.getEntity(MapController.ENTITY_LAYER, position + direction);

        // An enemy missile hits a Mummy directly. It sets itself as the last hit entity so
        // Mummy.hit sees a fire missile and can kill it.
        if (null != nextEntity && nextEntity is Mummy && team == Entity.ENEMY)
        {
            Mummy mummy = (Mummy)nextEntity;
            mummy.m_lastHitEntity = this;
            mummy.hit();

            death();
            return;
        }



        // The crate must sit exactly on the next tile. A missile from either team stops at a
        // crate, and only swap statues react.
        if (null != nextEntity && ((nextEntity.id & Entities.CRATE) != 0) && (nextEntity.position == (this.position + direction)))
        {
            Crate crate = nextEntity as Crate;
            if (crate.m_isSwapStatue)
            {
                crate.activateSwapStatue();
            }
            
            death();
            return;
        }

        nextEntity = m_map.getEntity(MapController.PHYSICS_LAYER, position + direction);
        // A reflector turns a player missile 90 degrees according to its reflectDirection, and an
        // entry direction it doesn't accept destroys the missile. Example: reflectDirection 0
        // turns a leftward missile up and a downward one right.
        if ((team == Entity.PLAYER) && (null != nextEntity) && ((nextEntity.id & 32768) != 0))
        {
            ReflectorMC reflector = nextEntity as ReflectorMC;
            if (reflector.reflectDirection == 0)
            {
                if (direction.Equals(Vector2.left))
                {
                    looking = Vector2.up;
                    reflector.playHitEffect();
                }
                else if (direction.Equals(Vector2.down))
                {
                    looking = Vector2.right;
                    reflector.playHitEffect();
                }
                else
                {
                    death();
                    return;
                }
            }
            else if (reflector.reflectDirection == 3)
            {
                if (direction.Equals(Vector2.right))
                {
                    looking = Vector2.up;
                    reflector.playHitEffect();
                }
                else if (direction.Equals(Vector2.down))
                {
                    looking = Vector2.left;
                    reflector.playHitEffect();
                }
                else
                {
                    death();
                    return;
                }
            }
            else if (reflector.reflectDirection == 1)
            {
                if (direction.Equals(Vector2.left))
                {
                    looking = Vector2.down;
                    reflector.playHitEffect();
                }
                else if (direction.Equals(Vector2.up))
                {
                    looking = Vector2.right;
                    reflector.playHitEffect();
                }
                else
                {
                    death();
                    return;
                }
            }
            else if (reflector.reflectDirection == 2)
            {
                if (direction.Equals(Vector2.right))
                {
                    looking = Vector2.down;
                    reflector.playHitEffect();
                }
                else if (direction.Equals(Vector2.up))
                {
                    looking = Vector2.left;
                    reflector.playHitEffect();
                }
                else
                {
                    death();
                    return;
                }
            }


            // Sprite rotation and flip are refreshed from the new looking value after any
            // reflector is reached.
            applyLooking();
        }

        base.planMove();
    }

    /// <summary>
    /// Turns the missile into a fixed map object. It leaves its layer and, unless a physics object
    /// with id 2 already fills the tile, re-registers in the physics layer with id 2. It ends
    /// inactive but without the death animation.
    /// </summary>
    public void pin()
    {
        m_renderer.maskInteraction = SpriteMaskInteraction.None;
        m_map.removeEntity(layer, this);

        if (!m_map.containsObject(MapController.PHYSICS_LAYER, position, 2))
        {
            layer = MapController.PHYSICS_LAYER;
            id = 2;
            m_map.addEntity(layer, this);
        }

        if (!m_map.containsObject(MapController.ENTITY_LAYER, position, Entities.PLAYER))
        {
            m_animator.Play("PIN");
        }
        else
        {
            m_animator.Play("PIN");
            // A player on the pinned tile gets stakeShake set; both branches play the same PIN
            // animation.
            m_controller.player.stakeShake = Player.STAKE_SHAKE_DELAY;
        }

        setRenderOrder(2);
        m_renderer.sortingOrder = 199;

        SingletonBehaviour<AudioManager>.Instance.playDistanceSound("Stake/Pin", m_controller.player.position, position, 1, 1f);
        active = false;
    }

    public override void death()
    {
        m_map.removeEntity(layer, this);
        m_animator.Play("DEATH");
        // A high sorting order draws the death animation over sprites with lower order.
        m_renderer.sortingOrder = 3010;




        // A player missile with id 1 uses the stake death sound; every other missile uses the
        // fireball sound.
        if (team == Entity.PLAYER && id == 1)
        {
            SingletonBehaviour<AudioManager>.Instance.playDistanceSound("Stake/Death", m_controller.player.position, position, 8, 1f);
        }
        else
        {
            SingletonBehaviour<AudioManager>.Instance.playDistanceSound("Fireball/Death", m_controller.player.position, position, 8, 0.5f);
        }

        active = false;
    }

    public override Meta getMeta()
    {
        Meta meta = base.getMeta();

        // The current animation name is saved so that a pinned or flying missile can be restored
        // in the same state.
        meta.values.Add("animation", m_animator.currentAnimationName);
        meta.values.Add("rotation", rotation);
        meta.values.Add("flipX", flipX);

        return meta;
    }

    public override void applyMeta(Meta p_meta)
    {
        base.applyMeta(p_meta);

        string animationName = p_meta.values["animation"].ToString();

        // A pinned missile comes back showing PINNED and re-joins the physics layer as id 2,
        // matching what pin did. A saved DEATH isn't replayed, and any other animation is replayed
        // as saved.
        if (animationName.Equals("PIN") || animationName.Equals("PINNED"))
        {
            m_animator.Play("PINNED");
            if (!m_map.containsObject(MapController.PHYSICS_LAYER, position, 2))
            {
                layer = MapController.PHYSICS_LAYER;
                id = 2;
                m_map.addEntity(layer, this);
            }
        }
        else if (!animationName.Equals("DEATH"))
        {
            m_animator.Play(animationName);
        }

        // These casts require the saved meta to hold a float under "rotation" and a boolean under
        // "flipX".
        rotation = (float)p_meta.values["rotation"];
        flipX = (bool)p_meta.values["flipX"];
    }
}

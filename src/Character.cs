/*
 * Shared turn logic for characters of the VAMPIRE and HUNTER teams: being struck by the opposing
 * side's missiles, taking hits, death dives and patrolling. A hit character that can fall is taken
 * off its map layer and flagged deathDiving. After that, killPatrol routes every move to
 * deathDive, which moves it down until it can no longer dive and then calls death. The flag is
 * saved in Meta, and a restore that sets it removes the entity from its layer again.
 */
using UnityEngine;

public class Character : Entity
{
    /// <summary>
    /// Walk phases are static, shared by every character, and set by Level.decode from the level
    /// file.
    /// </summary>
    public static int playerWalkPhase;
    public static int enemyWalkPhase;

	protected bool m_reverseFlip;

    /// <summary>
    /// m_hitSide records the looking direction of the player missile that last struck this
    /// character.
    /// </summary>
    public Vector2 m_hitSide;
    public Entity m_lastHitEntity;

    public bool deathDiving { get; set; }

    public override void initialize(GameController p_controller, int p_layer)
    {
        base.initialize(p_controller, p_layer);
        deathDiving = false;
    }

    public virtual bool canKillPlayer()
    {
        return true;
    }

    public override void checkCollision(bool init = false)
    {
		if ( deathDiving || !active )
			return;

        if (team == (int)EntityTeam.VAMPIRE)
        {
            Missile missile = m_map.getEntity((int)EntityLayer.PLAYER_MISSILE, position) as Missile;
            // A vampire-team character reacts to player missiles only when canKillPlayer allows
            // it. The missile is destroyed even if the character is indestructible.
            if (null != missile && canKillPlayer())
            {
                missile.death();
                m_hitSide = missile.looking;
                if (!indestructible)
                {
                    hit();
                }
            }
        }
        else if (team == (int)EntityTeam.HUNTER)
        {
            Missile missile = m_map.getEntity((int)EntityLayer.ENEMY_MISSILE, position) as Missile;
            if (null != missile)
            {
                missile.death();
                if (!indestructible)
                {
                    hit();
                }
            }
        }
    }

    public virtual void deathDive()
    {
        if (m_map.canDeathDive(position))
        {
            direction = Vector2.down;
            position += Vector2.down;
        }
        else
        {
            death();
        }
    }

    public virtual void hit()
    {
        SingletonBehaviour<AudioManager>.Instance.playDistanceSound("Stake/Hit", m_controller.player.position, position, 2, 1f);
        if (falls && m_map.canFall(position))
        {
            deathDiving = true;
            m_map.removeEntity(this.layer, this);
        }
        else
        {
            death();
        }
    }

    public override void death()
    {
        active = false;
        // Removal is skipped when the cell no longer holds this character, as after hit has
        // already taken it off the layer for a death dive.
        if (m_map.getEntity(this.layer, this.position) == this)
        {
            m_map.removeEntity(this.layer, this);
        }
    }

    public override void render()
    {
        if (looking.Equals(Vector2.right))
        {
			// m_reverseFlip swaps which facing uses the mirrored x scale of -1; any other looking
			// value leaves the scale unchanged.
			transform.localScale = ( m_reverseFlip ) ? new Vector3( -1, 1, 1 ) : Vector3.one;
        }
        else if (looking.Equals(Vector2.left))
        {
			transform.localScale = ( m_reverseFlip ) ? Vector3.one : new Vector3( -1, 1, 1 );
		}
        base.render();
    }

    public virtual void killPatrol()
    {
        if (deathDiving)
        {
            deathDive();
            return;
        }
        // When the character falls and fallCheck(true) reports a fall, the move is left to base
        // planMove. Otherwise the cell ahead on the ENEMY layer is checked for the player.
        if (!falls || !fallCheck(true))
        {
            Entity target = m_map.getEntity((int)EntityLayer.ENEMY, position + looking);
            if (null != target && (target.id & (int)EntityCategory.PLAYER) != 0 && canKillPlayer())
            {
                setKilledPlayer();
                m_controller.player.hit();
                direction = Vector2.zero;
            }
            else
            {
                if (m_map.canMove(this, looking))
                {
                    direction = looking;
                }
                else
                {
                    direction = Vector2.zero;
                    // When the way is blocked, the character stands still this turn and turns
                    // around, so its patrol bounces between obstacles.
                    looking = looking.Equals(Vector2.right) ? Vector2.left : Vector2.right;
                }
                base.planMove();
            }
        }
        else
        {
            base.planMove();
        }
    }

    public override Meta getMeta()
    {
        Meta meta = base.getMeta();
        meta.deathDiving = deathDiving;
        return meta;
    }

    public override void applyMeta(Meta p_meta)
    {
        base.applyMeta(p_meta);
        deathDiving = p_meta.deathDiving;
        if (deathDiving)
        {
            m_map.removeEntity(this.layer, this);
        }
    }
}

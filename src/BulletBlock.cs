/*
 * A fixed shooter that counts down each turn and fires a vampire-team missile in its facing
 * direction when the count reaches zero. setPath derives the interval from the first two path
 * points, setDirection fixes the direction and animation suffix, and planMove cycles the IDLE,
 * READY and SHOOT animations. The count and fired flag travel through Meta, and applyMeta re-adds
 * the companion wall to the background layer.
 */
using System.Collections.Generic;
using UnityEngine;

public class BulletBlock : Entity
{

	[SerializeField]
	Entity m_wall;

	string m_animSuffix;
	/// <summary>
	/// m_shootDelay is the interval in turns; m_count is the number of turns left before the next
	/// shot.
	/// </summary>
	int m_shootDelay, m_count;
	bool m_fired;

	public float EPSILON = Mathf.Epsilon;

	public override void initialize( GameController p_controller, int p_layer )
	{
        base.initialize(p_controller, p_layer);
        id = 8;
        setRenderOrder(6);
		team = (int)EntityTeam.VAMPIRE;
        m_wall.initialize(p_controller, (int)EntityLayer.BACKGROUND);
        m_map.addEntity((int)EntityLayer.BACKGROUND, m_wall);
    }

	public override void planMove()
	{
		m_fired = false;
		// The count is decremented before it is tested. With a delay of 3, the first call gives 2
		// and plays READY_2, the second gives 1 and plays READY_1, and the third gives 0, fires
		// and resets to 3.
		m_count--;
		if ( m_count == 0 )
		{
			m_animator.Play(string.Format("SHOOT_{0}", m_animSuffix));
			m_count = m_shootDelay;
			Missile missile = m_map.createMissile((int)EntityLayer.ENEMY, position, direction, (int)MissileDefinition.VAMPIRE);
			// The new missile plans its first move immediately, in the same turn it is created.
			missile.planMove();
            m_fired = true;
            SingletonBehaviour<AudioManager>.Instance.playDistanceSound("Skull/Shoot", m_controller.player.position, position, 4, 0.5f);
        }
		else if(m_count < 3){
			m_animator.Play(string.Format("READY_{0}_{1}",m_count, m_animSuffix));
		}
		else if (!m_animator.currentAnimationName.Equals( string.Format( "IDLE_{0}", m_animSuffix ) ))
		{
			m_animator.Play(string.Format( "IDLE_{0}", m_animSuffix ) );
		}
	}

    public void setDirection(int p_direction)
    {
        switch(p_direction) {
            case (int)BulletDirection.RIGHT:
                direction = looking = Vector2.right;
                // Horizontal directions share the R_L clips and vertical ones the U_D clips;
                // render mirrors the right-facing case.
                m_animSuffix = "R_L";
                break;
            case (int)BulletDirection.DOWN:
                direction = looking = Vector2.down;
                m_animSuffix = "U_D";
                break;
            case (int)BulletDirection.LEFT:
                direction = looking = Vector2.left;
                m_animSuffix = "R_L";
                break;
            case (int)BulletDirection.UP:
                direction = looking = Vector2.up;
                m_animSuffix = "U_D";
                break;
        }
        m_animator.Play(string.Format("IDLE_{0}", m_animSuffix));
    }

    public static void setPath(BulletBlock instance, List<Vector2> p_bulletPath)
    {
        if (p_bulletPath != null && p_bulletPath.Count > 1)
        {
            // The interval is the distance between the first two points along the axis they share;
            // (2,5) and (2,1) give 4. Points that differ on both axes leave m_shootDelay as it
            // was; a null or single-point path uses 1.
            if (System.Math.Abs(p_bulletPath[0].x - p_bulletPath[1].x) < instance.EPSILON)
            {
                instance.m_shootDelay = (Mathf.Abs((int)(p_bulletPath[0].y - p_bulletPath[1].y)));
            }
            else if (System.Math.Abs(p_bulletPath[0].y - p_bulletPath[1].y) < instance.EPSILON)
            {
                instance.m_shootDelay = (Mathf.Abs((int)(p_bulletPath[0].x - p_bulletPath[1].x)));
            }
        }
        else
        {
            instance.m_shootDelay = 1;
        }
        instance.m_count = instance.m_shootDelay;
    }

    public override void render()
    {
        if (direction.Equals(Vector2.right))
        {
            // Only a right-facing block is mirrored; left, down and up all use the unflipped
            // scale.
            transform.localScale = new Vector3(-1, 1, 1);
        }
        else if (direction.Equals(Vector2.left) || direction.Equals(Vector2.down))
        {
            transform.localScale = new Vector3(1, 1, 1);
        }
        else if (direction.Equals(Vector2.up))
        {
            transform.localScale = new Vector3(1, 1, 1);
        }
        base.render();
    }

    public override void applyMeta(Meta p_meta)
    {
        base.applyMeta(p_meta);
        // The values are unboxed from object, so getMeta must have stored them under these keys
        // with these types.
        m_count = (int)p_meta.values["count"];
        m_fired = (bool)p_meta.values["fired"];
        if ( m_count < 3 )
        {
            m_animator.Play(string.Format("READY_{0}_{1}",m_count, m_animSuffix));
        }
        else if (!m_animator.currentAnimationName.Equals(string.Format("IDLE_{0}", m_animSuffix)))
        {
            m_animator.Play(string.Format("IDLE_{0}", m_animSuffix));
        }
        m_map.addEntity((int)EntityLayer.BACKGROUND, m_wall);
    }

    public override Meta getMeta()
    {
        Meta meta = base.getMeta();
        meta.values.Add("count", m_count);
        meta.values.Add("fired", m_fired);
        return meta;
    }
}

using UnityEngine;

/// <summary>
/// Indestructible statue that freezes while the hero faces it.
/// </summary>
public class Golem : Character
{
	public override void initialize(GameController p_controller, int p_layer)
	{
		base.initialize(p_controller, p_layer);
		id = 256;
		falls = true;
		patrolling = true;
		team = Entity.ENEMY;
		looking = ((!(base.transform.localScale.x == 1f)) ? Vector2.left : Vector2.right);
		m_reverseFlip = true;
		setRenderOrder(4);
		indestructible = true;
	}

	public override void planMove()
	{
		float playerX = m_controller.player.position.x;
		// The hero looks away from the golem (or stands on its column), so it patrols; while he
		// faces it, only a fall runs, when fallCheck passes.
		if ((position.x >= playerX && m_controller.player.looking.Equals(Vector2.left)) || (position.x <= playerX && m_controller.player.looking.Equals(Vector2.right)))
		{
			killPatrol();
		}
		else if (fallCheck())
		{
			base.planMove();
		}
	}

	public override void animate()
	{
		float playerX = m_controller.player.position.x;
		// playerFacesGolem is true while the hero faces the golem: it then blinks when idle, and it
		// walks in the enemy move only while it patrols.
		bool playerFacesGolem = !((position.x >= playerX && m_controller.player.looking.Equals(Vector2.left)) || (position.x <= playerX && m_controller.player.looking.Equals(Vector2.right)));
		if (m_stateController.current.Equals(GameStateDefinition.ENEMY_MOVE))
		{
			if (!playerFacesGolem && !m_animator.currentAnimationName.Equals("walk"))
			{
				m_animator.Play("walk");
			}
		}
		else if (playerFacesGolem)
		{
			if (!m_animator.currentAnimationName.Equals("blink"))
			{
				m_animator.Play("blink");
			}
		}
		else if (!m_animator.currentAnimationName.Equals("idle"))
		{
			m_animator.Play("idle");
		}
	}
}

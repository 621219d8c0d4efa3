/*
 * Path-following flying enemy: each turn it takes the next path direction and hits the player if
 * he fills that cell. Otherwise it steps only when the map allows, and waits when blocked.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class Flyer : PathCharacter
{
	public override void initialize(GameController p_controller, int p_layer)
	{
		base.initialize(p_controller, p_layer);
		id = 32;
		team = Entity.ENEMY;
		m_reverseFlip = true;
		m_renderer.sortingOrder = 199;
	}

	public override void setNodes(List<Vector2> p_path)
	{
		base.setNodes(p_path);
		// Faces right only if the second path node lies to its right; a node at the same x gives
		// left. This needs at least two nodes.
		looking = ((!(m_path[1].x > position.x)) ? Vector2.left : Vector2.right);
	}

	public override void planMove()
	{
		findPathDirection();
		Entity entity = m_map.getEntity(layer, position + direction);
		if (entity != null && (entity.id & Entities.PLAYER) != 0)
		{
			setKilledPlayer();
			m_controller.player.hit();
		}
		else if (m_map.canMove(this, direction))
		{
			step(direction);
		}
	}

	public override void death()
	{
		base.death();
		m_animator.Play("DEATH");
		SingletonBehaviour<AudioManager>.Instance.playDistanceSound("Bat/Death", m_controller.player.position, position, 6);
	}

	public override void animate()
	{
		if (active && !m_animator.currentAnimationName.Equals("IDLE"))
		{
			m_animator.Play("IDLE");
		}
	}
}

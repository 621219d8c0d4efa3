/*
 * Path-following enemy kept off the map grid: setNodes and applyMeta remove it, and step only
 * changes its position, so it passes through anything. It hits the player when he shares its cell
 * or fills the next cell on its path.
 */
using System.Collections.Generic;
using UnityEngine;

public class Ghost : PathCharacter
{
	public override void initialize(GameController p_controller, int p_layer)
	{
		base.initialize(p_controller, p_layer);
		team = Entity.ENEMY;
		m_reverseFlip = true;
		m_renderer.sortingOrder = 199;
	}

	public override void setNodes(List<Vector2> p_path)
	{
		base.setNodes(p_path);
		looking = ((!(m_path[1].x > position.x)) ? Vector2.left : Vector2.right);
		m_map.removeEntity(layer, this);
	}

	public override void checkCollision(bool init = false)
	{
		// Because the ghost is not on the grid, the entity found here is whatever else holds its
		// cell.
		Entity entity = m_map.getEntity(layer, position);
		if (entity != null && (entity.id & Entities.PLAYER) != 0)
		{
			m_controller.player.hit();
		}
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
		else
		{
			// There is no canMove check, so it always steps.
			step(direction);
		}
	}

	public override void step(Vector2 p_direction)
	{
		position += p_direction;
	}

	public override void animate()
	{
		if (!m_animator.currentAnimationName.Equals("IDLE"))
		{
			m_animator.Play("IDLE");
		}
	}

	public override void applyMeta(Meta p_meta)
	{
		base.applyMeta(p_meta);
		m_map.removeEntity(layer, this);
	}
}

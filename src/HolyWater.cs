/*
 * Falling drop that moves down one cell per planMove and splashes when a tile or crate is directly
 * below. checkCollision splashes it on a chaser or vampire bride in its cell and hits that
 * character.
 */
using UnityEngine;

public class HolyWater : Entity
{
	public override void initialize(GameController p_controller, int p_layer)
	{
		base.initialize(p_controller, p_layer);
		id = 4096;
		setRenderOrder(2);
		m_animator.Play("idle");
	}

	public override void checkCollision(bool init = false)
	{
		Entity entity = m_map.getEntity(MapController.ENTITY_LAYER, position);
		if ((bool)entity && (entity is Chaser || entity is VampireBride))
		{
			death();
			((Character)entity).hit();
		}
	}

	public override void planMove()
	{
		direction = Vector2.down;
		Entity tileBelow = m_map.getEntity(MapController.PHYSICS_LAYER, position + Vector2.down);
		if (tileBelow != null)
		{
			death();
			return;
		}
		Entity entityBelow = m_map.getEntity(MapController.ENTITY_LAYER, position + Vector2.down);
		if (entityBelow != null && (entityBelow.id & Entities.CRATE) != 0)
		{
			death();
		}
		else
		{
			position += direction;
		}
	}

	/// <summary>
	/// Shows the splash on top with sorting order 1000 and marks the drop inactive, without calling
	/// base death.
	/// </summary>
	public override void death()
	{
		SingletonBehaviour<AudioManager>.Instance.playDistanceSound("Gameplay/Splash", m_controller.player.position, position, 1, 0.3f);
		m_renderer.sortingOrder = 1000;
		m_animator.Play("splash");
		active = false;
	}
}

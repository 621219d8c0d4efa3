/*
 * Wooden block that falls, catches fire from fire missiles, and can act as a swap statue that
 * trades places with the player. planMove runs fallCheck first, so a crate with nothing under it
 * gets a downward direction before Entity.planMove steps it.
 */
using UnityEngine;

public class Crate : Entity
{
	public bool m_isSwapStatue;

	public override void initialize(GameController p_controller, int p_layer)
	{
		base.initialize(p_controller, p_layer);

		id = Entities.CRATE;
		falls = true;
		
		team = Entity.PLAYER;

		material = EntityMaterial.WOOD;

        indestructible = true;
	
		setRenderOrder(1);

		if(m_isSwapStatue)
		{
			animator.Play("idle");
		}
	}

	public override void planMove()
	{
		fallCheck(true);
		base.planMove();
	}

	public override void checkCollision(bool init = false)
	{
		// Any enemy missile on the crate's tile is destroyed; only a FIRE one also ignites the
		// crate.
		if(m_map.hasEntity(MapController.ENEMY_MISSILE_LAYER, position))
		{
			Entity l_fire = m_map.getEntity(MapController.ENEMY_MISSILE_LAYER, position);

			if(l_fire.material == EntityMaterial.FIRE)
			{
				m_isOnFire = true;
			}
			l_fire.death();
		}
	}

	public void activateSwapStatue()
	{
		m_controller.m_stopInput = true;

		Player l_player = Player.instance;

		Vector2 l_statuePosition = position;
		Vector2 l_playerPosition = l_player.position;

		// Map slots swap at once, but the position fields and transforms swap only after the break
		// animation; input stays blocked until then.
		m_map.removeEntity(MapController.ENTITY_LAYER, this);
		m_map.removeEntity(MapController.ENTITY_LAYER, l_player);

		m_map.addEntity(MapController.ENTITY_LAYER, l_player, l_statuePosition);
		m_map.addEntity(MapController.ENTITY_LAYER, this, l_playerPosition); 

		m_animator.PlayWithCallBack("break", (p_animation, p_data) => {
			
			m_controller.m_stopInput = false;

			m_animator.Play("idle");
			
			Vector2 l_previousPosition = position;
			position = l_player.position;
			l_player.position = l_previousPosition;

			Vector2 l_previousWorldPosition = transform.position;
			transform.position = l_player.transform.position;
			l_player.transform.position = l_previousWorldPosition;
		});

	}
}

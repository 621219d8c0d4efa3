/*
 * Enemy that hunts the player across the tile grid and ends the level when it dies. Each turn
 * planMove floods m_nodes with breadth-first step counts spreading out from the player's tile.
 * getDirFromNodes then picks the neighbouring cell with the lowest count, so each move shortens
 * the path to the player. When the chosen cell holds the player, the chaser kills it instead of
 * stepping. Standing on a HolyWater tile calls death, which plays the death effects and reports
 * level completion.
 */
using UnityEngine;
using System;
using System.Xml.Serialization;
using System.Collections.Generic;
using DG.Tweening;


public class Chaser : Character
{
	/// <summary>
	/// Marks cells the flood fill never reached; getDirFromNodes ignores them.
	/// </summary>
	public const int PATH_WALL = Int32.MaxValue;
	public const int TILE_BLOCK = 5;
	public const int DOWN_TILE_BLOCK = 544;

	[SerializeField]
	private Transform m_draculaDeathPrefab;

	private Vector2 m_deathPosition;
	
	/// <summary>
	/// Step counts indexed [y, x], allocated in initialize at the level size, so fillPathMap must
	/// not run before initialize.
	/// </summary>
	private int[,] m_nodes;

    public override void initialize(GameController p_controller, int p_layer)
	{
		base.initialize(p_controller, p_layer);

		id = Entities.PATROLLER;
		
		patrolling = true;

		team = Entity.ENEMY;

        indestructible = true;

		m_animator.Play("idle");
		m_reverseFlip = true;
		// A scale x of exactly 1 faces right; any other value faces left.
		looking = transform.localScale.x == 1f ? Vector2.right : Vector2.left;

		// CALCULATE NODES
		m_nodes = new int[m_map.level.height, m_map.level.width];

		setRenderOrder(3);
	}
	
	public override void planMove()
	{
		fillPathMap(m_controller.player.position, m_map);
		getDirFromNodes();

		// A zero direction means no neighbour was reached by the fill, so the chaser neither
		// attacks nor steps this turn.
		if(!direction.Equals(Vector2.zero))
		{
			Entity l_entity = m_map.getEntity(MapController.ENTITY_LAYER, position + direction);

			// The origin tile has cost 0, so an adjacent player is the chosen neighbour and gets
			// hit instead of walked into.
			if(l_entity != null && (l_entity.id & Entities.PLAYER) != 0)
			{
				setKilledPlayer();
				m_controller.player.hit();
			}
			else {
				base.planMove();
			}
		}
	}

	public override void checkCollision(bool init = false)
	{
		base.checkCollision(init);

		List<Entity> l_entities = m_map.playerEntities;
		for (int i = 0; i < l_entities.Count; i++) {
			Entity l_entity = l_entities[i];

			if(l_entity.position.Equals(position) && l_entity is HolyWater)
			{
				death();
			}
		}
	}

	public override void death()
	{
		base.death();
		playFinishAnimation();
		m_controller.levelComplete();
	}

	private void playFinishAnimation()
	{
		AudioManager.Instance.play("Dracula/Death");
		AudioManager.Instance.play("Dracula/DeathAmbient");
		AudioManager.Instance.play("Dracula/Rumble");

		Transform l_draculaDeath = Instantiate(m_draculaDeathPrefab);

		l_draculaDeath.position = position + new Vector2(.218f, -.748f);

		m_renderer.enabled = false;
	}

	/// <summary>
	/// Breadth-first flood from p_origin that writes into m_nodes how many steps each open cell
	/// lies from it. A cell is open when no TILE_BLOCK physics entity and no entity-layer entity
	/// occupies it. p_origin is indexed without a bounds check, so it must lie inside the grid.
	/// </summary>
	public void fillPathMap(Vector2 p_origin, MapController p_map)
	{
		float l_mapWidth = p_map.level.width;
		float l_mapHeight = p_map.level.height;

		int x, y;
		int l_currentStep = 0;
		Vector2 l_current = Vector2.zero;

		// FILL MAP WITH WALLS
		for (y = 0; y < l_mapHeight; y++)
		{
			for (x = 0; x < l_mapWidth; x++)
			{
				m_nodes[y,x] = PATH_WALL;
			}
		}

		// PREPARE QUEUE
		Queue<Vector2> l_queue = new Queue<Vector2>();

		// INITIALIZE WITH ORIGIN
		l_queue.Enqueue(p_origin);
		m_nodes[(int)p_origin.y,(int)p_origin.x] = 0;

		// l_queueCount is the size of the current ring, so each outer pass finishes one distance
		// before l_currentStep grows; e.g. origin 0, its open neighbours 1, theirs 2.
		int l_queueCount = l_queue.Count;
		while(l_queueCount > 0)
		{
			for(; l_queueCount > 0; l_queueCount--)
			{
				l_current = l_queue.Dequeue();

				// UP
				if(l_current.y > 0)
				{
					Vector2 l_node = new Vector2(l_current.x, l_current.y - 1);

					// A cell is enqueued only when first reached, which keeps its smallest count
					// and stops revisits.
					if(m_nodes[(int)l_node.y, (int)l_node.x] == PATH_WALL && !m_map.isEntity(MapController.PHYSICS_LAYER, l_node, TILE_BLOCK) && !m_map.getEntity(MapController.ENTITY_LAYER, l_node))
					{
						l_queue.Enqueue(l_node);
						m_nodes[(int)l_node.y, (int)l_node.x] = l_currentStep + 1;
					}
				}

				// RIGHT
				if(l_current.x < l_mapWidth - 1)
				{
					Vector2 l_node = new Vector2(l_current.x + 1, l_current.y);

					if(m_nodes[(int)l_node.y, (int)l_node.x] == PATH_WALL && !m_map.isEntity(MapController.PHYSICS_LAYER, l_node, TILE_BLOCK) && !m_map.getEntity(MapController.ENTITY_LAYER, l_node))
					{
						l_queue.Enqueue(l_node);
						m_nodes[(int)l_node.y, (int)l_node.x] = l_currentStep + 1;
					}
				}

				// BOTTOM
				if(l_current.y < l_mapHeight - 1)
				{
					Vector2 l_node = new Vector2(l_current.x, l_current.y + 1);

					// Entering a cell at y + 1 also tests the DOWN_TILE_BLOCK bits, so this
					// direction can be blocked where the other three pass.
					if(m_nodes[(int)l_node.y, (int)l_node.x] == PATH_WALL && !m_map.isEntity(MapController.PHYSICS_LAYER, l_node, TILE_BLOCK | DOWN_TILE_BLOCK) && !m_map.getEntity(MapController.ENTITY_LAYER, l_node))
					{
						l_queue.Enqueue(l_node);
						m_nodes[(int)l_node.y, (int)l_node.x] = l_currentStep + 1;
					}
				}

				// LEFT
				if(l_current.x > 0)
				{
					Vector2 l_node = new Vector2(l_current.x - 1, l_current.y);

					if(m_nodes[(int)l_node.y, (int)l_node.x] == PATH_WALL && !m_map.isEntity(MapController.PHYSICS_LAYER, l_node, TILE_BLOCK) && !m_map.getEntity(MapController.ENTITY_LAYER, l_node))
					{
						l_queue.Enqueue(l_node);
						m_nodes[(int)l_node.y, (int)l_node.x] = l_currentStep + 1;
					}
				}
			}

			l_queueCount = l_queue.Count;
			l_currentStep++;
		}
	}

	/// <summary>
	/// Keeps the in-bounds neighbour with the lowest count and sets direction, and looking for
	/// horizontal moves. Ties go to the earlier check (right, left, y - 1, y + 1), since only a
	/// strictly smaller cost replaces the choice. If every neighbour is PATH_WALL, direction stays
	/// zero.
	/// </summary>
	public void getDirFromNodes()
	{
		int l_activeCost = PATH_WALL;
		int l_nodeCost = 0;

		direction = Vector2.zero;

		if(position.x < m_map.level.width - 1)
		{
			l_nodeCost = m_nodes[(int)(position.y), (int)(position.x + 1)];
			if(l_nodeCost != PATH_WALL)
			{
				if(l_nodeCost < l_activeCost)
				{
					looking = Vector2.right;
					direction = Vector2.right;
					l_activeCost = l_nodeCost;
				}
			}	
		}

		if(position.x > 0)
		{
			l_nodeCost = m_nodes[(int)position.y, (int)(position.x - 1)];
			if(l_nodeCost != PATH_WALL)
			{
				if(l_nodeCost < l_activeCost)
				{
					looking = Vector2.left;
					direction = Vector2.left;
					l_activeCost = l_nodeCost;
				}
			}	
		}

		if(position.y > 0)
		{
			l_nodeCost = m_nodes[(int)(position.y - 1), (int)position.x];
			if(l_nodeCost != PATH_WALL)
			{
				if(l_nodeCost < l_activeCost)
				{
					direction = Vector2.down;
					l_activeCost = l_nodeCost;
				}
			}	
		}

		if(position.y < m_map.level.height - 1)
		{
			l_nodeCost = m_nodes[(int)(position.y + 1), (int)position.x];
			if(l_nodeCost != PATH_WALL)
			{
				if(l_nodeCost < l_activeCost)
				{
					direction = Vector2.up;
					l_activeCost = l_nodeCost;
				}
			}	
		}
	}
}

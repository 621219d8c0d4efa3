/*
 * Base class for grid objects. Each entity keeps a logical grid position that changes at once on a
 * step, while move slides the transform toward it. Subclasses extend initialize, planMove,
 * checkCollision and death. The class also handles falling, quicksand sinking, door pushes and
 * spreading fire to wood. It saves and restores its state as Meta, and fading ghost sprites mark a
 * restore.
 */
using System;
using System.Xml.Serialization;
using System.Runtime.CompilerServices;
using UnityEngine;
using DG.Tweening;

public class Entity : MonoBehaviour
{
	public const int MAX_SINK_LEVEL = 3;
	public bool m_keepRenderOrder;

	protected GameController m_controller;
	protected GameStateController m_stateController;
	protected MapController m_map;
	protected SpriteAnimation m_animator;
	protected SpriteRenderer m_renderer;
	protected Meta m_data;
	protected Vector2 m_targetPoint;
	protected bool m_isOnFire;
	/// <summary>
	/// Sink depth in quarter-unit sprite steps; reaching MAX_SINK_LEVEL kills the entity.
	/// </summary>
	protected int m_sinkLevel;
	protected float m_originY;

	public const int PLAYER = 1;
	public const int ENEMY = 2;
	public const int ID_HOLE = 0x10000;
	
	public int id {get; set;}
	public Vector2 position {get; set;}
	public int layer {get; set;}
	public Vector2 direction {get; set;}
	public Vector2 looking {get; set;}
	public bool active {get; set;}
	
	public int renderingOrder {get; set;}

	public bool falling {get; set;}
	public bool falls {get; set;}
	public bool pushed {get; set;}
	public bool patrolling {get; set;}

	public bool missile {get; set;}

	public int team {get; set;}

	public bool doubleMove {get; set;}
	public bool indestructible {get; set;}

	/// <summary>
	/// Zero normally; when set, it is the direction toward the killed player, which freezes move
	/// and makes render offset the sprite.
	/// </summary>
	public Vector2 killedPlayer {get; set;}
	public bool erased {get; set;}

	public EntityMaterial material {get; set;}

	public SpriteAnimation animator
	{
		get { return m_animator; }
	}

	public int sinkLevel
	{
		get { return m_sinkLevel; }
	}

	public bool isOnFire
	{
		get { return m_isOnFire; }
	}

	public float rotation
	{
		get { return transform.eulerAngles.z; }
		set { transform.eulerAngles = new Vector3(0f, 0f, value); }
	}

	public bool flipX
	{
		get { return transform.localScale.x < 0f; }
		set { transform.localScale = new Vector3(value ? -1 : 1, 1f, 1f); }
	}

	/// <summary>
	/// Sets defaults that subclasses override after calling it. id starts as PLAYER, and position
	/// is read from the transform, so the object must already sit on its tile.
	/// </summary>
	public virtual void initialize(GameController p_controller, int p_layer)
	{
		id = Entities.PLAYER;
		position = getPosition();
		active = true;
		layer = p_layer;

		m_controller = p_controller;
		m_stateController = m_controller.stateController;
		m_map = m_controller.map;

		m_renderer = GetComponentInChildren<SpriteRenderer>();
		m_animator = GetComponentInChildren<SpriteAnimation>();

		material = EntityMaterial.NONE;

		m_isOnFire = false;
		m_sinkLevel = 0;

		if(m_renderer)
		{
			m_originY = m_renderer.transform.localPosition.y;
		}

		if(!m_keepRenderOrder)
		{
			setRenderOrder(10);
		}
	}

	public Vector2 getPosition()
	{
		return transform.position;
	}

	public bool checkBounds(Vector2 p_direction)
	{
		return m_map.inBounds(position + p_direction);
	}

	public virtual void checkCollision(bool init = false)
	{
	}

	// FIRE COULD HAVE BEEN PUT IN THE FIRST COLLISION CHECK;
	// HOWEVER IT IS EASIER TO SET IT UP LIKE THIS
	public virtual void checkFireCollision(Vector2 p_position)
	{
		if(material == EntityMaterial.FIRE || m_isOnFire)
		{
			Entity l_entity = null;

			l_entity = m_map.getEntity(MapController.PHYSICS_LAYER, p_position);
			if(l_entity != null && l_entity != this && l_entity.material == EntityMaterial.WOOD)
			{
				l_entity.m_isOnFire = true;
			}

			l_entity = m_map.getEntity(MapController.ENTITY_LAYER, p_position);
			if(l_entity != null && l_entity != this && l_entity.material == EntityMaterial.WOOD)
			{
				l_entity.m_isOnFire = true;
			}

			l_entity = m_map.getEntity(MapController.PLAYER_MISSILE_LAYER, p_position);
			if(l_entity != null && l_entity != this && l_entity.material == EntityMaterial.WOOD)
			{
				l_entity.m_isOnFire = true;
			}

			l_entity = m_map.getEntity(MapController.ENEMY_MISSILE_LAYER, p_position);
			if(l_entity != null && l_entity != this && l_entity.material == EntityMaterial.WOOD)
			{
				l_entity.m_isOnFire = true;
			}	
		}
	}

	public virtual void death()
	{
	}

	public virtual void update()
	{
		animate();
		render();
	}

	public virtual void move()
	{
		if(killedPlayer.Equals(Vector2.zero))
		{
			// Moves at most a third of a unit per call, so a one-tile step takes three calls.
			transform.position = Vector3.MoveTowards(transform.position, position, .33333333333f);
		}
	}

	public virtual void animate()
	{
	}

	public virtual void render()
	{
		if(!killedPlayer.Equals(Vector2.zero))
		{
			killedPlayerOffset();
		}
	}

	public virtual void killedPlayerOffset()
	{
		// Avoids dividing by a zero or negative turnCount.
		if(m_controller.turnCount <= 0)
		{
			return;
		}
		
		// The lean shrinks as turnCount grows, e.g. 0.35 units at turnCount 2 and 0.175 at 4.
		float l_offsetSpeed = .7f / m_controller.turnCount;

		transform.position = position + killedPlayer * l_offsetSpeed;
	}

	public virtual void setKilledPlayer()
	{
		// Order: player above, then to the right, then below, otherwise left; only the horizontal
		// cases turn the entity to face it.
		if(m_controller.player.position.y > position.y)
		{
			killedPlayer = Vector2.up;
		}
		else if(m_controller.player.position.x > position.x)
		{
			looking = Vector2.right;
			killedPlayer = Vector2.right;
		}
		else if(m_controller.player.position.y < position.y)
		{
			killedPlayer = Vector2.down;
		}
		else
		{
			killedPlayer  = looking = Vector2.left;
		}
	}

	public virtual void planMove()
	{
		// checkForDoor reads position and direction before step changes the position.
		checkForDoor();
		step(direction);

		if(falls && direction.Equals(Vector2.down))
		{
			// After a downward step, plays a landing sound when the entity can fall no further,
			// unless a player stands on a FIRE tile.
			if(!m_map.canFall(position, (this is Player && active), true) && !(this is Player && m_map.containsObject(MapController.PHYSICS_LAYER, position, Tile.FIRE)))
			{
				AudioManager.Instance.playDistanceSound("Hunter/Land", m_controller.player.position, position, 1);
			}
		}
	}

	public virtual void raiseFromSink()
	{
		if(m_sinkLevel > 0)
		{
			// Rises two levels and clamps below zero to -1; e.g. level 1 becomes -1, which
			// applySink draws a quarter unit above the origin.
			m_sinkLevel -= 2;
			
			if(m_sinkLevel < 0)
			{
				m_sinkLevel = -1;
			}

			applySink();
		}
	}

	public virtual void step(Vector2 p_direction)
	{
		// IF ENTITY ON SAND LEAVES IT BEFORE OR AFTER OIL, SET SINK LEVEL TO 0
		if(m_sinkLevel > 0)
		{
			// A sideways move clears sinking when the entity-layer cell below the destination is
			// not Quicksand.
			if(p_direction.Equals(Vector2.right) || p_direction.Equals(Vector2.left))
			{
				Entity l_entity = m_map.getEntity(MapController.ENTITY_LAYER, position + p_direction + Vector2.down);
				if(!(l_entity is Quicksand))
				{
					m_sinkLevel = 0;
					applySink();
				}
			}
		}

		m_map.move(layer, this, p_direction);
		position += p_direction;
		m_targetPoint = position;
	}

	public virtual void sink()
	{
		m_sinkLevel++;
		applySink();

		// The third sink call from level 0 hides the sprite and runs death.
		if(m_sinkLevel >= MAX_SINK_LEVEL)
		{
			m_renderer.enabled = false;
			death();
		}
	}

	protected virtual void applySink()
	{
		Vector2 l_sinkOffset = m_renderer.transform.localPosition;
		// Each level lowers the sprite 0.25 units from m_originY, e.g. level 2 sits 0.5 below it.
		l_sinkOffset.y = (m_originY - 0.25f * m_sinkLevel);
		m_renderer.transform.localPosition = l_sinkOffset;
	}

	protected virtual void checkForDoor()
	{
		// Only entity-layer entities with PLAYER or CRATE bits open doors; the first two branches
		// need id to equal PLAYER exactly.
		if(layer == MapController.ENTITY_LAYER && (id & (Entities.PLAYER | Entities.CRATE)) != 0)
		{
			Door l_door = null;

			if(id.Equals(Entities.PLAYER)  && direction.Equals(Vector2.right)  && m_map.containsObject(MapController.PHYSICS_LAYER, position,  Tile.DOOR_LEFT))
			{
				l_door = m_map.getEntity(MapController.PHYSICS_LAYER, position) as Door;

				// The push is skipped only when the door is on this row and both side cells hold
				// entity-layer entities.
				if(l_door.position.y != position.y ||
					!m_map.hasEntity(MapController.ENTITY_LAYER, position + Vector2.right) ||
					l_door.position.y == position.y - 1 || !m_map.hasEntity(MapController.ENTITY_LAYER, position + Vector2.left))
				{
					l_door.push(direction);
				}
			}
			else if(id.Equals(Entities.PLAYER) && direction.Equals(Vector2.left) && m_map.containsObject(MapController.PHYSICS_LAYER, position, Tile.DOOR_RIGHT))
			{
				l_door = m_map.getEntity(MapController.PHYSICS_LAYER, position) as Door;

				if(l_door.position.y != position.y ||
					!m_map.hasEntity(MapController.ENTITY_LAYER, position + Vector2.right) ||
					l_door.position.y == position.y - 1 || !m_map.hasEntity(MapController.ENTITY_LAYER, position + Vector2.left))
				{
					l_door.push(direction);
				}
			}
			else if(direction.Equals(Vector2.right) && m_map.containsObject(MapController.PHYSICS_LAYER, position + Vector2.right, Tile.DOOR_CLOSED))
			{
				l_door = m_map.getEntity(MapController.PHYSICS_LAYER, position + Vector2.right) as Door;
				l_door.push(direction);
			}
			else if(direction.Equals(Vector2.left) && m_map.containsObject(MapController.PHYSICS_LAYER, position + Vector2.left, Tile.DOOR_CLOSED))
			{
				l_door = m_map.getEntity(MapController.PHYSICS_LAYER, position + Vector2.left) as Door;
				l_door.push(direction);
			}
		}
	}

	protected void setRenderOrder(int p_offset)
	{
		if(m_renderer)
		{
			// Layer is clamped to 0..1, giving base 100 or 200, and the offset lowers it; e.g.
			// layer 1 with offset 3 sorts at 197.
			m_renderer.sortingOrder = (Mathf.Clamp(layer, 0, 1) + 1) * 100 - p_offset;
		}
	}

	/// <summary>
	/// Unless moving up, sets a downward direction and flags falling when the map says this cell
	/// can fall; otherwise it clears falling.
	/// </summary>
	public virtual bool fallCheck(bool p_checkForEntities = true)
	{
		if(!direction.Equals(Vector2.up))
		{
			if(m_map.canFall(position, (this is Player && active), p_checkForEntities))
			{
				direction = Vector2.down;
				if(!falling)
				{
					falling = true;
				}
				return true;
			}
		}

		falling = false;
		return false;
	}

	public virtual bool deathFallCheck()
	{
		if(!direction.Equals(Vector2.up))
		{
			if(m_map.canDeathDiveThroughEntities(position))
			{
				direction = Vector2.down;
				if(!falling)
				{
					falling = true;
				}
				return true;
			}
		}

		falling = false;
		return false;
	}

	/// <summary>
	/// Snapshot that applyMeta restores; subclasses add their own values.
	/// </summary>
	public virtual Meta getMeta()
	{
		Meta l_data = new Meta();

		l_data.id = id;
		l_data.layer = layer;
		l_data.active = active;

		l_data.position = position;
		l_data.direction = direction;
		l_data.looking = looking;

		l_data.erased = erased;

		l_data.sinkLevel = m_sinkLevel;

		return l_data;
	}

	public virtual void applyMeta(Meta p_meta)
	{
		// MIMICS EFFECT [IF THIS ACTOR WAS REMOVED FROM THIS POSITION]
		if(m_renderer.gameObject.activeSelf)
		{
			string l_name = string.Format("undo_{0}", name);

			GameObject l_ghost = new GameObject(l_name, typeof(SpriteRenderer));
			
			l_ghost.transform.position = m_renderer.transform.position;
			l_ghost.transform.localScale = transform.localScale;
			l_ghost.transform.eulerAngles = transform.eulerAngles;

			SpriteRenderer l_ghostRenderer = l_ghost.GetComponent<SpriteRenderer>();
			l_ghostRenderer.sprite = m_renderer.sprite;
			l_ghostRenderer.sortingOrder = m_renderer.sortingOrder + 1;
		
			l_ghostRenderer.DOFade(0.0f, 0.6f).OnComplete(
			() => {
				Destroy(l_ghost);
			});
		}

		bool l_activeState = active;
		bool l_oldErasedState = erased;

		id = p_meta.id;
		layer = p_meta.layer;
		active = p_meta.active;
		direction = p_meta.direction;
		looking = p_meta.looking;

		position = p_meta.position;

		erased = p_meta.erased;

		m_sinkLevel = p_meta.sinkLevel;

		if(m_sinkLevel < 0)
		{
			m_sinkLevel = 0;
		}

		// Restored sink depth is clamped to 0..MAX_SINK_LEVEL - 2, e.g. a saved 2 becomes 1 and -1
		// becomes 0.
		if(m_sinkLevel >= MAX_SINK_LEVEL - 1)
		{
			m_sinkLevel = MAX_SINK_LEVEL - 2;
		}

		if(!killedPlayer.Equals(Vector2.zero))
		{
			killedPlayer = Vector2.zero;
		}

		// Visibility is updated only if the entity was erased before the restore.
		if(l_oldErasedState)
		{
			m_renderer.gameObject.SetActive(!erased);
		}

		// Only active entities return to the map and snap to position; one that was inactive also
		// fades in from alpha 0 and gets onRevive.
		if(active)
		{
			m_map.addEntity(layer, this);
			transform.position = position;

			// REVIVED; MIMIC EFFECT ON RIVE
			if(!l_activeState)
			{
				m_renderer.color = new Color(1f, 1f, 1f, 0f); 
				m_renderer.DOFade(1f, .6f);
				onRevive();
			}
		}

		applySink();
	}

	public virtual void onRevive()
	{

	}

	public virtual void removeUnknownEntity()
	{
		m_renderer.DOFade(0.0f, 0.6f).OnComplete(
		() => {
			Destroy(gameObject);
		});
	}

	/// <summary>
	/// Removes the entity from the map and hides it but keeps the object, so applyMeta can show it
	/// again.
	/// </summary>
	public virtual void erase()
	{
		active = false;
		erased = true;
		m_renderer.gameObject.SetActive(false);
		m_map.removeEntity(layer, this);
	}

	public virtual void setRotation(int p_rotation)
	{
		transform.eulerAngles = new Vector3(0f, 0f, 90f * p_rotation);
	}

	public virtual SpriteAnimation getAnimator()
	{
		return m_animator;
	}
}

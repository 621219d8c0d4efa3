/*
 * Blade that shuttles between its own cell and the floor below, one cell per planMove, killing any
 * other character in the blade's cell. Setup measures the free cells below to size the shaft; with
 * none, the blade never moves. The map holds the guillotine at the blade's cell, and planMove and
 * applyMeta move that entry along with the blade.
 */
using System;
using DG.Tweening;
using UnityEngine;

public class Guillotine : Character
{
	public Transform m_blade;

	public SpriteRenderer m_middle;

	public Transform m_bottom;

	private bool m_falling;

	private Vector2 m_groundPosition;

	private int m_floorDistance;

	private Vector2 m_bladePosition;

	private Tweener m_bladeMoveTween;

	private Vector2 m_bladeDirection;

	private bool m_moves;

	public override void initialize(GameController p_controller, int p_layer)
	{
		base.initialize(p_controller, p_layer);
		active = true;
		id = 32;
		layer = MapController.ENTITY_LAYER;
		team = Entity.PLAYER;
		direction = Vector2.zero;
		m_bladeDirection = Vector2.down;
		setRenderOrder(0);
		m_animator.Play("idle");
		setupGuillotineBackground();
	}

	private void setupGuillotineBackground()
	{
		// Example: three free cells below place the bottom piece at y-3 and make the middle piece
		// two cells tall.
		m_floorDistance = getFloorDistance();
		if (m_floorDistance > 0)
		{
			m_bottom.localPosition = new Vector2(0f, - m_floorDistance);
			m_middle.size = new Vector2(1f, m_floorDistance - 1);
			m_moves = true;
		}
		else
		{
			m_bottom.localPosition = Vector2.zero;
			m_middle.size = Vector2.zero;
			m_moves = false;
		}
		m_groundPosition = m_bottom.position;
		m_bladePosition = position;
	}

	public override void planMove()
	{
		if (!m_moves)
		{
			return;
		}
		direction = Vector2.zero;
		m_falling = false;
		// Finishing the previous tween snaps the blade onto its target, which matters because the
		// next cell is computed from m_blade.position.
		if (m_bladeMoveTween != null && m_bladeMoveTween.IsActive())
		{
			m_bladeMoveTween.Kill(true);
		}
		m_map.removeEntity(layer, this, m_bladePosition);
		// Direction flips only at the two ends; in between, the blade keeps its last direction.
		if (Mathf.Abs(m_bladePosition.y - position.y) < float.Epsilon)
		{
			m_bladeDirection = Vector2.down;
		}
		else if (Mathf.Abs(m_bladePosition.y - m_groundPosition.y) < float.Epsilon)
		{
			m_bladeDirection = Vector2.up;
		}
		Entity entity = m_map.getEntity(MapController.ENTITY_LAYER, m_bladePosition + m_bladeDirection);
		// Rising into the player lifts him: his direction is set to up, and his planMove and two
		// moves run at once.
		if (entity != null && (entity.id & Entities.PLAYER) != 0 && m_bladeDirection.Equals(Vector2.up))
		{
			entity.direction = m_bladeDirection;
			entity.planMove();
			entity.move();
			entity.move();
		}
		m_bladePosition = m_blade.position + (Vector3)m_bladeDirection;
		m_bladeMoveTween = m_blade.DOMove(m_bladePosition, 0.1f);
		m_map.addEntity(layer, this, m_bladePosition);
	}

	/// <summary>
	/// Left empty because the blade is animated by its own tween in planMove.
	/// </summary>
	public override void move()
	{
	}

	public override void checkCollision(bool init = false)
	{
		Entity entity = m_map.getEntity(MapController.ENTITY_LAYER, m_bladePosition);
		if (entity != null && entity is Character && entity != this)
		{
			entity.death();
		}
	}

	private int getFloorDistance()
	{
		bool blocked = false;
		Vector2 cell = position;
		int distance = 0;
		while (!blocked)
		{
			// Stops at row 0; each empty cell below, down to the first tile or entity, adds one.
			if (cell.y <= 0f)
			{
				break;
			}
			cell += Vector2.down;
			Entity entity = m_map.getEntity(MapController.ENTITY_LAYER, cell);
			Entity tile = m_map.getEntity(MapController.PHYSICS_LAYER, cell);
			if (tile == null && entity == null)
			{
				distance++;
			}
			else
			{
				blocked = true;
			}
		}
		return distance;
	}

	public override Meta getMeta()
	{
		// Finishes any running tween so the blade sits on the cell being saved.
		if (m_bladeMoveTween != null && m_bladeMoveTween.IsActive())
		{
			m_bladeMoveTween.Kill(true);
		}
		Meta meta = base.getMeta();
		meta.values.Add("bladePos", m_bladePosition);
		return meta;
	}

	public override void applyMeta(Meta p_meta)
	{
		base.applyMeta(p_meta);
		if (m_bladeMoveTween != null && m_bladeMoveTween.IsActive())
		{
			m_bladeMoveTween.Kill(true);
		}
		m_map.removeEntity(layer, this, m_bladePosition);
		m_bladePosition = (Vector2)p_meta.values["bladePos"];
		m_blade.position = m_bladePosition;
		m_map.addEntity(layer, this, m_bladePosition);
	}
}

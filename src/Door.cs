/*
 * Door that is closed or open toward the left or right, and changes state when pushed from the
 * side. setDoor maps the open direction to an id, a facing and an animation. p_init picks the
 * static clip, so restored doors appear without animating. push chooses the new state and plays a
 * sound scaled by distance from the player. The open direction is saved in meta data and read back
 * when meta is applied.
 */
using UnityEngine;
using System;
using DG.Tweening;

public class Door : Entity
{
	private Vector2 m_open;

	public override void initialize(GameController p_controller, int p_layer)
	{
		base.initialize(p_controller, p_layer);

		team = Entity.PLAYER;

		setRenderOrder(5);

		// TRY TO OCUPPY FIRST BLOCK ONLY
		m_map.addEntity(layer, this, position + Vector2.down);
	}
	
	public void setDoor(Vector2 p_open, bool p_init = false)
	{
		m_open = p_open;

		// Both open states share one clip; the negative x scale mirrors it for the left case.
		if(m_open.Equals(Vector2.left))
		{
			id = Entities.DOOR_RIGHT;
			transform.localScale = new Vector3(-1f, 1f, 1f);
			if(p_init)
			{
				m_animator.Play("DOOR_OPEN_RIGHT_STATIC");
			}
			else
			{
				m_animator.Play("DOOR_OPEN_RIGHT");
			}
		}
		else if(m_open.Equals(Vector2.right))
		{
			id = Entities.DOOR_LEFT;
			transform.localScale = new Vector3(1f, 1f, 1f);
			if(p_init)
			{
				m_animator.Play("DOOR_OPEN_RIGHT_STATIC");
			}
			else
			{
				m_animator.Play("DOOR_OPEN_RIGHT");
			}
		}
		else
		{
			id = Entities.DOOR_CLOSED;
			if(p_init)
			{
				m_animator.Play("DOOR_CLOSED_STATIC");
			}
			else
			{
				m_animator.Play("DOOR_CLOSED");
			}
		}
	}

	/// <summary>
	/// A push against the open side closes the door, and a closed door opens toward the push.
	/// Example: open left and pushed right becomes closed. Other pairs change nothing.
	/// </summary>
	public void push(Vector2 p_push)
	{
		if(m_open.Equals(Vector2.left) && p_push.Equals(Vector2.right))
		{
			setDoor(Vector2.zero);
			AudioManager.Instance.playDistanceSound("Door/Close", m_controller.player.position, position);
		}
		else if(m_open.Equals(Vector2.right) && p_push.Equals(Vector2.left))
		{
			setDoor(Vector2.zero);
			AudioManager.Instance.playDistanceSound("Door/Close", m_controller.player.position, position);
		}
		else if(m_open.Equals(Vector2.zero))
		{
			if(p_push.Equals(Vector2.left))
			{
				setDoor(Vector2.left);
				AudioManager.Instance.playDistanceSound("Door/Open", m_controller.player.position, position);
			}
			else if(p_push.Equals(Vector2.right))
			{
				setDoor(Vector2.right);
				AudioManager.Instance.playDistanceSound("Door/Open", m_controller.player.position, position);
			}
		}
	}

	public override Meta getMeta()
	{
		Meta l_meta = base.getMeta();
		l_meta.values.Add("open", m_open);
		return l_meta;
	}

	public override void applyMeta(Meta p_meta)
	{
		base.applyMeta(p_meta);

		// TRY TO OCUPPY FIRST BLOCK ONLY
		m_map.addEntity(layer, this, position + Vector2.down);
		setDoor((Vector2)p_meta.values["open"], true);
	}
}

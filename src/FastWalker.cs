/*
 * Enemy that covers two tiles per turn and drags a trail of fading ghost sprites behind it.
 * checkCollision snapshots position and facing and resets a step counter. planMove then runs once
 * per tile, with a collision check between the tiles. move picks its speed from the tiles covered
 * since the snapshot, and render faces the sprite by the snapshot instead of the live facing.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class FastWalker : Character
{
	[SerializeField]
	private List<Transform> m_ghosts;

	private Vector2 previousPosition;

	private Vector2 previousLooking;

	/// <summary>
	/// Counts planMove calls since the last checkCollision; a value of 1 marks the second tile of a
	/// turn.
	/// </summary>
	private int steps;

	public override void initialize(GameController p_controller, int p_layer)
	{
		base.initialize(p_controller, p_layer);
		id = 16;
		falls = true;
		patrolling = true;
		team = Entity.ENEMY;
		m_renderer.sortingOrder = 204;
		doubleMove = true;
		m_reverseFlip = true;
		Vector3 localScale = base.transform.localScale;
		direction = looking = (localScale.x == 1f ? Vector2.right : Vector2.left);
		previousLooking = looking;
		previousPosition = position;
		setupGhosts();
	}

	private void setupGhosts()
	{
		float alpha = 1f;
		// Alphas fall evenly toward zero: with three ghosts the step is 1/4, giving 0.75, 0.5 and
		// 0.25, and sorting orders 203, 202 and 201 keep them behind the walker's 204.
		float alphaStep = alpha / (float)(m_ghosts.Count + 1);
		for (int i = 0; i < m_ghosts.Count; i++)
		{
			Transform ghost = m_ghosts[i];
			SpriteRenderer ghostRenderer = ghost.GetComponent<SpriteRenderer>();
			alpha -= alphaStep;
			ghostRenderer.color = new Color(1f, 1f, 1f, alpha);
			ghostRenderer.sortingOrder = 203 - i;
			// Reparented to the walker's parent so they stay put when the walker moves; animate
			// places them by hand.
			ghost.SetParent(base.transform.parent);
		}
	}

	public override void checkCollision(bool init = false)
	{
		base.checkCollision(init);
		previousPosition = position;
		previousLooking = looking;
		steps = 0;
	}

	public override void planMove()
	{
		if (steps == 1)
		{
			// While it can fall, the second tile is skipped and steps stays at 1.
			if (falls && m_map.canFall(position))
			{
				return;
			}
			// It turned around without moving, so it takes the new facing now and render flips at
			// once.
			if (previousPosition.x == position.x && previousLooking != looking)
			{
				previousLooking = looking;
			}
			// Calls the base version, so the snapshot and the counter are not reset mid-turn.
			base.checkCollision();
			if (!active)
			{
				return;
			}
		}
		killPatrol();
		steps++;
	}

	public override void move()
	{
		int tilesMoved = Mathf.Abs((int)position.x - (int)previousPosition.x);
		// A two-tile turn takes as many calls as a one-tile turn: 2 tiles at 2/3 per call and 1
		// tile at 1/3 per call both need three calls.
		if (tilesMoved == 2)
		{
			base.transform.position = Vector3.MoveTowards(base.transform.position, m_targetPoint, 0.6666667f);
		}
		else
		{
			base.transform.position = Vector3.MoveTowards(base.transform.position, m_targetPoint, 0.33333334f);
		}
	}

	public override void death()
	{
		base.death();
		for (int i = 0; i < m_ghosts.Count; i++)
		{
			m_ghosts[i].gameObject.SetActive(false);
		}
		m_animator.Play("DEATH");
		SingletonBehaviour<AudioManager>.Instance.playDistanceSound("Werewolf/Death", m_controller.player.position, position, 5);
	}

	public override void animate()
	{
		if (!active)
		{
			return;
		}
		Transform ghost = null;
		Transform leader = null;
		// Runs from the tail forward so each ghost copies its leader before the leader moves,
		// which makes ghost i lag i+1 calls behind the walker.
		for (int i = m_ghosts.Count - 1; i > 0; i--)
		{
			ghost = m_ghosts[i];
			leader = m_ghosts[i - 1];
			ghost.position = leader.position;
			ghost.localScale = leader.localScale;
			SpriteAnimation ghostAnimation = ghost.GetComponent<SpriteAnimation>();
			SpriteAnimation leaderAnimation = leader.GetComponent<SpriteAnimation>();
			if (!ghostAnimation.currentAnimationName.Equals(leaderAnimation.currentAnimationName))
			{
				if (!ghostAnimation.gameObject.activeSelf)
				{
					ghostAnimation.gameObject.SetActive(true);
				}
				ghostAnimation.Play(leaderAnimation.currentAnimationName);
			}
		}
		ghost = m_ghosts[0];
		// The first ghost follows the walker's first child, takes the walker's scale and mirrors
		// the walker's animator.
		leader = base.transform.GetChild(0);
		ghost.position = leader.position;
		ghost.localScale = base.transform.localScale;
		SpriteAnimation firstGhostAnimation = ghost.GetComponent<SpriteAnimation>();
		if (!firstGhostAnimation.currentAnimationName.Equals(m_animator.currentAnimationName))
		{
			if (!firstGhostAnimation.gameObject.activeSelf)
			{
				firstGhostAnimation.gameObject.SetActive(true);
			}
			firstGhostAnimation.Play(m_animator.currentAnimationName);
		}
		if (deathDiving)
		{
			if (!m_animator.currentAnimationName.Equals("DEATH_DIVE"))
			{
				m_animator.Play("DEATH_DIVE");
			}
		}
		else if (!m_map.grounded(position))
		{
			if (!m_animator.currentAnimationName.Equals("FALL"))
			{
				m_animator.Play("FALL");
			}
		}
		else if (m_stateController.current.Equals(GameStateDefinition.ENEMY_MOVE))
		{
			if (!m_animator.currentAnimationName.Equals("MOVE"))
			{
				m_animator.Play("MOVE");
			}
		}
		else if (!m_animator.currentAnimationName.Equals("IDLE"))
		{
			m_animator.Play("IDLE");
		}
	}

	public override void render()
	{
		// Uses previousLooking, so a change of facing shows only once checkCollision or an
		// on-the-spot turn has updated it.
		if (previousLooking.Equals(Vector2.right))
		{
			base.transform.localScale = ((!m_reverseFlip) ? Vector3.one : new Vector3(-1f, 1f, 1f));
		}
		else if (previousLooking.Equals(Vector2.left))
		{
			base.transform.localScale = ((!m_reverseFlip) ? new Vector3(-1f, 1f, 1f) : Vector3.one);
		}
		if (!killedPlayer.Equals(Vector2.zero))
		{
			killedPlayerOffset();
		}
	}
}

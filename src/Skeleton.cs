/*
 * Enemy that patrols, falls and kills a player directly ahead. When killed, it leaves the map and
 * throws its head to a computed landing cell. It then stays out of play for DEAD_DELAY planned
 * turns. After that it rejoins headless and walks while chasing its head, unable to kill and kept
 * out of the entity layer. It reattaches the head once checkCollision finds the head within 0.6
 * units.
 */
using UnityEngine;
using DG.Tweening;
using System;

public class Skeleton : Character
{

	public const int DEAD_DELAY = 2;
	int m_deadCount;
	public Transform m_skeletonHead;
	bool m_chaseHead = false;
	Sequence m_skeletonHeadJump;

	public override void initialize(GameController p_controller, int p_layer) {
		base.initialize(p_controller, p_layer);
		falls = true;
		patrolling = true;
		team = Entity.ENEMY;
		setRenderOrder(4);
		m_reverseFlip = true;
		// Facing comes from the horizontal scale: exactly 1 faces right, anything else faces left.
		looking = (transform.localScale.x == 1f)?Vector2.right:Vector2.left;
		id = 8192;
		m_skeletonHead.gameObject.SetActive(false);
		m_animator.Play("idle");
		m_chaseHead = false;
	}

	public override bool canKillPlayer() {
		return !m_chaseHead;
	}
		
	public override void planMove() {

		//Skeleton Revive section
		if(m_deadCount > 0) {
			// While dead, each planMove counts down. At zero, the skeleton rejoins the entity
			// layer only if its cell is free; otherwise the count returns to 1 and it retries next
			// turn.
			m_deadCount--;
			if(m_deadCount <= 0) {
				if(m_map.hasEntity(layer, position)) {
					m_deadCount++;
				} else {
					m_map.addEntity(layer, this);
					m_animator.Play("idle-nohead");
				}
			}

			// No move is planned on any turn spent dead, including the turn it revives.
			return;
		}

		killPatrol();
	}

	public override void killPatrol() {
		if(deathDiving) {
			deathDive();
			return;
		}
		if(m_chaseHead) {
			Debug.Log("is kill patrol");
		}
		// A falling skeleton only plans its fall this turn and does not attack.
		if(falls && fallCheck(true)) {
			base.planMove();
			return;
		} else {
			//Check if any player entity is in our looking direction, if so, the skeleton attacks
			Entity entityAhead = m_map.getEntity(MapController.ENTITY_LAYER, position + looking);
			// A character in the entity layer one cell ahead is killed before any move is tried.
			if(entityAhead != null && ((entityAhead.id & Entities.PLAYER) != 0) && canKillPlayer()) {
				setKilledPlayer();
				m_controller.player.hit();
				direction = Vector2.zero;
				return;
			} else if(!canKillPlayer() && entityAhead != null && ((entityAhead.id & Entities.PLAYER) != 0)) {
				// While chasing its head it cannot kill, so a player ahead does not stop it and it
				// keeps heading that way.
				direction = looking;
			} else if(m_map.canMove(this, looking)) {
				direction = looking;
			} else {
				// When blocked with no player ahead, it stands still this turn and turns around
				// for later turns.
				direction = Vector2.zero;

				looking = looking.Equals(Vector2.right)?Vector2.left:Vector2.right;
			}

			base.planMove();
		}
	}

	/// <summary>
	/// While chasing, the skeleton never moves itself in the map layer. It only removes itself if
	/// it occupies its cell, then updates its position, so entity-layer lookups do not find it.
	/// </summary>
	public override void step(Vector2 p_direction) {
		if(!m_chaseHead) {
			m_map.move(layer, this, p_direction);
		} else {
			Entity occupant = m_map.getEntity(layer, position);
			if(occupant == this) {
				m_map.removeEntity(layer, this);
			}
		}
		position += p_direction;
		m_targetPoint = position;
	}

	public override void move() {
		if(m_deadCount <= 0) {
			base.move();
		}
	}

	/// <summary>
	/// Repeats the removal on every frame, so a head-chasing skeleton that planMove re-added on
	/// revival is dropped from the entity layer again.
	/// </summary>
	public void Update() {
		if(m_chaseHead && m_map.getEntity(layer, position) == this) {
			m_map.removeEntity(layer, this);
		}
	}

	public override void checkCollision(bool init=false) {
		// Pickup needs the skeleton to be alive again and within 0.6 units of the head's
		// transform. The head is reparented and hidden, and the pickup animation hands back to
		// idle when it finishes.
		if(m_chaseHead && m_deadCount <= 0 && Vector2.Distance(position, m_skeletonHead.position) < 0.6f) {
			m_chaseHead = false;
			m_skeletonHead.SetParent(transform);
			m_skeletonHead.gameObject.SetActive(false);
			m_animator.PlayWithCallBack("pickup-head", (spAnim, spData)=>{
				m_animator.Play("idle");
			});
			//Head collect animation
		}
		// Normal collisions are skipped while dead.
		if(m_deadCount <= 0) {
			base.checkCollision(init);
		}
	}

	public override void death() {
		// Hits while chasing the head are ignored, so it cannot be killed again before
		// reattaching.
		if(m_chaseHead) {
			return;
		}
		deathDiving = false;
		m_map.removeEntity(layer, this);
		m_deadCount = DEAD_DELAY;
		direction = Vector2.zero;
		Vector2 fallPoint = getSkeletonHeadFallPoint();
		m_skeletonHead.SetParent(null);
		m_skeletonHead.gameObject.SetActive(true);
		// The head takes one DOTween jump of power 0.5, lasting 0.5 seconds, to the fall point.
		m_skeletonHeadJump = m_skeletonHead.DOJump(fallPoint, 0.5f, 1, 0.5f);
		SingletonBehaviour<AudioManager>.Instance.play("skeleton-hit");
		m_animator.Play("idle-nohead");
		m_chaseHead = true;
	}

	Vector2 getSkeletonHeadFallPoint() {
		bool breakX = false;
		bool breakY = false;
		Vector2 testPoint = position;
		float x = 0f;
		float y = 0f;
		int potentialFall = 0;
		// The head flies away from the player: right when the player is left of the skeleton,
		// otherwise left.
		m_hitSide = (Player.instance.position.x < position.x)? Vector2.right:Vector2.left;
		// Steps one cell at a time and stops at an edge column, at the cell before the first
		// physics entity, or at the second empty cell crossed. Example: from x=5 heading right
		// with cells 6 and 7 empty, x becomes 7; with a wall at 6, x stays 5.
		while(!breakX) {
			testPoint += m_hitSide;
			if(testPoint.x <= 0) {
				x = 0;
				breakX = true;
				break;
			} else if(testPoint.x >= m_map.level.width - 1) {
				x = m_map.level.width - 1;
				breakX = true;
				break;
			}
			Entity testEntity = m_map.getEntity(MapController.PHYSICS_LAYER, testPoint);
			if(testEntity == null) {
				potentialFall++;
			} else {
				x = testPoint.x - m_hitSide.x;
				breakX = true;
			}
			if(potentialFall == 2) { //If all there has been a potential fall (more than 1) we don't jump
				x = testPoint.x; //So that it will gravitate to nearest square on y axis
				breakX = true;
			}
		}
		testPoint.x = x;
		// Drops from the skeleton's row, one row at a time, and lands one row above the first
		// physics entity found; passing below row 0 sets y to -1.
		while(!breakY) {
			testPoint += Vector2.down;
			if(testPoint.y < 0) {
				y = -1f;
				breakY = true;
			}
			Entity testEntity = m_map.getEntity(MapController.PHYSICS_LAYER, testPoint);
			if(testEntity != null) {
				y = testPoint.y + 1f;
				breakY = true;
			}
		}

		return new Vector2(x, y);
	}
}

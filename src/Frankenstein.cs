/*
 * Two-cell-tall enemy that patrols and, when the player comes near, runs a charge, shock and
 * cooldown cycle over successive turns. planMove drives the cycle through three flags.
 * checkCollision can also start a charge, and it handles water and stake missiles. A hit stuns it
 * for two turns and knocks it back. Its upper cell is registered on the map separately, so every
 * move removes and re-adds that cell around the map move. Its death completes the level.
 */
using DG.Tweening;
using UnityEngine;

public class Frankenstein : Character
{
	/// <summary>
	/// Number of turns skipped after a hit: hit sets m_stunCount to 0, and planMove counts it back
	/// up to this value.
	/// </summary>
	public const int STUN_TIME = 2;

	public const int SHOCK_DELAY = 3;

	public Transform m_electricEffect;

	public FlashWhiteEffect m_flashWhiteEffect;

	public AudioSource m_audioSource;

	private int m_stunCount;

	private int m_shockCount;

	private bool m_isCharging;

	private bool m_isShocking;

	private bool m_isCoolDown;

	private Transform m_currentEffect;

	public override void initialize(GameController p_controller, int p_layer)
	{
		base.initialize(p_controller, p_layer);
		id = 16384;
		falls = true;
		patrolling = true;
		team = Entity.ENEMY;
		setRenderOrder(4);
		looking = ((!(Mathf.Abs(base.transform.localScale.x - 1f) < float.Epsilon)) ? Vector2.left : Vector2.right);
		m_reverseFlip = true;
		m_animator.Play("idle");
		// Registers the upper cell as well, so the map sees the body in both cells.
		m_map.addEntity(layer, this, position + Vector2.up);
		m_stunCount = STUN_TIME;
		m_shockCount = 0;
		m_isCharging = false;
		m_isShocking = false;
	}

	public override void planMove()
	{
		if (fallCheck())
		{
			killPatrol();
		}
		else
		{
			// After a hit it skips turns: the counts 0→1 and 1→2 return early, so it acts again on
			// the third planMove.
			if (m_stunCount < STUN_TIME)
			{
				m_stunCount++;
				return;
			}
			// Rest turn after a shock. It clears all three flags, so any charge begun since the
			// shock ended is dropped too.
			if (m_isCoolDown)
			{
				m_isShocking = false;
				m_isCharging = false;
				m_isCoolDown = false;
				return;
			}
			if (m_isShocking)
			{
				m_isShocking = false;
				m_isCharging = false;
				m_isCoolDown = true;
				stopElectricShock();
				return;
			}
			// A charge lasts one turn, and the shock follows on the next planMove.
			if (m_isCharging)
			{
				m_isCharging = false;
				m_isShocking = true;
				doElectricShock();
				return;
			}
			if (isPlayerInDangerZone())
			{
				m_isCharging = true;
				m_isShocking = false;
				startCharge();
				return;
			}
			killPatrol();
		}
	}

	public override void setKilledPlayer()
	{
		if (m_controller.player.position.x > position.x)
		{
			killedPlayer = looking = Vector2.right;
		}
		else
		{
			killedPlayer = looking = Vector2.left;
		}
	}

	public override void step(Vector2 p_direction)
	{
		// A stake in the next cell at feet or head height blocks the step: the missile is
		// destroyed and the enemy is knocked back the way the stake flew.
		Missile missile = m_map.getEntity(MapController.PLAYER_MISSILE_LAYER, position + p_direction) as Missile;
		if (null != missile)
		{
			missile.death();
			m_hitSide = missile.looking;
			SingletonBehaviour<AudioManager>.Instance.playDistanceSound("Stake/Hit", m_controller.player.position, position);
			SingletonBehaviour<AudioManager>.Instance.playDistanceSound("frankHit", m_controller.player.position, position, 2);
			hit();
			return;
		}
		missile = m_map.getEntity(MapController.PLAYER_MISSILE_LAYER, position + Vector2.up + p_direction) as Missile;
		if (null != missile)
		{
			missile.death();
			m_hitSide = missile.looking;
			SingletonBehaviour<AudioManager>.Instance.playDistanceSound("Stake/Hit", m_controller.player.position, position);
			SingletonBehaviour<AudioManager>.Instance.playDistanceSound("frankHit", m_controller.player.position, position, 2);
			hit();
			return;
		}
		// The upper cell is moved by hand around the map move, which keeps both cells registered.
		m_map.removeEntity(layer, this, position + Vector2.up);
		m_map.move(layer, this, p_direction);
		position += p_direction;
		m_map.addEntity(layer, this, position + Vector2.up);
		m_targetPoint = position;
	}

	public override void checkCollision(bool init = false)
	{
		if (!active)
		{
			return;
		}
		// No water, danger or missile checks run while charging or shocking, so stakes are not
		// consumed here.
		if (m_isCharging || m_isShocking)
		{
			return;
		}
		if (isInWater())
		{
			death();
			return;
		}
		// A charge can start here too, when the player steps into range between planMove calls.
		if (isPlayerInDangerZone())
		{
			m_isCharging = true;
			m_isShocking = false;
			startCharge();
			return;
		}
		Missile missile = m_map.getEntity(MapController.PLAYER_MISSILE_LAYER, position) as Missile;
		if (null != missile)
		{
			missile.death();
			m_hitSide = missile.looking;
			// When indestructible, it still destroys the stake but takes no hit.
			if (!indestructible)
			{
				SingletonBehaviour<AudioManager>.Instance.playDistanceSound("Stake/Hit", m_controller.player.position, position);
				SingletonBehaviour<AudioManager>.Instance.playDistanceSound("frankHit", m_controller.player.position, position, 2);
				hit();
			}
		}
		// The head cell is checked separately, so stakes in both cells each land a hit.
		missile = m_map.getEntity(MapController.PLAYER_MISSILE_LAYER, position + Vector2.up) as Missile;
		if (null != missile)
		{
			missile.death();
			m_hitSide = missile.looking;
			if (!indestructible)
			{
				SingletonBehaviour<AudioManager>.Instance.playDistanceSound("Stake/Hit", m_controller.player.position, position);
				SingletonBehaviour<AudioManager>.Instance.playDistanceSound("frankHit", m_controller.player.position, position, 2);
				hit();
			}
		}
	}

	public override void hit()
	{
		// Restarts the stun countdown. It then pushes the body one cell along m_hitSide if the map
		// allows, tweened with an overshoot ease; if blocked, it is only stunned.
		m_stunCount = 0;
		m_flashWhiteEffect.flash();
		if (m_map.canMove(this, m_hitSide))
		{
			m_map.removeEntity(layer, this, position + Vector2.up);
			m_map.move(layer, this, m_hitSide);
			position += m_hitSide;
			m_map.addEntity(layer, this, position + Vector2.up);
			m_targetPoint = position;
			base.transform.DOMove(m_targetPoint, 0.25f).SetEase(Ease.OutBack);
		}
	}

	public override void death()
	{
		base.death();
		m_animator.Play("death");
		SingletonBehaviour<AudioManager>.Instance.play("frank/fall-into-water", 5);
		SingletonBehaviour<AudioManager>.Instance.play("frank/death", 4);
		// The electric effect sits half a unit up as a child. The body then shifts half a unit
		// left and sinks one unit over a second, and the level completes after two seconds.
		m_currentEffect = Object.Instantiate(m_electricEffect, m_renderer.transform.position, Quaternion.identity);
		m_currentEffect.SetParent(base.transform);
		m_currentEffect.localScale = Vector3.one;
		m_currentEffect.localPosition = new Vector2(0f, 0.5f);
		base.transform.localPosition -= Vector3.right * 0.5f;
		base.transform.DOMove(base.transform.position + Vector3.down, 1f);
		DOVirtual.DelayedCall(2f, delegate
		{
			m_controller.levelComplete();
		});
	}

	public void startCharge()
	{
		m_animator.PlayWithCallBack("shock-prep", delegate
		{
			m_animator.Play("charge");
		});
	}

	public void doElectricShock()
	{
		if (SingletonBehaviour<AudioManager>.Instance.isPlayingSound())
		{
			m_audioSource.Play();
		}
		m_animator.Play("shock");
		m_currentEffect = Object.Instantiate(m_electricEffect, m_renderer.transform.position, Quaternion.identity);
		m_currentEffect.SetParent(base.transform);
		m_currentEffect.localScale = Vector3.one;
		m_currentEffect.localPosition = new Vector2(0f, 0.5f);
		// The zone is tested again when the shock fires, so a player who left during the charge is
		// spared.
		if (isPlayerInDangerZone())
		{
			Player.instance.hit();
		}
	}

	public void stopElectricShock()
	{
		m_isCoolDown = true;
		m_isCharging = false;
		if (SingletonBehaviour<AudioManager>.Instance.isPlayingSound())
		{
			m_audioSource.Stop();
		}
		m_animator.PlayWithCallBack("transition-idle", delegate
		{
			m_animator.Play("idle");
		});
		// The bool cast is Unity's destroyed-object check, so an effect that is already gone is
		// skipped.
		if ((bool)m_currentEffect)
		{
			Object.Destroy(m_currentEffect.gameObject);
		}
	}

	private bool isInWater()
	{
		if (!m_map.grounded(position))
		{
			return false;
		}
		Entity entity = m_map.getEntity(MapController.PHYSICS_LAYER, position);
		// Counts as in water only when grounded on a cell whose physics entity carries the hole
		// bit.
		return entity != null && (entity.id & Entity.ID_HOLE) != 0;
	}

	private bool isPlayerInDangerZone()
	{
		// Tests eight cells around the two-cell body: left, centre and right in the row above the
		// head, left and right at head and at feet height, and the cell below. The body's own two
		// cells are not tested, and every cell is checked with no early exit.
		bool inDanger = false;
		Vector2 twoAbove = position + Vector2.up * 2f;
		Vector2 twoAboveRight = twoAbove + Vector2.right;
		Vector2 twoAboveLeft = twoAbove + Vector2.left;
		Vector2 upperCell = position + Vector2.up;
		Vector2 upperRight = upperCell + Vector2.right;
		Vector2 upperLeft = upperCell + Vector2.left;
		Vector2 below = position + Vector2.down;
		Vector2 feetRight = position + Vector2.right;
		Vector2 feetLeft = position + Vector2.left;
		Entity entity = null;
		entity = m_map.getEntity(MapController.ENTITY_LAYER, twoAbove);
		if (entity != null && (entity.id & Entities.PLAYER) != 0)
		{
			inDanger = true;
		}
		entity = m_map.getEntity(MapController.ENTITY_LAYER, twoAboveRight);
		if (entity != null && (entity.id & Entities.PLAYER) != 0)
		{
			inDanger = true;
		}
		entity = m_map.getEntity(MapController.ENTITY_LAYER, twoAboveLeft);
		if (entity != null && (entity.id & Entities.PLAYER) != 0)
		{
			inDanger = true;
		}
		entity = m_map.getEntity(MapController.ENTITY_LAYER, upperRight);
		if (entity != null && (entity.id & Entities.PLAYER) != 0)
		{
			inDanger = true;
		}
		entity = m_map.getEntity(MapController.ENTITY_LAYER, upperLeft);
		if (entity != null && (entity.id & Entities.PLAYER) != 0)
		{
			inDanger = true;
		}
		entity = m_map.getEntity(MapController.ENTITY_LAYER, below);
		if (entity != null && (entity.id & Entities.PLAYER) != 0)
		{
			inDanger = true;
		}
		entity = m_map.getEntity(MapController.ENTITY_LAYER, feetRight);
		if (entity != null && (entity.id & Entities.PLAYER) != 0)
		{
			inDanger = true;
		}
		entity = m_map.getEntity(MapController.ENTITY_LAYER, feetLeft);
		if (entity != null && (entity.id & Entities.PLAYER) != 0)
		{
			inDanger = true;
		}
		return inDanger;
	}
}

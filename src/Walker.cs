/*
 * Patrolling enemy that falls and delegates each turn's planning to killPatrol. render picks one
 * animation by priority: death dive, then falling when not grounded, walking during the enemy move
 * state, otherwise idle. Dying plays the death animation and adds a vampire kill, which onRevive
 * removes again.
 */
using UnityEngine;

public class Walker : Character {

	public override void initialize(GameController p_controller, int p_layer) {
		base.initialize(p_controller, p_layer);
		id = Entities.PATROLLER;
		falls = true;
		patrolling = true;
		team = Entity.ENEMY;
		setRenderOrder(4);
		looking = (transform.localScale.x == 1f)?Vector2.right:Vector2.left;
        m_reverseFlip = true;
	}

	public override void planMove() {
		killPatrol();
	}

	public override void render() {
		if(!active) {
			return;
		}
		if(deathDiving) {
			// Each branch plays its animation only when it is not already current, so repeated
			// renders do not restart it.
			if(!m_animator.currentAnimationName.Equals("DEATH_DIVE")) {
				m_animator.Play("DEATH_DIVE");
			}
		} else if(!m_map.grounded(position, false, true)) {
            if(!m_animator.currentAnimationName.Equals("FALL")) {
                m_animator.Play("FALL");
            }
        } else if(m_stateController.current == GameStateDefinition.ENEMY_MOVE) {
            if(!m_animator.currentAnimationName.Equals("WALK")) {
                m_animator.Play("WALK");
            }
        } else {
            if(m_map.canFall(position, false, true)) {
                if(!m_animator.currentAnimationName.Equals("IDLE")) {
					m_animator.Play("IDLE");
				}
            } else {
                if(!m_animator.currentAnimationName.Equals("IDLE")) {
					m_animator.Play("IDLE");
				}
            }
            
        }

        base.render();

	}

	public override void death() {
		base.death();
		// Sorting order 2000 draws the dead walker in front of anything with a lower order.
		m_renderer.sortingOrder = 2000;
        m_animator.Play("DEATH");
        m_controller.addVampireKill();
        SingletonBehaviour<AudioManager>.Instance.playDistanceSound("Vampire/Death", m_controller.player.position, position, 2, 1f);
	}

	public override void onRevive() {
		m_controller.removeVampireKill();
	}
}

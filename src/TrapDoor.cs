/*
 * Trap door in the physics layer, driven by a linked switch. setSwitch must run before
 * checkCollision, which reads the switch's openWithStakes. A player-driven door is open while any
 * entity occupies the switch cell in the entity layer and closes when the cell empties. A
 * stake-driven door opens once a stake is on the switch cell. Opening changes id from 0x20 to
 * 0x40, and closing changes it back. The open flag is kept through getMeta and applyMeta.
 */
using UnityEngine;

public class TrapDoor : Entity
{
    TrapDoorSwitch m_switch;
    Vector2 m_switchPos;
    SpriteAnimation m_switchAnimator;
    bool m_open;

    public override void initialize(GameController p_controller, int p_layer) {
        base.initialize(p_controller, p_layer);
        id = 0x20;
        layer = MapController.PHYSICS_LAYER;
        setRenderOrder(6);
    }

    public void setSwitch(Vector2 p_pos, SpriteAnimation p_animator, TrapDoorSwitch p_switch) {
        m_switchPos = p_pos;
        m_switchAnimator = p_animator;
        m_switch = p_switch;
    }

    public override void checkCollision(bool init=false) {
        // Switches opened by stakes look at the stake layer; the rest look at the entity layer.
        if(m_switch.openWithStakes) {
            checkCollisionWithStake();
        } else {
            checkCollisionWithPlayer();
        }
    }

    public void checkCollisionWithPlayer() {
        Entity entity = m_map.getEntity(MapController.ENTITY_LAYER, m_switchPos);
        if(null != entity) {
            // The m_open guard plays animations and sounds only when the state changes, not on
            // every collision check.
            if(!m_open) {
                m_open = true;
                id = 0x40;
                m_animator.Play("OPEN");
                m_switchAnimator.Play("OPEN");
                // Switch and door sounds are played relative to the player's position.
                SingletonBehaviour<AudioManager>.Instance.playDistanceSound("Gameplay/Switch", m_controller.player.position, this.position, 3, 1f);
                SingletonBehaviour<AudioManager>.Instance.playDistanceSound("Gameplay/TrapDoor", m_controller.player.position, this.position, 3, 1f);
            }
        } else {
            if(m_open) {
                m_open = false;
                id = 0x20;
                m_animator.Play("CLOSE");
                m_switchAnimator.Play("CLOSE");
                SingletonBehaviour<AudioManager>.Instance.playDistanceSound("Gameplay/Switch", m_controller.player.position, this.position, 3, 1f);
                SingletonBehaviour<AudioManager>.Instance.playDistanceSound("Gameplay/TrapDoor", m_controller.player.position, this.position, 3, 1f);
            }
        }
    }

    public void checkCollisionWithStake() {
        Entity stake = m_map.getEntity(MapController.PLAYER_MISSILE_LAYER, m_switchPos);
        // This path has no closing branch; a stake leaving the switch cell does not shut the door.
        if(null != stake) {
            if(!m_open) {
                m_open = true;
                id = 0x40;
                m_animator.Play("OPEN");
                m_switchAnimator.Play("OPEN");
                SingletonBehaviour<AudioManager>.Instance.playDistanceSound("Gameplay/Switch", m_controller.player.position, this.position, 3, 1f);
                SingletonBehaviour<AudioManager>.Instance.playDistanceSound("Gameplay/TrapDoor", m_controller.player.position, this.position, 3, 1f);
            }
        }
    }

    /// <summary>
    /// Restoring skips any animation that is already current, so a restore that leaves the door
    /// unchanged does not restart it.
    /// </summary>
    public override void applyMeta(Meta p_meta) {
        base.applyMeta(p_meta);
        m_open = (bool)p_meta.values["open"];
        if(m_open) {
           if(!m_animator.currentAnimationName.Equals("OPEN")) m_animator.Play("OPEN");
           if(!m_switchAnimator.currentAnimationName.Equals("OPEN")) m_switchAnimator.Play("OPEN"); 
        } else {
            if(!m_animator.currentAnimationName.Equals("CLOSE")) m_animator.Play("CLOSE");
            if(!m_switchAnimator.currentAnimationName.Equals("CLOSE")) m_switchAnimator.Play("CLOSE");
        }
    }

    public override Meta getMeta() {
        Meta retMeta = base.getMeta();
        retMeta.values.Add("open", m_open);

        return retMeta;
    }
}

/*
 * Physics-layer spawner. A player-flagged entity on its cell opens it. Later collision checks
 * create a walker there once neither the entity layer nor the stake layer holds anything on that
 * cell, and then it closes. Its spawning flag travels through getMeta and applyMeta, which replay
 * the opened or closed animation.
 */
using UnityEngine;

public class SpawnWalker : Entity
{
    private bool m_spawning;

    public override void initialize(GameController p_controller, int p_layer) {
        base.initialize(p_controller, p_layer);
        id = 0x0400;

        layer = MapController.PHYSICS_LAYER;
        m_spawning = false;
        team = Entity.ENEMY;
        setRenderOrder(6);
    }

    public override void checkCollision(bool init=false) {
        // Initial collision checks never open the spawner or spawn a walker.
        if(init) {
            return;
        }
        if(m_spawning) {
            //if a walker can be spawned:
            Entity occupant = m_map.getEntity(MapController.ENTITY_LAYER, position);
            Entity stake = m_map.getEntity(MapController.PLAYER_MISSILE_LAYER, position);
            // The walker appears only once neither the entity layer nor the stake layer holds
            // anything on this cell.
            if(occupant == null && stake == null) {
                //Determine which side to spawn from
                int side = -1;
                // The walker's side is 1 when the player is to the right and -1 otherwise,
                // including the same column.
                if(m_controller.player.position.x > this.position.x) {
                    side = 1;
                }

                m_map.createWalker(position, side);
                m_spawning = false;
                m_animator.Play("CLOSE");
            }
            return;
        }
        // Only reached while not spawning, so a player standing here opens it once and plays the
        // spawn sound.
        Entity entity = m_map.getEntity(MapController.ENTITY_LAYER, position);
        if(entity != null && ((entity.id & Entities.PLAYER) != 0)) {
            m_spawning = true;
            m_animator.Play("OPEN");
            SingletonBehaviour<AudioManager>.Instance.play("Vampire/Spawn");
        }
    }

    public override void applyMeta(Meta p_meta) {
        base.applyMeta(p_meta);
        m_spawning = (bool)p_meta.values["spawning"];
        if(m_spawning) {
            m_animator.Play("OPENED");
        } else {
            m_animator.Play("CLOSED");
        }
    }

    public override Meta getMeta() {
        Meta retMeta = base.getMeta();
        retMeta.values.Add("spawning", m_spawning);

        return retMeta;
    }
}

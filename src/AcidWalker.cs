/*
 * An enemy walker that patrols through killPatrol and, on death, drops one cell and dissolves the
 * physics-layer entity there into an acid tile. applyAcid erases that entity, spawns the acid
 * prefab in its place, and shows the tile's edge overlays toward neighbouring terrain. animate
 * picks one animation per turn from a priority chain, and applyMeta destroys the spawned acid tile
 * when a restored state brings the walker back to life.
 */
using UnityEngine;

public class AcidWalker : Character
{

    public Transform acidTilePrefab;
    Transform m_acidTile;

    public override void initialize(GameController p_controller, int p_layer)
    {
        base.initialize(p_controller, p_layer);
        id = 512;
        falls = true;
        patrolling = true;
        team = Entity.ENEMY;
        // Facing comes from the prefab's x scale: 1 means right, and any other value, such as -1,
        // means left. m_reverseFlip makes Character.render mirror the sprite the opposite way from
        // other characters.
        looking = (transform.localScale.x == 1) ? Vector2.right : Vector2.left;
        m_reverseFlip = true;
        setRenderOrder(4);
    }

    public override void planMove()
    {
        killPatrol();
    }

    public override void death()
    {
        base.death();
        SingletonBehaviour<AudioManager>.Instance.playDistanceSound("AcidWalker/Death", m_controller.player.position, position, 0, 1f);
        m_animator.Play("death");
        // The walker's own position moves down one cell, so the check below targets the tile it
        // stood on; if that cell's y is 0 or less, no acid is applied.
        position += Vector2.down;
        if (position.y > 0)
        {
            Entity target = m_map.getEntity(MapController.PHYSICS_LAYER, position);
            if (target != null)
            {
                applyAcid(position);
            }
        }
    }

    public void applyAcid(Vector2 p_position)
    {
        Entity target = m_map.getEntity(MapController.PHYSICS_LAYER, p_position);
        if (target != null)
        {
            target.erase();
            // m_acidTile keeps only the latest spawned instance, which applyMeta destroys on
            // restore.
            m_acidTile = Instantiate<Transform>(acidTilePrefab);
            m_acidTile.position = p_position;
            AcidTile acidTile = m_acidTile.GetComponent<AcidTile>();
            acidTile.playAcidDrip();
            Entity topTile = m_map.getEntity(MapController.PHYSICS_LAYER, p_position + Vector2.up);
            Entity bottomTile = m_map.getEntity(MapController.PHYSICS_LAYER, p_position + Vector2.down);
            Entity rightTile = m_map.getEntity(MapController.PHYSICS_LAYER, p_position + Vector2.right);
            Entity leftTile = m_map.getEntity(MapController.PHYSICS_LAYER, p_position + Vector2.left);
            // A neighbour counts as terrain when its id shares any bit with the TERRAIN mask; each
            // matching side shows its edge overlay.
            if (topTile != null && (topTile.id & (int)EntityCategory.TERRAIN) != 0)
            {
                acidTile.topTile.SetActive(true);
            }
            if (bottomTile != null && (bottomTile.id & (int)EntityCategory.TERRAIN) != 0)
            {
                acidTile.bottomTile.SetActive(true);
            }
            if (rightTile != null && (rightTile.id & (int)EntityCategory.TERRAIN) != 0)
            {
                acidTile.rightTile.SetActive(true);
            }
            if (leftTile != null && (leftTile.id & (int)EntityCategory.TERRAIN) != 0)
            {
                acidTile.leftTile.SetActive(true);
            }
        }
    }

    public override void animate()
    {
        if (!active)
            return;
        // Priority order: death dive, then airborne FALL, then walk during the enemy-move state,
        // then a 'fall' pose above row 1 over a fallable cell, else idle. Each branch restarts its
        // clip only when a different one is playing.
        if (deathDiving)
        {
            if (!m_animator.currentAnimationName.Equals("deathDive"))
            {
                m_animator.Play("deathDive");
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
            if (!m_animator.currentAnimationName.Equals("walk"))
            {
                m_animator.Play("walk");
            }
        }
        else if (position.y > 1 && m_map.canFall(position))
        {
            if (!m_animator.currentAnimationName.Equals("fall"))
            {
                m_animator.Play("fall");
            }
        }
        else
        {
            if (!m_animator.currentAnimationName.Equals("idle"))
            {
                m_animator.Play("idle");
            }
        }
    }

    public override void applyMeta(Meta p_meta)
    {
        base.applyMeta(p_meta);
        // When a restore makes the walker active again, its death is undone, so the acid tile it
        // created is destroyed.
        if (active && m_acidTile != null)
        {
            Destroy(m_acidTile.gameObject);
        }
       
    }

}

/*
 * An animated quicksand tile that sinks a player standing on the cell directly above it, drawn at
 * sorting order 10000.
 */
using UnityEngine;

public class Quicksand : Entity
{
    public override void initialize(GameController p_controller, int p_layer)
    {
        base.initialize(p_controller, p_layer);
        if (position.x % 2 > 0)
        {
            // Odd columns start the idle clip at frame 5, so neighbouring tiles animate out of
            // step; playFrom is then reset so later plays start at frame 0.
            m_animator.playFrom = 5;
            m_animator.Play("idle");
            m_animator.playFrom = 0;
        }
        else
        {
            m_animator.Play("idle");
        }
    }

    public override void update()
    {
        base.update();
        m_renderer.sortingOrder = 10000;
    }

    public override void checkCollision(bool init = false)
    {
        Entity ent = m_map.getEntity(MapController.ENTITY_LAYER, position + Vector2.up);
        if (ent is Player)
        {
            Player player = ent as Player;
            player.sink();
        }
    }
}

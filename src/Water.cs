/*
 * Hole-id physics tile drawn at sorting order 500. Odd columns start the idle animation at frame
 * 5, so neighbouring cells animate out of step; playFrom then returns to 0.
 */
using UnityEngine;

public class Water : Entity
{
    public override void initialize(GameController p_controller, int p_layer) {
        base.initialize(p_controller, p_layer);
        id = ID_HOLE;
        layer = MapController.PHYSICS_LAYER;
        m_renderer.sortingOrder = 500;
        if(position.x % 2 > 0) {
            m_animator.playFrom = 5;
            m_animator.Play("idle");
            m_animator.playFrom = 0;
        } else {
            m_animator.Play("idle");
        }
        
    }
}

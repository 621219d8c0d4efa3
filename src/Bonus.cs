/*
 * A collectible cross on the background layer. It is collected when the player stands on its cell:
 * it is hidden and animated to the HUD. A restored state that reactivates it shows it again and
 * takes the cross back from the HUD container.
 */
using UnityEngine;

public class Bonus : Entity
{

    public override void initialize(GameController p_controller, int p_layer)
    {
        base.initialize(p_controller, p_layer);
        setRenderOrder(6);
        id = 4096;
        layer = (int)EntityLayer.BACKGROUND;
    }

    public override void planMove() { }

    public override void checkCollision(bool init = false)
    {
        if (m_controller.player.position.Equals(position))
            collect();
    }

    public void collect()
    {
        if (active)
        {
            SingletonBehaviour<AudioManager>.Instance.play("Gameplay/CollectCross", 0);
            m_renderer.gameObject.SetActive(false);
            active = false;
            m_controller.animateCrossToHud(position);
        }
    }

    public override void applyMeta(Meta p_meta)
    {
        base.applyMeta(p_meta);
        // The renderer's previous visibility is compared so the cross is returned only on an
        // inactive-to-active change, not on every restore.
        bool wasActive = m_renderer.gameObject.activeSelf;
        m_renderer.gameObject.SetActive(active);
        if (active && !wasActive)
        {
            m_animator.Play("IDLE");
            m_controller.removeCrossFromContainer();
        }
    }
}

/*
 * Initializes a spike entity with id 0x0100 and render order 11.
 */
using UnityEngine;

public class Spikes : Entity
{
    public override void initialize(GameController p_controller, int p_layer) {
        base.initialize(p_controller, p_layer);
        id = 0x0100;

        setRenderOrder(11);
    }
}

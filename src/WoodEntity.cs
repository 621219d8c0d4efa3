/*
 * Entity whose only addition is marking its material as wood after base initialization.
 */
using UnityEngine;

public class WoodEntity : Entity
{

    public override void initialize(GameController p_controller, int p_layer) {
        base.initialize(p_controller, p_layer);
        material = EntityMaterial.WOOD;
    }

}

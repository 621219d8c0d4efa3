using UnityEngine;

public class TrapDoorSwitch : Entity
{
    /// <summary>
    /// When true, stakes open the linked trap door instead of the player.
    /// </summary>
    public bool openWithStakes = false;

    public override void initialize(GameController p_controller, int p_layer) {
        base.initialize(p_controller, p_layer);
        id = 0x00004000;
        layer = MapController.PHYSICS_LAYER;
        // Drawn at 300, above most entities.
        m_renderer.sortingOrder = 300;
    }


}

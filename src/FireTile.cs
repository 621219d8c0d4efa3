/*
 * Static physics-layer tile whose material marks it as fire.
 */
using UnityEngine;

public class FireTile : Entity
{
	public override void initialize(GameController p_controller, int p_layer)
	{
		base.initialize(p_controller, p_layer);
		id = Tile.FIRE;
		layer = MapController.PHYSICS_LAYER;
		material = EntityMaterial.FIRE;
	}
}

/// <summary>
/// Map layers by what sits in them; the values are MapController's layer indices.
/// </summary>
public enum EntityLayer
{
    BACKGROUND = MapController.PHYSICS_LAYER,
    ENEMY = MapController.ENTITY_LAYER,
    PLAYER_MISSILE = MapController.PLAYER_MISSILE_LAYER,
    ENEMY_MISSILE = MapController.ENEMY_MISSILE_LAYER
}

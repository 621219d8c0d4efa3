/// <summary>
/// Map layer indices: walls and tiles, movers (characters and crates), the layer stakes fly in and
/// the layer fireballs fly in.
/// </summary>
public class Map
{
    public const int WALL = MapController.PHYSICS_LAYER;
    public const int MOVE = MapController.ENTITY_LAYER;
    public const int ENEMY = MapController.PLAYER_MISSILE_LAYER;
    public const int FIRE = MapController.ENEMY_MISSILE_LAYER;
}

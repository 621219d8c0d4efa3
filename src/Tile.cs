/// <summary>
/// Ids of physics-layer tiles, the same values the tile entities write.
/// </summary>
public class Tile
{
    /// <summary>
    /// FireTile's id.
    /// </summary>
    public const int FIRE = 16384;
    /// <summary>
    /// Entity.checkForDoor names an open door by the side it swung to, Door.setDoor by the other
    /// side: a door open to the left has the id Entities.DOOR_RIGHT. The hero on its tile walking
    /// right pushes it shut (Door.push).
    /// </summary>
    public const int DOOR_LEFT = Entities.DOOR_RIGHT;
    public const int DOOR_RIGHT = Entities.DOOR_LEFT;
    public const int DOOR_CLOSED = Entities.DOOR_CLOSED;
}

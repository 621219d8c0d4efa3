/// <summary>
/// Entity ids. Each id is a bit set read against per-layer masks (MapController.canMove: 1 solid,
/// 2 ladder, 4 platform), so the values avoid the bits the tile and character ids already use.
/// </summary>
public class Entities
{
    public const int PLAYER = 1;
    /// <summary>
    /// Missile.planMove and HolyWater read bit 2 on the entity layer as a crate.
    /// </summary>
    public const int CRATE = 2;
    /// <summary>
    /// The walkers' bit, which Player.checkForHeadStep counts.
    /// </summary>
    public const int PATROLLER = 4;
    public const int EXIT = 0x80;
    /// <summary>
    /// A closed door is a platform tile (bit 4): patrollers turn at it, stakes break on it, and
    /// canMove refuses to push it open when something stands behind it. Open doors block nothing.
    /// </summary>
    public const int DOOR_CLOSED = 4;
    public const int DOOR_LEFT = 0x20000;
    public const int DOOR_RIGHT = 0x40000;
}

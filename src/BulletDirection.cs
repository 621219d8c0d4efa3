/// <summary>
/// Firing direction of a BulletBlock, in the order of the '+' count (quarter turns clockwise from
/// right) that MapController.createEntity passes.
/// </summary>
public enum BulletDirection
{
    RIGHT,
    DOWN,
    LEFT,
    UP
}

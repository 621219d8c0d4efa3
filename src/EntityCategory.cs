/// <summary>
/// Id bits tested by category: the hunter's id on the entity layer, solid terrain on the tile layer.
/// </summary>
public enum EntityCategory
{
    PLAYER = Entities.PLAYER,
    TERRAIN = 1
}

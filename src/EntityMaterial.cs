/// <summary>
/// Material kinds an entity can carry: none, wood or fire.
/// </summary>
public enum EntityMaterial
{
    NONE,
    WOOD,
    FIRE
}

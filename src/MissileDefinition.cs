/// <summary>
/// The team argument of MapController.createMissile; team 2 makes a fireball.
/// </summary>
public enum MissileDefinition
{
    VAMPIRE = (int)EntityTeam.VAMPIRE
}

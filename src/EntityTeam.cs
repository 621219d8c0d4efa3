/// <summary>
/// Team numbers: the hunter's side is 1 (Entity.PLAYER), the undead are 2 (Entity.ENEMY).
/// </summary>
public enum EntityTeam
{
    HUNTER = Entity.PLAYER,
    VAMPIRE = Entity.ENEMY
}

/*
 * Snapshot used to restore a level: walk phases, turn timing, entity count and a list of entity
 * Meta records.
 */
using System.Collections.Generic;

public class LevelBackup
{
    public int playerWalkPhase, enemyWalkPhase;
    public int turnFrames;
    public List<Meta> metas;
    public int totalEntities;

    public LevelBackup()
    {
        metas = new List<Meta>();
    }
}

/*
 * Serializable saved progress: audio settings, current level, kill and action counters, and
 * per-level entries recording whether each level is unlocked and its cross collected.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class PlayerData
{
	public bool playMusic;
	public bool playSound;

	public int currentLevel;
	public int zombieKillCount;
	public int vampireKillCount;
	public int mummyKillCount;
	public int headWalkStepCount;
	public int undoCount;
	public int reviveCount;

	public List<PlayerLevelData> levelData;
}

[Serializable]
public class PlayerLevelData
{
	public bool crossCollected;
	public bool unlocked;
}

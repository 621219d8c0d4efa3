/*
 * Holds one source-to-target cell link decoded by Level from the level's connection list.
 */
using UnityEngine;

public class Connection
{
	public Vector2 source;
	public Vector2 target;
}

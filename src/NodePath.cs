/*
 * Target cell and ordered list of cells for a path decoded by Level, with y already flipped.
 */
using System.Collections.Generic;
using UnityEngine;

public class NodePath
{
	public Vector2 target;
	public List<Vector2> points;
}

/*
 * A wall with id 2049, whose 2048 bit destroys missiles instead of letting them pin.
 */
using UnityEngine;

public class NoStakeWall : Entity
{

	public NoStakeWall() : base()
    {
	}

	public override void initialize (GameController p_controller, int p_layer)
	{
		base.initialize (p_controller, p_layer);

		id = 2049;
	}
}

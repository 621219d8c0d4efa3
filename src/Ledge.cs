/*
 * A plain entity whose only behaviour is taking id 512.
 */
using UnityEngine;

public class Ledge : Entity
{

	public Ledge() : base()
    {
	}

	public override void initialize (GameController p_controller, int p_layer)
	{
		base.initialize (p_controller, p_layer);

		id = 512;
	}
}

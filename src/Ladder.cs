/*
 * A TiledWall that only sets id 2, the same id a pinned missile takes.
 */
using UnityEngine;

public class Ladder : TiledWall
{

	public Ladder() : base()
    {

	}

    public override void initialize(GameController p_controller, int p_layer){

        base.initialize (p_controller, p_layer);

        id = 2;
    }
}

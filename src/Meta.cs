/*
 * Per-entity saved state: common fields plus a values dictionary, keyed by name, for subclass data
 * such as BulletBlock's count.
 */
using System.Collections.Generic;
using UnityEngine;

public class Meta
{
    public int id, layer, sinkLevel;
    public bool active, deathDiving, erased;
    public Vector2 position, direction, looking;
    public Dictionary<string, object> values;

    public Meta()
    {
        values = new Dictionary<string, object>();
    }
}

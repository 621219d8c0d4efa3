/*
 * Walks a character along grid waypoints and draws a node sprite on every cell between them. After
 * initialize creates the node list, setNodes builds the trail and turns the waypoints into a
 * looping route. findPathDirection follows that route by choosing one unit direction per call. The
 * route index is saved and restored through meta, and the trail is hidden on death and shown again
 * to match the active flag on restore.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PathCharacter : Character
{
    [SerializeField]
    protected Transform m_nodePrefab;
    protected List<Vector2> m_path;
    protected Vector2 m_startNode;
    protected int m_index;
    protected List<Transform> m_nodes;

    public override void initialize(GameController p_controller, int p_layer)
    {
        base.initialize(p_controller, p_layer);
        m_nodes = new List<Transform>();
        m_startNode = position;
    }
    public virtual void setNodes(List<Vector2> p_path)
    {
        createNodes(p_path);
        m_path = new List<Vector2>();
        if (p_path.Count > 2)
        {
            // An open path ping-pongs: A,B,C,D becomes A,B,C,D,C,B, and wrapping to index 0
            // returns to A without repeating it.
            if (p_path[0].x != p_path[p_path.Count - 1].x || p_path[0].y != p_path[p_path.Count - 1].y)
            {
                m_path.AddRange(p_path);
                for (int i = p_path.Count - 2; i > 0; i--)
                {
                    m_path.Add(p_path[i]);
                }
            }
            else
            {
                // A closed path A,B,C,A loses its repeated end, so the wrap from C lands on A
                // once.
                m_path.AddRange(p_path);
                m_path.RemoveAt(m_path.Count - 1);
            }
        }
        else
        {
            m_path.AddRange(p_path);
        }
        m_index = 0;
    }
    protected virtual void createNodes(List<Vector2> p_path)
    {
        for (int i = 0; i < p_path.Count; i++)
        {
            Vector2 cursor = p_path[i];
            Vector2 step = Vector2.zero;
            if (p_path.Count > i + 1)
            {
                Vector2 nextWaypoint = p_path[i + 1];
                // Each pass places a node, then steps by the sign of each axis. Trace (0,0) to
                // (2,0): nodes go at (0,0), (1,0) and (2,0); at (2,0) the step becomes zero,
                // next+step equals cursor and the loop stops.
                while (!(nextWaypoint + step).Equals(cursor))
                {
                    createNode(cursor);
                    step = new Vector2((float)Math.Sign(nextWaypoint.x - cursor.x), (float)Math.Sign(nextWaypoint.y - cursor.y));
                    cursor += step;
                }
            }
        }
    }
    protected virtual void createNode(Vector2 p_pos)
    {
        Transform node = UnityEngine.Object.Instantiate<Transform>(m_nodePrefab);
        node.SetParent(base.transform.parent);
        node.position = p_pos;
        SpriteRenderer nodeRenderer = node.GetComponent<SpriteRenderer>();
        nodeRenderer.sortingOrder = m_renderer.sortingOrder - 1;
        m_nodes.Add(node);
    }
    protected virtual void findPathDirection()
    {
        // Reaching the current waypoint advances and wraps the index first, so the direction
        // chosen below aims at the next waypoint.
        Vector2 waypoint = m_path[m_index];
        if (position.x == waypoint.x && position.y == waypoint.y)
        {
            m_index++;
            if (m_index >= m_path.Count)
            {
                m_index = 0;
            }
            waypoint = m_path[m_index];
        }
        // Up, right, down and left are tried in that order, and only horizontal moves change
        // looking.
        if (waypoint.y > position.y)
        {
            direction = Vector2.up;
            return;
        }
        if (waypoint.x > position.x)
        {
            looking = Vector2.right;
            direction = Vector2.right;
            return;
        }
        if (waypoint.y < position.y)
        {
            direction = Vector2.down;
            return;
        }
        if (waypoint.x < position.x)
        {
            direction = looking = Vector2.left;
        }
    }
    public override void death()
    {
        base.death();
        m_nodes.ForEach(delegate (Transform node)
        {
            node.gameObject.SetActive(false);
        });
    }
    public override Meta getMeta()
    {
        Meta meta = base.getMeta();
        meta.values.Add("index", m_index);
        return meta;
    }
    public override void applyMeta(Meta p_meta)
    {
        base.applyMeta(p_meta);
        m_index = (int)p_meta.values["index"];
        m_nodes.ForEach(delegate (Transform node)
        {
            node.gameObject.SetActive(active);
        });
    }
}

/*
 * A vertical gate that hangs from its own cell and fills a column of physics cells below position,
 * one for each unit of m_length. It grows or shrinks by one cell per planMove, depending on
 * whether its switch is open. setSwitch must run before checkCollision or applyMeta, which use the
 * switch. checkCollision opens or closes the gate and crushes any character in the lowest cell,
 * render eases the sprite's height toward the current length, and length and open state go through
 * meta.
 */
using UnityEngine;

public class Portcullis : Entity
{
    public const float PORTCULLIS_HEAD_LENGTH = 1.15625f;
    public const float PORTCULLIS_BODY_LENGTH = 1;

    [SerializeField]
    private SpriteRenderer m_portcullis;
    private TrapDoorSwitch m_switch;
    private Vector2 m_switchPos;
    private SpriteAnimation m_switchAnimator;
    private bool m_open;
    private int m_length;

    /// <summary>
    /// The cell one below the current lowest cell; at (5,10) with length 2 the lowest cell is (5,8)
    /// and this one is (5,7).
    /// </summary>
    private Vector2 m_headFuturePosition => position - Vector2.up * (m_length + 1);
    private Vector2 m_headPosition => position - Vector2.up * (m_length);

    public override void initialize(GameController p_controller, int p_layer)
    {
        base.initialize(p_controller, p_layer);
        id = 0x801;
        layer = MapController.PHYSICS_LAYER;
        team = Entity.PLAYER;
        direction = Vector2.zero;
        setRenderOrder(0);

        // The gate sprite draws one order below this entity's renderer, and the gate then drops
        // until blocked, so every gate starts fully closed.
        m_portcullis.sortingOrder = m_renderer.sortingOrder - 1;

        while (dropGate()) ;
    }

    public void setSwitch(Vector2 p_pos, SpriteAnimation p_animator, TrapDoorSwitch p_switch)
    {
        m_switchPos = p_pos;
        m_switchAnimator = p_animator;
        m_switch = p_switch;
    }

    public override void planMove()
    {
        direction = Vector2.zero;
        if (m_open)
        {
            // Opening pulls the gate up one cell per move by unregistering its lowest cell.
            if (m_length > 0)
            {
                m_map.removeEntity(MapController.PHYSICS_LAYER, this, m_headPosition);
                m_length--;
                direction = Vector2.up;
                SingletonBehaviour<AudioManager>.Instance.playDistanceSound("Portcullis/Move", m_controller.player.position, position, 6);
            }
        }
        else
        {
            if (dropGate())
            {
                direction = Vector2.down;
                SingletonBehaviour<AudioManager>.Instance.playDistanceSound("Portcullis/Move", m_controller.player.position, position, 6);
            }
        }
    }

    private bool dropGate()
    {
        // Growth is allowed down to row 0 and is blocked by any physics entity or by an
        // indestructible entity on the entity layer; destructible entities do not block it.
        if (m_headFuturePosition.y >= 0)
        {
            Entity ent = m_map.getEntity(MapController.ENTITY_LAYER, m_headFuturePosition);
            Entity plat = m_map.getEntity(MapController.PHYSICS_LAYER, m_headFuturePosition);
            if (plat == null)
            {
                if (ent == null || (ent != null && !ent.indestructible))
                {
                    m_length++;
                    m_map.addEntity(MapController.PHYSICS_LAYER, this, m_headPosition);
                    return true;
                }
            }
        }
        return false;
    }

    public override void checkCollision(bool init = false)
    {
        // A character standing in the lowest gate cell is killed, so the closing gate crushes it.
        Entity ent = m_map.getEntity(MapController.ENTITY_LAYER, m_headPosition);
        if (ent != null && ent is Character)
        {
            ent.death();
        }
        // The switch decides what triggers it: a player missile, or anything on the entity layer
        // at the switch cell.
        if (m_switch.openWithStakes)
        {
            checkCollisionWithStake();
        }
        else
        {
            checkCollisionWithPlayer();
        }
    }

    public void checkCollisionWithPlayer()
    {
        // The gate stays open only while something stands on the switch, and closes once the
        // switch cell is empty.
        Entity ent = m_map.getEntity(MapController.ENTITY_LAYER, m_switchPos);
        if (null != (ent))
        {
            if (!m_open)
            {
                m_open = true;
                m_switchAnimator.Play("OPEN");
                SingletonBehaviour<AudioManager>.Instance.playDistanceSound("Gameplay/Switch", m_controller.player.position, position, 3);
            }
        }
        else
        {
            if (m_open)
            {
                m_open = false;
                m_switchAnimator.Play("CLOSE");
                SingletonBehaviour<AudioManager>.Instance.playDistanceSound("Gameplay/Switch", m_controller.player.position, position, 3);
            }
        }
    }

    public void checkCollisionWithStake()
    {
        // A stake only opens the gate; this method never closes it.
        Entity ent = m_map.getEntity(MapController.PLAYER_MISSILE_LAYER, m_switchPos);
        if (null != (ent))
        {
            if (!m_open)
            {
                m_open = true;
                Debug.Log(m_switchAnimator);
                m_switchAnimator.Play("OPEN");
                SingletonBehaviour<AudioManager>.Instance.playDistanceSound("Gameplay/Switch", m_controller.player.position, position, 3);
            }
        }
    }

    public override void render()
    {
        if (m_length > -1)
        {
            // The target height is the body length plus the head piece. MoveTowards changes the
            // size by at most 1/3 per call, so growing by one cell takes about three renders.
            var len = 1 * m_length;
            if (Mathf.Abs(m_portcullis.size.y - len + PORTCULLIS_HEAD_LENGTH) > float.Epsilon)
            {
                var targetSize = new Vector2(m_portcullis.size.x, len + PORTCULLIS_HEAD_LENGTH);
                m_portcullis.size = Vector2.MoveTowards(m_portcullis.size, targetSize, 1f / 3f);
            }
        }
    }

    public override void applyMeta(Meta p_meta)
    {
        base.applyMeta(p_meta);
        m_length = (int)p_meta.values["length"];
        m_open = (bool)p_meta.values["open"];
        // Re-registers the cells below position that dropGate would have added: length 2 at (5,10)
        // fills (5,9) and (5,8).
        for (int i = 1; i < m_length + 1; i++)
        {
            Vector2 tilePosition = new Vector2(position.x, position.y - i);
            m_map.addEntity(MapController.PHYSICS_LAYER, this, tilePosition);
        }
        if (m_open)
        {
            m_switchAnimator.Play("OPEN");
        }
        else
        {
            m_switchAnimator.Play("CLOSE");
        }
    }
    public override Meta getMeta()
    {
        Meta meta = base.getMeta();
        meta.values.Add("length", m_length);
        meta.values.Add("open", m_open);
        return meta;
    }
}

/*
 * An enemy that patrols and falls, and on death lies down for a few turns before rising again in
 * place. death unregisters it from the map and starts m_deadCount. Each planMove counts that down
 * and, on reaching zero, re-registers the walker unless its cell is occupied. While the count is
 * positive, move and checkCollision do nothing and animate shows the REANIMATE clip numbered by
 * the remaining count. The count is saved and restored through meta.
 */
using UnityEngine;

public class ReWalker : Character
{
    public static int DEAD_DELAY = 3;
    private int m_deadCount;
    private bool m_animateDeath;

    public override void initialize(GameController p_controller, int p_layer)
    {
        base.initialize(p_controller, p_layer);
        falls = true;
        patrolling = true;
        team = Entity.ENEMY;
        setRenderOrder(4);
        m_reverseFlip = true;
        m_animateDeath = false;
        looking = Mathf.Abs(transform.localScale.x - 1) < float.Epsilon ? Vector2.right : Vector2.left;
        // The id is assigned only when no rise is pending and no death dive is under way.
        if(m_deadCount == 0 && !deathDiving)
        {
            id = 0x40;
        }
    }

    public override void planMove()
    {
        if(m_deadCount > 0)
        {
            m_deadCount--;
            if(m_deadCount == 0)
            {
                // An occupied cell pushes the count back to 1, so the rise is retried next turn.
                if(m_map.hasEntity(layer, position))
                {
                    m_deadCount++;
                }
                else
                {
                    SingletonBehaviour<AudioManager>.Instance.playDistanceSound("Zombie/Rise", m_controller.player.position, position, 10);
                    m_map.addEntity(layer, this);
                    m_animator.Play("REANIMATE_0");
                }
            }
            // On the turn the walker rises, it does not patrol.
            return;
        }
        killPatrol();
    }

    public override void move()
    {
        if (m_deadCount == 0)
        {
            base.move();
        }
    }

    public override void checkCollision(bool init = false)
    {
        if (m_deadCount == 0)
        {
            base.checkCollision(init);
        }
    }

    public override void death()
    {
        SingletonBehaviour<AudioManager>.Instance.playDistanceSound("Zombie/Death", m_controller.player.position, position, 10);
        deathDiving = false;
        m_animateDeath = true;
        m_map.removeEntity(layer, this);
        m_deadCount = DEAD_DELAY;
        direction = Vector2.zero;
        // m_animateDeath makes animate leave the DEATH clip alone until it finishes.
        m_animator.PlayWithCallBack("DEATH", delegate (SpriteAnimation animator, SpriteAnimationData clip)
        {
            m_animateDeath = false;
        });
        // Dying during PLAYER_MOVE adds one to the count, making it 4 instead of DEAD_DELAY's 3.
        if(m_stateController.current.Equals(GameStateDefinition.PLAYER_MOVE))
        {
            m_deadCount++;
        }
    }

    public override void onRevive()
    {        
    }

    public override void animate()
    {
        if(m_animateDeath)
        {
            return;
        }
        if(deathDiving)
        {
            if(!m_animator.currentAnimationName.Equals("DEATH_DIVE"))
            {
                m_animator.Play("DEATH_DIVE");
            }
        }
        else if(!m_map.grounded(position, false, true))
        {
            if(!m_animator.currentAnimationName.Equals("FALL"))
            {
                m_animator.Play("FALL");
            }
        }
        else if (m_deadCount > 0)
        {
            // The clip name follows the count: 3 plays REANIMATE_3, then 2 and 1 follow, and
            // planMove plays REANIMATE_0 when the count reaches zero.
            if(!m_animator.currentAnimationName.Equals("REANIMATE_" + m_deadCount.ToString()))
            {
                m_animator.Play("REANIMATE_" + m_deadCount.ToString());
            }
        }
        else if(m_stateController.current.Equals(GameStateDefinition.ENEMY_MOVE))
        {
            if(!m_animator.currentAnimationName.Equals("MOVE"))
            {
                m_animator.Play("MOVE");
            }
        }
        else
        {
            if(!m_animator.currentAnimationName.Equals("IDLE"))
            {
                m_animator.Play("IDLE");
            }
        }
    }

    public override void applyMeta(Meta p_meta)
    {
        base.applyMeta(p_meta);
        m_deadCount = (int)p_meta.values["deadCount"];
        // A restored walker does not wait for a DEATH clip callback that was never started.
        m_animateDeath = false;
    }

    public override Meta getMeta()
    {
        Meta meta = base.getMeta();
        meta.values.Add("deadCount", m_deadCount);
        return meta;
    }
}

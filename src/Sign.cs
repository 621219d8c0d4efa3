/*
 * A tutorial sign that shows a prompt animation while the player is within an area around it.
 * setup picks the prompt, if any, from the sign's exact map position; a sign at any other position
 * gets tutorial 0 and never shows one. initialize hides the prompt and picks the tutorial. It then
 * starts a coroutine that waits for the player to exist before the first checkCollision, because
 * checkCollision reads the player's position.
 */
using System.Collections;
using UnityEngine;

public class Sign : Entity
{
    [SerializeField]
    private SpriteAnimation m_tutorialAnimator;
    private int m_tutorial;
    private Bounds m_tutorialBounds;

    public override void initialize(GameController p_controller, int p_layer)
    {
        base.initialize(p_controller, p_layer);
        id = 0x1000;
        layer = MapController.PHYSICS_LAYER;
        m_tutorialAnimator.gameObject.SetActive(false);
        setup();
        this.StartCoroutine(initTutorial());
    }

    /// <summary>
    /// The sign never moves.
    /// </summary>
    public override void planMove()
    {

    }

    public override void move()
    {
    }

    private IEnumerator initTutorial()
    {
        while (m_controller.player == null)
        {
            // Yielding a value that is not a wait instruction resumes on the next frame.
            yield return false;
        }
        checkCollision();
    }

    public override void checkCollision(bool init = false)
    {
        Vector2 ppos = m_controller.player.position;
        if (m_tutorial == 1)
        {
            // For tutorial 1 at (9,6), the prompt shows while x is strictly between 5 and 13 and y
            // is at most 7.
            if (ppos.x > position.x - 4 && ppos.x < position.x + 4
                && ppos.y <= position.y + 1)
            {
                // The active check means Play runs only when the prompt first appears.
                if (!m_tutorialAnimator.gameObject.activeSelf)
                {
                    m_tutorialAnimator.transform.localPosition = new Vector3(0, 2, 0);
                    m_tutorialAnimator.gameObject.SetActive(true);
                    m_tutorialAnimator.Play("tut1");
                }
            }
            else
            {
                m_tutorialAnimator.gameObject.SetActive(false);
            }
        }
        else if (m_tutorial == 2)
        {
            // Tutorial 2's area is one row tall: y must be the sign's row or the row above it.
            if (ppos.x > position.x - 4 && ppos.x < position.x + 2
                  && ppos.y <= position.y + 1 && ppos.y >= position.y)
            {
                if (!m_tutorialAnimator.gameObject.activeSelf)
                {
                    m_tutorialAnimator.transform.localPosition = new Vector3(0, 2.5f, 0);
                    m_tutorialAnimator.gameObject.SetActive(true);
                    m_tutorialAnimator.Play("turn-based");
                }
            }
            else
            {
                // Hiding also moves the prompt, but the next show resets it to (0, 2.5).
                m_tutorialAnimator.transform.localPosition = new Vector3(-0.6f, 2, 0);
                m_tutorialAnimator.gameObject.SetActive(false);
            }
        }
        else if (m_tutorial == 3)
        {
            if (ppos.x > position.x - 4 && ppos.x < position.x + 4
                 && ppos.y <= position.y + 1 && ppos.y >= position.y)
            {
                if (!m_tutorialAnimator.gameObject.activeSelf)
                {
                    m_tutorialAnimator.gameObject.SetActive(true);
                    m_tutorialAnimator.Play("tut2");
                }
            }
            else
            {
                m_tutorialAnimator.gameObject.SetActive(false);
            }
        }
        else if (m_tutorial == 4)
        {
            // Tutorials 4 and 5 use inclusive x bounds and reach 5 and 2 rows above the sign
            // respectively, with no lower limit on y.
            if (ppos.x >= position.x - 2 && ppos.x <= position.x + 3 && ppos.y <= position.y + 5)
            {
                if (!m_tutorialAnimator.gameObject.activeSelf)
                {
                    m_tutorialAnimator.gameObject.SetActive(true);
                    m_tutorialAnimator.Play("tut3");
                }
            }
            else
            {
                m_tutorialAnimator.gameObject.SetActive(false);
            }
        }
        else if (m_tutorial == 5)
        {
            if (ppos.x >= position.x - 3 && ppos.x <= position.x + 6 && ppos.y <= position.y + 2)
            {
                if (!m_tutorialAnimator.gameObject.activeSelf)
                {
                    m_tutorialAnimator.gameObject.SetActive(true);
                    m_tutorialAnimator.Play("quicksand");
                }
            }
            else
            {
                m_tutorialAnimator.gameObject.SetActive(false);
            }
        }
    }

    private void setup()
    {
        // Position equality is exact, so a sign one cell off gets no tutorial.
        if (position.Equals(new Vector2(9, 6)))
        {
            m_tutorial = 1;
        }
        else if (position.Equals(new Vector2(14, 13)))
        {
            m_tutorial = 2;
        }
        else if (position.Equals(new Vector2(19, 13)))
        {
            m_tutorial = 3;
        }
        else if (position.Equals(new Vector2(32, 6)))
        {
            m_tutorial = 4;
        }
        else if (position.Equals(new Vector2(4, 7)))
        {
            m_tutorial = 5;
            // Tutorial 5's prompt offset is set once here, and its checkCollision branch never
            // moves it.
            m_tutorialAnimator.transform.localPosition = new Vector2(4, 2);
        }
    }

    public override void applyMeta(Meta p_meta)
    {
        base.applyMeta(p_meta);
        // After meta is applied, the sign is taken off its layer on the map.
        m_map.removeEntity(layer, this);
    }
}

/*
 * SwipeDirection holds one bit flag per input kind, with ZERO meaning no movement. InputController
 * turns a mouse or touch drag into one flag per call. A drag longer than 50 pixels picks its
 * dominant axis, and a release closer than that to the press point is a TAP. A release resets the
 * remembered direction to ZERO. The keyboard variant polls WASD, the arrow keys and space, with
 * later checks overriding earlier ones.
 */
using System;
using UnityEngine;

public class SwipeDirection
{
    /// <summary>
    /// Distinct bits, so callers can test with &amp;: ZERO 1, TAP 2, UP 4, DOWN 8, LEFT 16, RIGHT
    /// 32.
    /// </summary>
    public const int ZERO = 1 << 0;
    public const int TAP = 1 << 1;
    public const int UP = 1 << 2;
    public const int DOWN = 1 << 3;
    public const int LEFT = 1 << 4;
    public const int RIGHT = 1 << 5;

    /// <summary>
    /// Matches exact values only, so TAP, ZERO or combined flags give Vector2.zero.
    /// </summary>
    public static Vector2 getDirection(int p_swipeDirection)
    {
        if( p_swipeDirection.Equals(UP))
        {
            return Vector2.up;
        }
        else if (p_swipeDirection.Equals(DOWN))
        {
            return Vector2.down;
        }
        else if (p_swipeDirection.Equals(LEFT))
        {
            return Vector2.left;
        }
        else if (p_swipeDirection.Equals(RIGHT))
        {
            return Vector2.right;
        }

        return Vector2.zero;

    }
}

public class InputController : MonoBehaviour {

    private int m_lastDirection;

    // min swipe distance before registering as a movement input
    // used to prevent false mobile detection when people touch down 
    // and up on the same spot
    private float minSwipeDist = 50f;

    private Vector2 fingerStartPos = Vector2.zero;
    private bool m_calculateSwipe;

    public int getSwipeDirection()
    {
        // Starts from m_lastDirection, which is 0 before the first release and ZERO after it.
        int swipeDirection = m_lastDirection;

        if (Input.GetMouseButtonDown(0))
        {
            fingerStartPos = Input.mousePosition;
        }

        // While the button is held, the direction is recomputed from the press point on each call,
        // so a held drag keeps reporting it.
        if (Input.GetMouseButton(0))
        {
            Vector2 currentPos = Input.mousePosition;
            float distance = (currentPos - fingerStartPos).magnitude;
            //calc the distance between current position and initial position of finger
            if (distance > minSwipeDist)
            {
                Vector2 dist = currentPos - fingerStartPos;
                Vector2 swipeDir = Vector2.zero;

                // Ties go vertical. A drag of (60, -80) gives DOWN; one of (80, 80) gives UP.
                if (Mathf.Abs(dist.x) > Mathf.Abs(dist.y))		//if horizontal swipe is bigger	than vertical swipe
                {
                    swipeDir = Vector2.right * Mathf.Sign(dist.x);
                }
                else
                {
                    swipeDir = Vector2.up * Mathf.Sign(dist.y);
                }

                // return above if conditions
                if (swipeDir.x != 0f)
                {
                    swipeDirection = swipeDir.x > 0f ? SwipeDirection.RIGHT : SwipeDirection.LEFT;
                }

                if (swipeDir.y != 0f)
                {
                    swipeDirection = swipeDir.y > 0f ? SwipeDirection.UP : SwipeDirection.DOWN;
                }

            }
        }
        if (Input.GetMouseButtonUp(0))
        {
            Vector2 currentPos = Input.mousePosition;
            float distance = (currentPos - fingerStartPos).magnitude;
            // A release farther than 50 pixels keeps the drag direction for this call.
            if (distance < minSwipeDist)
            {
                swipeDirection = SwipeDirection.TAP;
            }
            m_lastDirection = SwipeDirection.ZERO;
        }

        return swipeDirection;
    }

    public int getSwipeDirectionPC()
    {
        int swipeDirection = SwipeDirection.ZERO;

        // No key gives ZERO. Later checks win, so space beats down, down beats up, up beats left,
        // and left beats right.
        if (Input.GetKey(KeyCode.D) || Input.GetKey(KeyCode.RightArrow))
            swipeDirection = SwipeDirection.RIGHT;

        if (Input.GetKey(KeyCode.A) || Input.GetKey(KeyCode.LeftArrow))
            swipeDirection = SwipeDirection.LEFT;

        if (Input.GetKey(KeyCode.W) || Input.GetKey(KeyCode.UpArrow))
            swipeDirection = SwipeDirection.UP;

        if (Input.GetKey(KeyCode.S) || Input.GetKey(KeyCode.DownArrow))
            swipeDirection = SwipeDirection.DOWN;

        if (Input.GetKey(KeyCode.Space))
            swipeDirection = SwipeDirection.TAP;

        return swipeDirection;
    }
}

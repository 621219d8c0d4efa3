/*
 * The view adds up frame time while it updates and raises finished once the total reaches
 * m_introTime, and other code reads finished to move on.
 */
using UnityEngine;

/// <summary>
/// Opening screen; finished turns true once m_introTime seconds have passed.
/// </summary>
public class IntroView : View
{
    //Serialized Fields --------------------------------------------------------------------------
    [SerializeField]
    float                               m_introTime = 3.0f;
    //Serialized Fields --------------------------------------------------------------------------





    //Privates -----------------------------------------------------------------------------------
    float                               m_timer;
    bool                                m_finished;
    //Privates -----------------------------------------------------------------------------------





    //Properties ---------------------------------------------------------------------------------
    public bool finished
    {
        get { return m_finished; }
    }
    //Properties ---------------------------------------------------------------------------------





    //Implemented Functions ----------------------------------------------------------------------
    void Update()
    {
        // Time.deltaTime follows time scale, so a paused game holds the intro.
        m_timer += Time.deltaTime;

        // With the default 3.0 s at 60 fps, finished turns true after about 180 frames.
        if(m_timer >= m_introTime)
        {
            // Nothing here sets finished back to false or resets the timer, so once true it stays
            // true for this instance.
            m_finished = true;
        }
    }
    //Implemented Functions ----------------------------------------------------------------------
}

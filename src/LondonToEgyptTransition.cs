/*
 * Runs a timed transition screen that reports its end through the finished property. open starts a
 * timer that Update advances by frame time until it reaches m_animationTime, or the skip button
 * ends it at once; either path stops the countdown and sets finished. Two public methods play
 * horse sounds for the start and the fade-out of the cut scene.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class LondonToEgyptTransition : View
{
    //Serialized Fields ---------------------------------------------------------------------------
    public float                        m_animationTime;
    public Button                       m_skipButton;
    //Serialized Fields ---------------------------------------------------------------------------





    //Privates ------------------------------------------------------------------------------------
    bool                                m_countDown;
    float                               m_animationTimer;
    bool                                m_finished;
    //Privates ------------------------------------------------------------------------------------


    //Properties ----------------------------------------------------------------------------------
    public bool finished
    {
        // Polled by other code; once true it stays true, as nothing here clears it.
        get { return m_finished; }
    }
    //Properties ----------------------------------------------------------------------------------





    //Implemented Functions -----------------------------------------------------------------------
    public override void open()
    {
        // Opening restarts the timer; ViewController instantiates the view on each open, so
        // m_finished starts false.
        m_countDown     = true;
        m_animationTimer = 0.0f;

        m_skipButton.onClick.AddListener(skip);
    }

    public void OnCutSceneStart()
    {
        SingletonBehaviour<AudioManager>.Instance.play("horse-start", AudioType.background);
        // The second sound starts 0.25 seconds after the first, through a DOTween delayed call.
        DOVirtual.DelayedCall(0.25f, () => { SingletonBehaviour<AudioManager>.Instance.play("horse", AudioType.background); });
    }

    public void OnCutSceneFadingOut()
    {
        SingletonBehaviour<AudioManager>.Instance.play("horse-end", AudioType.background);
    }

    public void Update()
    {
        if(m_countDown)
        {
            // Time.deltaTime follows the time scale, so a time scale of zero halts the countdown.
            // Example: m_animationTime 3 at 60 frames per second finishes after about 180 frames.
            m_animationTimer += Time.deltaTime;

            if(m_animationTimer >= m_animationTime)
            {
                m_countDown = false;
                m_finished     = true;
            }
        }
    }
    //Implemented Functions -----------------------------------------------------------------------





    //Helper Functions ----------------------------------------------------------------------------
    public void skip()
    {
        // The listener is removed on the first skip, so later clicks do nothing more.
        m_skipButton.onClick.RemoveListener(skip);

        m_countDown = false;

        m_finished = true;
    }
    //Helper Functions ----------------------------------------------------------------------------
}

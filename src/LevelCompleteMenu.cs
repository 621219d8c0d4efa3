/*
 * Runs the level-complete popup with restart, quit and next buttons. open plays the shared
 * popup-in animation on the content and background, then wires each button to a private handler,
 * and close unwires them before base.close. Each handler only invokes its event, so what a button
 * does depends entirely on whoever subscribes through the add and remove methods.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class LevelCompleteMenu : View
{
    //Serialized Fields ---------------------------------------------------------------------------
    [SerializeField]
    private Button m_restartButton;

    [SerializeField]
    private Button m_quitButton;

    [SerializeField]
    private Button m_nextButton;

    [SerializeField]
    private CanvasGroup m_background;

    [SerializeField]
    private RectTransform m_content;

    /// <summary>
    /// Each event starts with an empty handler, so the button handlers can invoke it without a null
    /// check even when nobody has subscribed.
    /// </summary>
    event System.Action               m_restartAction = () => { };
    event System.Action               m_quitAction = () => { };
    event System.Action               m_nextAction = () => { };

    //Serialized Fields ---------------------------------------------------------------------------





    //Privates ------------------------------------------------------------------------------------
    CanvasGroup                         m_canvas;
    //Privates ------------------------------------------------------------------------------------


    


    //Implemented Functions -----------------------------------------------------------------------
    public override void open()
    {
        // Fetched again on each open and passed with the content and background to the shared
        // popup-in animation.
        m_canvas = m_content.GetComponent<CanvasGroup>();
        doPopupInAnimation(m_content, m_canvas, m_background);

        // Listeners are added on every open and removed only in close, so each open needs a
        // matching close; two opens in a row would add a second listener and one click would fire
        // the action twice.
        m_restartButton.onClick.AddListener(onRestartButton);
        m_quitButton.onClick.AddListener(onQuitButton);
        m_nextButton.onClick.AddListener(onNextButton);
    }

    public override void close()
    {
        // These remove the same handler methods open added, so after close a click reaches none of
        // the events.
        m_restartButton.onClick.RemoveListener(onRestartButton);
        m_quitButton.onClick.RemoveListener(onQuitButton);
        m_nextButton.onClick.RemoveListener(onNextButton);

        base.close();
    }

    //Implemented Functions -----------------------------------------------------------------------





    //Other Functions -----------------------------------------------------------------------------
    public void addRestartAction(System.Action p_restartAction)
    {
        // Subscribing the same handler twice makes it run twice per click; each remove call takes
        // out one copy.
        m_restartAction += p_restartAction;
    }

    public void removeRestartAction(System.Action p_restartAction)
    {
        m_restartAction -= p_restartAction;
    }

    void onRestartButton()
    {
        // Runs every subscriber in the order they were added; if one throws, the ones after it do
        // not run.
        m_restartAction();
    }



    public void addQuitAction(System.Action p_quitAction)
    {
        m_quitAction += p_quitAction;
    }

    public void removeQuitAction(System.Action p_quitAction)
    {
        m_quitAction -= p_quitAction;
    }

    void onQuitButton()
    {
        m_quitAction();
    }

    

    public void addNextAction(System.Action p_nextAction)
    {
        m_nextAction += p_nextAction;
    }

    public void removeNextAction(System.Action p_nextAction)
    {
        m_nextAction -= p_nextAction;
    }

    void onNextButton()
    {
        m_nextAction();
    }
    //Other Functions -----------------------------------------------------------------------------
}

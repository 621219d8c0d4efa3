/*
 * Runs the pause popup with restart, quit, resume and exit buttons, each forwarding its click to
 * its own subscribable event. open plays the popup-in animation and wires all four buttons. close
 * unwires them and calls base.close, while closeImmediate unwires them and hands
 * base.closeImmediate to doPopupOutAnimation as its callback. Subscribers decide what each button
 * does.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class PauseMenu : View
{
    //Serialized Fields ---------------------------------------------------------------------------
    [SerializeField]
    private Button                    m_restartButton;

    [SerializeField]
    private Button                    m_quitButton;

    [SerializeField]
    private Button                    m_resumeButton;

    [SerializeField]
    private Button                    m_exitButton;

    [SerializeField]
    private CanvasGroup               m_background;

    [SerializeField]
    private RectTransform             m_content;

    /// <summary>
    /// Each event starts with an empty handler, so a click invokes it without a null check.
    /// </summary>
    event System.Action               m_restartAction = () => { };
    event System.Action               m_quitAction    = () => { };
    event System.Action               m_resumeAction  = () => { };
    event System.Action               m_exitAction    = () => { };

    //Serialized Fields ---------------------------------------------------------------------------





    //Privates ------------------------------------------------------------------------------------
    private CanvasGroup               m_canvas;
    //Privates ------------------------------------------------------------------------------------


    


    //Implemented Functions -----------------------------------------------------------------------
    public override void open()
    {
        // Kept in a field because closeImmediate passes it to the out animation, so open must have
        // run first for it to hold the content's CanvasGroup.
        m_canvas = m_content.GetComponent<CanvasGroup>();
        doPopupInAnimation(m_content, m_canvas, m_background);

        // Listeners are added on each open; without a close in between, a second open would make
        // each click fire its action twice.
        m_restartButton.onClick.AddListener(onRestartButton);
        m_quitButton.onClick.AddListener(onQuitButton);
        m_resumeButton.onClick.AddListener(onResumeButton);
        m_exitButton.onClick.AddListener(onExitButton);
    }

    public override void close()
    {
        // Both close paths remove all four listeners, so either one can follow open.
        m_restartButton.onClick.RemoveListener(onRestartButton);
        m_quitButton.onClick.RemoveListener(onQuitButton);
        m_resumeButton.onClick.RemoveListener(onResumeButton);
        m_exitButton.onClick.RemoveListener(onExitButton);
        base.close();
    }

    public override void closeImmediate()
    {
        m_restartButton.onClick.RemoveListener(onRestartButton);
        m_quitButton.onClick.RemoveListener(onQuitButton);
        m_resumeButton.onClick.RemoveListener(onResumeButton);
        m_exitButton.onClick.RemoveListener(onExitButton);
        // Listeners are removed before the out animation starts, so a click during it reaches no
        // event.
        doPopupOutAnimation(m_content, m_canvas, m_background, base.closeImmediate);
    }

    //Implemented Functions -----------------------------------------------------------------------





    //Other Functions -----------------------------------------------------------------------------
    public void addRestartAction(System.Action p_restartAction)
    {
        m_restartAction += p_restartAction;
    }

    public void removeRestartAction(System.Action p_restartAction)
    {
        m_restartAction -= p_restartAction;
    }

    void onRestartButton()
    {
        // Subscribers run in the order added; one that throws stops those after it.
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



    public void addResumeAction(System.Action p_resumeAction)
    {
        // A handler added twice runs twice on resume; each remove call takes out one copy.
        m_resumeAction += p_resumeAction;
    }

    public void removeResumeAction(System.Action p_resumeAction)
    {
        m_resumeAction -= p_resumeAction;
    }

    void onResumeButton()
    {
        m_resumeAction();
    }



    public void addExitAction(System.Action p_exitAction)
    {
        m_exitAction += p_exitAction;
    }

    public void removeExitAction(System.Action p_exitAction)
    {
        m_exitAction -= p_exitAction;
    }

    void onExitButton()
    {
        m_exitAction();
    }
    //Other Functions -----------------------------------------------------------------------------
}

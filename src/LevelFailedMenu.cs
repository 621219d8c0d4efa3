/*
 * Runs the level-failed popup with restart, quit and exit buttons. open plays the popup-in
 * animation and connects each button to a handler that only raises the matching event; close
 * disconnects them and then calls base.close. Callers decide what each press does by subscribing
 * with the add methods and undo it with the remove methods.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class LevelFailedMenu : View
{
    //Serialized Fields ---------------------------------------------------------------------------
    [SerializeField]
    private Button m_restartButton;

    [SerializeField]
    private Button m_quitButton;

    [SerializeField]
    private Button m_exitButton;

    [SerializeField]
    private CanvasGroup m_background;

    [SerializeField]
    private RectTransform m_content;

    /// <summary>
    /// The empty starting handler means an unsubscribed event can still be invoked directly from a
    /// click.
    /// </summary>
    event System.Action               m_restartAction = () => { };
    event System.Action               m_quitAction = () => { };
    event System.Action               m_exitAction = () => { };

    //Serialized Fields ---------------------------------------------------------------------------





    //Privates ------------------------------------------------------------------------------------
    CanvasGroup                         m_canvas;
    //Privates ------------------------------------------------------------------------------------


    


    //Implemented Functions -----------------------------------------------------------------------
    public override void open()
    {
        // The content object needs a CanvasGroup; it is looked up on each open and handed to the
        // popup-in animation.
        m_canvas = m_content.GetComponent<CanvasGroup>();
        doPopupInAnimation(m_content, m_canvas, m_background);

        // Wiring here and unwiring in close must stay paired; opening twice without closing would
        // make one click run its action twice.
        m_restartButton.onClick.AddListener(onRestartButton);
        m_quitButton.onClick.AddListener(onQuitButton);
        m_exitButton.onClick.AddListener(onExitButton);
    }

    public override void close()
    {
        // Undoes exactly the three listeners open added, so clicks stop reaching the events once
        // close runs.
        m_restartButton.onClick.RemoveListener(onRestartButton);
        m_quitButton.onClick.RemoveListener(onQuitButton);
        m_exitButton.onClick.RemoveListener(onExitButton);

        base.close();
    }

    //Implemented Functions -----------------------------------------------------------------------





    //Other Functions -----------------------------------------------------------------------------
    public void addRestartAction(System.Action p_restartAction)
    {
        // A handler added twice runs twice per click; remove takes out one copy per call.
        m_restartAction += p_restartAction;
    }

    public void removeRestartAction(System.Action p_restartAction)
    {
        m_restartAction -= p_restartAction;
    }

    void onRestartButton()
    {
        // Subscribers run in subscription order; an exception in one skips the rest.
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

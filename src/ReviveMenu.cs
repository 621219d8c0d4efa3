/*
 * A death popup whose revive and quit clicks are raised as events for subscribers to handle. open
 * caches the content's CanvasGroup, plays the popup-in animation, starts the heartbeat ambience
 * and hooks both buttons. close unhooks the buttons, stops the heartbeat and plays the popup-out,
 * and base.closeImmediate runs when that animation ends.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// Offered on death: revive (after a rewarded ad) or quit (restart the level). The heartbeat plays
/// while it is open; the quit path stops it in ApplicationGameState.
/// </summary>
public class ReviveMenu : View
{
    //Serialized Fields --------------------------------------------------------------------------
    [SerializeField]
    private Button                    m_reviveButton;

    [SerializeField]
    private Button                    m_quitButton;

    [SerializeField]
    private CanvasGroup               m_background;

    [SerializeField]
    private RectTransform             m_content;

    event System.Action               m_reviveAction = () => { };
    event System.Action               m_quitAction   = () => { };
    //Serialized Fields --------------------------------------------------------------------------





    //Privates -----------------------------------------------------------------------------------
    CanvasGroup                         m_canvas;
    //Privates -----------------------------------------------------------------------------------





    //Implemented Functions ----------------------------------------------------------------------
    public override void open()
    {
        // The group is cached so close can pass the same group to the out animation.
        m_canvas = m_content.GetComponent<CanvasGroup>();
        doPopupInAnimation(m_content, m_canvas, m_background);

        // The heartbeat starts on every open and is stopped in close.
        SingletonBehaviour<AudioManager>.Instance.playHeartbeatAmbient();

        m_reviveButton.onClick.AddListener(onReviveButton);
        m_quitButton.onClick.AddListener(onQuitButton);
    }

    public override void close()
    {
        m_reviveButton.onClick.RemoveListener(onReviveButton);
        m_quitButton.onClick.RemoveListener(onQuitButton);

        // The heartbeat stops as soon as closing begins, not after the fade.
        SingletonBehaviour<AudioManager>.Instance.stopHeartbeatAmbient();
        // The view finishes closing only when the out animation ends.
        doPopupOutAnimation(m_content, m_canvas, m_background, base.closeImmediate);
    }
    //Implemented Functions ----------------------------------------------------------------------





    //Other Functions ----------------------------------------------------------------------------
    public void addReviveAction(System.Action p_reviveAction)
    {
        m_reviveAction += p_reviveAction;
    }

    public void removeReviveAction(System.Action p_reviveAction)
    {
        m_reviveAction -= p_reviveAction;
    }

    void onReviveButton()
    {
        // The revive event fires only on the click; handling the ad and the revival is left to the
        // subscribers.
        m_reviveAction();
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
    //Other Functions ----------------------------------------------------------------------------
}

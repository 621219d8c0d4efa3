/*
 * A popup with achievement, sign-in and sign-out buttons, each handed straight to the controller's
 * game service. open caches the content's CanvasGroup, plays the popup-in animation and hooks the
 * buttons. close unhooks them and plays the popup-out animation, and base.closeImmediate runs only
 * when that animation ends.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The game-services menu (Views/GameServiceMenu): achievements, sign in and sign out. Its close
/// button is forwarded to whoever opened it (GameServiceButton).
/// </summary>
public class GameServiceMenu : View
{
    //Serialized Fields --------------------------------------------------------------------------
    [SerializeField]
    private Button                    m_achievementsButton;

    [SerializeField]
    private Button                    m_signInButton;

    [SerializeField]
    private Button                    m_signOutButton;

    [SerializeField]
    private Button                    m_closeButton;

    [SerializeField]
    private CanvasGroup               m_background;

    [SerializeField]
    private RectTransform             m_content;

    event System.Action               m_closeAction = () => { };
    //Serialized Fields --------------------------------------------------------------------------





    //Privates -----------------------------------------------------------------------------------
    CanvasGroup                         m_canvas;
    //Privates -----------------------------------------------------------------------------------





    //Implemented Functions ----------------------------------------------------------------------
    public override void open()
    {
        // The group is cached here because close passes it to the out animation, so open must run
        // before close.
        m_canvas = m_content.GetComponent<CanvasGroup>();
        doPopupInAnimation(m_content, m_canvas, m_background);

        m_achievementsButton.onClick.AddListener(onAchievementsButton);
        m_signInButton.onClick.AddListener(onSignInButton);
        m_signOutButton.onClick.AddListener(onSignOutButton);
        m_closeButton.onClick.AddListener(onCloseButton);
    }

    public override void close()
    {
        m_achievementsButton.onClick.RemoveListener(onAchievementsButton);
        m_signInButton.onClick.RemoveListener(onSignInButton);
        m_signOutButton.onClick.RemoveListener(onSignOutButton);
        m_closeButton.onClick.RemoveListener(onCloseButton);

        // The listeners come off first, so no button acts while the popup fades out, and the view
        // finishes closing only in the animation's callback.
        doPopupOutAnimation(m_content, m_canvas, m_background, base.closeImmediate);
    }
    //Implemented Functions ----------------------------------------------------------------------





    //Other Functions ----------------------------------------------------------------------------
    public void addCloseAction(System.Action p_closeAction)
    {
        m_closeAction += p_closeAction;
    }

    public void removeCloseAction(System.Action p_closeAction)
    {
        m_closeAction -= p_closeAction;
    }

    void onCloseButton()
    {
        // The menu does not close itself; whoever subscribed closes it through the view
        // controller.
        m_closeAction();
    }

    void onAchievementsButton()
    {
        // All three buttons only forward the click to the controller's game service.
        m_controller.gameService.showAchievements();
    }

    void onSignInButton()
    {
        m_controller.gameService.login();
    }

    void onSignOutButton()
    {
        m_controller.gameService.logout();
    }
    //Other Functions ----------------------------------------------------------------------------
}

/*
 * Each button's click is subscribed in open and unsubscribed in close, and each click raises a
 * matching event that outside code joins or leaves through the add and remove pairs. The prompt
 * layout fades in and out with DOTween, and the cross is placed over its world position and then
 * flown to its slot. open also resets what the last level may have changed: it hides the cross,
 * makes the prompt fully visible again, and shows the remove-ads button only while the
 * REMOVE_ADS_KEY preference is absent.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// In-level overlay: settings (pause), undo, remove-ads, achievements and share buttons, the
/// prompt layout shown until the first move, and the slot the collected cross flies to.
/// </summary>
public class GameHud : View
{
    //Serialized Fields --------------------------------------------------------------------------
    [SerializeField]
    private Button                    m_settingsButton;

    [SerializeField]
    private Button                    m_undoButton;

    [SerializeField]
    private Button                    m_removeAdsButton;

    [SerializeField]
    private Button                    m_achievementsButton;

    [SerializeField]
    private Button                    m_shareButton;

    [SerializeField]
    private CanvasGroup               m_buttonLayout;

    /// <summary>
    /// The cross flies to this container's position, read at the moment the animation starts.
    /// </summary>
    [SerializeField]
    private RectTransform             m_crossContainer;

    [SerializeField]
    private GameObject                m_cross;

    /// <summary>
    /// Each event starts with an empty handler, so it can be raised safely before anything
    /// subscribes and after every added handler has been removed.
    /// </summary>
    event System.Action               m_settingsAction     = () => { };
    event System.Action               m_undoAction         = () => { };
    event System.Action               m_removeAdsAction    = () => { };
    event System.Action               m_achievementsAction = () => { };
    event System.Action               m_shareAction        = () => { };
    //Serialized Fields --------------------------------------------------------------------------





    //Constants ----------------------------------------------------------------------------------
    public const float LAYOUT_FADE_TIME = 0.3f;
    /// <summary>
    /// The cross flight takes 0.6 s, twice the 0.3 s layout fade.
    /// </summary>
    public const float CROSS_MOVE_TIME  = 0.6f;
    //Constants ----------------------------------------------------------------------------------





    //Implemented Functions ----------------------------------------------------------------------
    public override void open()
    {
        // The base opening runs first, so the resets below apply on top of it.
        base.open();

        // The cross shows only once collected; the prompt is up until the first move.
        m_cross.SetActive(false);
        // closeButtonLayout can leave the layout inactive at alpha 0, so both are restored here
        // for the next level.
        m_buttonLayout.gameObject.SetActive(true);
        m_buttonLayout.alpha = 1.0f;

        // Once ads are removed the button has nothing left to sell.
        m_removeAdsButton.gameObject.SetActive(!PlayerPrefs.HasKey(ApplicationController.REMOVE_ADS_KEY));

        // open and close must come in pairs, because a second open before close adds every
        // listener again and each click would then raise its event twice.
        m_settingsButton.onClick.AddListener(onSettingsButton);
        m_undoButton.onClick.AddListener(onUndoButton);
        m_removeAdsButton.onClick.AddListener(onRemoveAdsButton);
        m_achievementsButton.onClick.AddListener(onAchievementsButton);
        m_shareButton.onClick.AddListener(onShareButton);
    }

    public override void close()
    {
        // Listeners come off before base.close, so no click reaches a closed HUD.
        m_settingsButton.onClick.RemoveListener(onSettingsButton);
        m_undoButton.onClick.RemoveListener(onUndoButton);
        m_removeAdsButton.onClick.RemoveListener(onRemoveAdsButton);
        m_achievementsButton.onClick.RemoveListener(onAchievementsButton);
        m_shareButton.onClick.RemoveListener(onShareButton);

        base.close();
    }
    //Implemented Functions ----------------------------------------------------------------------





    //Prompt -------------------------------------------------------------------------------------
    public void openButtonLayout()
    {
        // The object is activated before the fade starts, so the fade can be seen; it runs from
        // the current alpha, for example from 0.4 up to 1 over 0.3 s.
        m_buttonLayout.gameObject.SetActive(true);
        m_buttonLayout.DOFade(1.0f, LAYOUT_FADE_TIME);
    }

    public void closeButtonLayout()
    {
        // The layout is switched off only when the fade completes, so it stays visible while it
        // fades and ends inactive at alpha 0.
        m_buttonLayout.DOFade(0.0f, LAYOUT_FADE_TIME).OnComplete(
        () =>
        {
            m_buttonLayout.gameObject.SetActive(false);
        });
    }
    //Prompt -------------------------------------------------------------------------------------





    //Cross --------------------------------------------------------------------------------------
    /// <summary>
    /// The cross starts on screen where it was collected in the world and moves into its slot.
    /// </summary>
    public void animateCrossToHud(Vector2 p_position)
    {
        m_cross.SetActive(true);
        // The world point becomes screen pixels, so the cross appears right over the spot where it
        // was collected.
        m_cross.transform.position = Camera.main.WorldToScreenPoint(p_position);
        // OutBack overshoots the slot a little before it settles, over 0.6 s.
        m_cross.transform.DOMove(m_crossContainer.position, CROSS_MOVE_TIME).SetEase(Ease.OutBack);
    }

    public void removeCrossFromContainer()
    {
        // This only hides the cross, and the next animateCrossToHud shows it again.
        m_cross.SetActive(false);
    }
    //Cross --------------------------------------------------------------------------------------





    //Other Functions ----------------------------------------------------------------------------
    public void addSettingsAction(System.Action p_settingsAction)
    {
        // Handlers pile up, so each one added runs on every settings click until it is removed.
        m_settingsAction += p_settingsAction;
    }

    public void removeSettingsAction(System.Action p_settingsAction)
    {
        m_settingsAction -= p_settingsAction;
    }

    void onSettingsButton()
    {
        m_settingsAction();
    }



    public void addUndoAction(System.Action p_undoAction)
    {
        m_undoAction += p_undoAction;
    }

    public void removeUndoAction(System.Action p_undoAction)
    {
        m_undoAction -= p_undoAction;
    }

    void onUndoButton()
    {
        m_undoAction();
    }



    public void addRemoveAdsAction(System.Action p_removeAdsAction)
    {
        m_removeAdsAction += p_removeAdsAction;
    }

    public void removeRemoveAdsAction(System.Action p_removeAdsAction)
    {
        m_removeAdsAction -= p_removeAdsAction;
    }

    void onRemoveAdsButton()
    {
        m_removeAdsAction();
    }



    public void addAchievementsAction(System.Action p_achievementsAction)
    {
        m_achievementsAction += p_achievementsAction;
    }

    public void removeAchievementsAction(System.Action p_achievementsAction)
    {
        m_achievementsAction -= p_achievementsAction;
    }

    void onAchievementsButton()
    {
        m_achievementsAction();
    }



    public void addShareAction(System.Action p_shareAction)
    {
        m_shareAction += p_shareAction;
    }

    public void removeShareAction(System.Action p_shareAction)
    {
        m_shareAction -= p_shareAction;
    }

    void onShareButton()
    {
        m_shareAction();
    }
    //Other Functions ----------------------------------------------------------------------------
}

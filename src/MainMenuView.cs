/*
 * Runs the title screen: the play button, a settings panel with music and sound toggles, purchase
 * restore, game services, and an exit confirmation on Escape. open first either shows a
 * cross-promotion popup and defers menu music and intro until it closes, or starts them at once;
 * it then wires the buttons and adapts the layout to platform and device. Settings open and close
 * with scale and fade tweens, and m_settingsOpen records the state that Update uses to route
 * Escape. Play presses go to subscribers of the play event.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class MainMenuView : View
{
    //Serialized Fields ---------------------------------------------------------------------------
    [SerializeField]
    Button                              m_playButton;

    [SerializeField]
    DownPressToggle                     m_musicToggle;

    [SerializeField]
    DownPressToggle                     m_soundToggle;

    [SerializeField]
    Button                              m_restoreButton;

    [SerializeField]
    Button                              m_closeButton;

    [SerializeField]
    Button                              m_settingsButton;

    [SerializeField]
    Button                              m_ralnozoButton;

    [SerializeField]
    GameServiceButton                   m_gameServicesButton;

    [SerializeField]
    RectTransform                       m_settingsMenu;

    [SerializeField]
    RectTransform                       m_settingsContent;

    [SerializeField]
    CanvasGroup                         m_settingsBackground;

    [SerializeField]
    Popup                               m_confirmationPopup;

    [SerializeField]
    RectTransform                       m_titleRect;

    [Header("New Shit")]
    public Button                       m_ralnozoPrivacy;

    /// <summary>
    /// Starts with an empty handler so a play press with no subscribers still invokes cleanly.
    /// </summary>
    event System.Action                 m_playAction    = () => { };
    //Serialized Fields ---------------------------------------------------------------------------





    //Privates ------------------------------------------------------------------------------------
    float                               m_timeInSettingsMenu;

    CanvasGroup                         m_settingsCanvas;
    /// <summary>
    /// Assigned only when the cross-promotion popup is shown; kept so its close event can be
    /// unsubscribed.
    /// </summary>
    PopupController                     m_promoPopup;

    /// <summary>
    /// Set true as the open tween starts and false as the close tween starts, so an Escape during
    /// the closing fade is handled by the other branches.
    /// </summary>
    bool                                m_settingsOpen;
    //Privates ------------------------------------------------------------------------------------





    //Implemented Functions -----------------------------------------------------------------------
    public override void open()
    {
        // Runs before the buttons are wired; when a promotion is showing, music, the intro
        // animation and the toggle states wait for that popup to close.
        initCrossPromotionAds();
        m_settingsCanvas = m_settingsContent.GetComponent<CanvasGroup>();

        m_playButton.onClick.AddListener(onPlayButton);
        m_settingsButton.onClick.AddListener(onSettingsButton);
		m_ralnozoPrivacy.onClick.AddListener (OnRalnozoPrivacyClick);
        m_closeButton.onClick.AddListener(onCloseButton);
        m_musicToggle.addOnClickAction(onToggleMusic);
        m_soundToggle.addOnClickAction(onToggleSound);
        m_ralnozoButton.onClick.AddListener(openRalnozoGames);
        m_gameServicesButton.initialize(m_controller);

        // Restore is wired on iOS and Android and hidden elsewhere; close removes the listener
        // under the same test so the two stay paired.
        if (Application.platform == RuntimePlatform.IPhonePlayer ||
            Application.platform == RuntimePlatform.Android )
        {
            m_restoreButton.onClick.AddListener(restorePurchases);
        }
        else
        {
            m_restoreButton.gameObject.SetActive(false);
        }

        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            m_gameServicesButton.gameObject.SetActive(true);
        }
        else
        {
            m_gameServicesButton.gameObject.SetActive(false);
        }

        // On iPhone X and iPad the play button returns to unit scale and the title sits at y 80;
        // iPhone X also moves the settings button to (-32, -3).
        if (m_controller.isIphoneX || m_controller.isIpad)
        {
            m_playButton.transform.localScale = Vector3.one;
            m_titleRect.anchoredPosition = new Vector2(0, 80.0f);

            if (m_controller.isIphoneX)
            {
                RectTransform rect = m_settingsButton.transform as RectTransform;
                rect.anchoredPosition = new Vector2(-32, -3);
            }
        }
    }

    public override void close()
    {
        m_playButton.onClick.RemoveListener(onPlayButton);
        m_settingsButton.onClick.RemoveListener(onSettingsButton);
        m_closeButton.onClick.RemoveListener(onCloseButton);
        m_musicToggle.removeOnClickAction(onToggleMusic);
        m_soundToggle.removeOnClickAction(onToggleSound);
        m_ralnozoButton.onClick.RemoveListener(openRalnozoGames);
		m_ralnozoPrivacy.onClick.RemoveListener (OnRalnozoPrivacyClick);

        if (Application.platform == RuntimePlatform.IPhonePlayer||
            Application.platform == RuntimePlatform.Android)
        {
            m_restoreButton.onClick.RemoveListener(restorePurchases);
        }

        base.close();
    }
	void OnRalnozoPrivacyClick()
	{
		// Opens a fixed web page through the system handler for URLs.
		Application.OpenURL ("http://www.ralnozo.example/privacy/");
	}
	void openRalnozoGames()
	{
		Application.OpenURL ("http://www.ralnozo.example/");
	}
    //Implemented Functions -----------------------------------------------------------------------





    //Exit Confirmation ---------------------------------------------------------------------------
    void exitApplication()
    {
        // Fades the popup out and deactivates it, then drops both subscriptions before quitting so
        // no handler stays attached.
        m_confirmationPopup.closeSilent();
        m_confirmationPopup.confirmAction -= exitApplication;
        m_confirmationPopup.closeAction   -= removeConfirmationPopup;

        Application.Quit();
    }

    /// <summary>
    /// Cancel path: the same teardown as exitApplication without quitting, so the next Escape
    /// subscribes afresh.
    /// </summary>
    void removeConfirmationPopup()
    {
        m_confirmationPopup.closeSilent();
        m_confirmationPopup.confirmAction -= exitApplication;
        m_confirmationPopup.closeAction   -= removeConfirmationPopup;
    }
    //Exit Confirmation ---------------------------------------------------------------------------





    //Level Button --------------------------------------------------------------------------------
    public void addPlayAction(System.Action p_playAction)
    {
        m_playAction += p_playAction;
    }

    public void removePlayAction(System.Action p_playAction)
    {
        m_playAction -= p_playAction;
    }

    void onPlayButton()
    {
        m_playAction();
    }
    //Level Button --------------------------------------------------------------------------------





    //Settings Buttons ----------------------------------------------------------------------------
    void onSettingsButton()
    {
        m_settingsOpen = true;

        // The panel starts at double size and fully transparent, then tweens over 0.5 seconds to
        // normal size and full opacity; OutBack overshoots slightly before settling.
        m_settingsContent.localScale = Vector3.one * 2.0f;
        m_settingsCanvas.alpha = 0.0f;
        m_settingsBackground.alpha = 0.0f;

        m_settingsMenu.gameObject.SetActive(true);
        m_settingsContent.DOScale(1.0f, 0.5f).SetEase(Ease.OutBack);
        m_settingsCanvas.DOFade(1.0f, 0.5f);
        m_settingsBackground.DOFade(1.0f, 0.5f);
    }

    void onCloseButton()
    {
        m_settingsOpen = false;

        // Reverses the opening tween; the panel is deactivated only when the content fade
        // completes, so it stays visible during the 0.5-second fade.
        m_settingsContent.DOScale(2.0f, 0.5f).SetEase(Ease.InBack);
        m_settingsBackground.DOFade(0.0f, 0.5f);
        m_settingsCanvas.DOFade(0.0f, 0.5f).OnComplete(
        () =>
        {
            m_settingsMenu.gameObject.SetActive(false);
        });
    }

    void onToggleMusic(bool isOn)
    {
        // Passes the toggle's new state straight to the controller; the toggles themselves are set
        // from AudioManager's state in initMainMenu.
        m_controller.setPlayMusic(isOn);
    }

    void onToggleSound(bool isOn)
    {
        m_controller.setPlaySound(isOn);
    }
    //Settings Buttons ----------------------------------------------------------------------------

    void restorePurchases()
    {
        m_controller.restorePurchases();
    }

    //Helper Functions ----------------------------------------------------------------------------
    void Update()
    {
        // Time accumulates only while the panel object is active; from 5 seconds on, the
        // achievement unlock is requested on every such frame.
        if(m_settingsMenu.gameObject.activeSelf)
        {
            m_timeInSettingsMenu += Time.deltaTime;
            if(m_timeInSettingsMenu >= 5.0f)
            {
                m_controller.gameService.unlockThanksAchievement();
            }
        }
        // Escape order: close settings if open, else close the game services menu if open, else
        // show the exit confirmation.
        if(Input.GetKeyDown(KeyCode.Escape))
        {
            if(m_settingsOpen)
            {
                onCloseButton();
            }
            else if(m_gameServicesButton.menuOpen)
            {
                m_gameServicesButton.closeGameServiceMenu();
            }
            else
            {
                // The popup object is activated before open because closeSilent leaves it
                // inactive.
                m_confirmationPopup.gameObject.SetActive(true);
                m_confirmationPopup.open();

                m_confirmationPopup.setBody("Exit Turn Undead?");
                // Detached first, so an Escape while the popup is open does not add a second copy.
                m_confirmationPopup.confirmAction -= exitApplication;
                m_confirmationPopup.closeAction   -= removeConfirmationPopup;
                m_confirmationPopup.confirmAction += exitApplication;
                m_confirmationPopup.closeAction   += removeConfirmationPopup;
            }
        }
    }
    //Helper Functions ----------------------------------------------------------------------------





    //Helper Functions ----------------------------------------------------------------------------
    void onPromoPopupClose()
    {
        CanvasGroup popup = m_controller.viewController.promoPopup;
        // Input is blocked at once so the fading popup takes no clicks during its 0.5-second fade.
        popup.blocksRaycasts = false;
        
        popup.DOFade(0.0f, 0.5f);

        // Unsubscribed before initMainMenu so this handler runs once per subscription.
        m_promoPopup.closeAction -= onPromoPopupClose;

        initMainMenu();
    }



    void initCrossPromotionAds()
    {
        // Without a promotion on screen the menu starts straight away and no popup subscription is
        // made.
        if(!CrossPromotion.instance.crossPromotionCurrentlyDisplayed)
        {
            initMainMenu();
            return;
        }

        CanvasGroup l_promo = m_controller.viewController.promoPopup;

        m_promoPopup = l_promo.GetComponentInChildren<PopupController>();
        m_promoPopup.closeAction += onPromoPopupClose;

        // The popup ignores input while it fades in and accepts it only when the 0.5-second fade
        // completes.
        l_promo.blocksRaycasts = false;
        l_promo.DOFade(1.0f, 0.5f).OnComplete(
        () =>
        {
            l_promo.blocksRaycasts = true;
        });
    }

    void initMainMenu()
    {
        SingletonBehaviour<AudioManager>.Instance.playMenuMusic();
        SingletonBehaviour<AudioManager>.Instance.playTitleAmbient();

        // Plays the play button's "Intro-First" animator state.
        m_playButton.GetComponent<Animator>().Play("Intro-First");

        // Both toggles are set from AudioManager's current music and sound state.
        m_musicToggle.setIsOn(SingletonBehaviour<AudioManager>.Instance.isPlayingMusic());
        m_soundToggle.setIsOn(SingletonBehaviour<AudioManager>.Instance.isPlayingSound());
    }
    //Helper Functions ----------------------------------------------------------------------------
}

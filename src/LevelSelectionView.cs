/*
 * Lets the player step through levels one at a time, showing the number, lock and collected cross
 * for the selected one and starting it only if it is unlocked. open reads level and player data
 * from the controller, starts at the player's current level and wires the buttons. Next and last
 * move the index within the level count, report it to the controller and refresh the display. Play
 * and back, and Escape in Update, are forwarded to subscribers of the level and back events.
 */
using UnityEngine;
using UnityEngine.UI;

public class LevelSelectionView : View
{
    //Serialized Fields ---------------------------------------------------------------------------
    [SerializeField]
    Button                              m_backButton = null;

    [SerializeField]
    Button                              m_playButton = null;

    [SerializeField]
    Button                              m_nextButton = null;

    [SerializeField]
    Button                              m_lastButton = null;

    [SerializeField]
    Text                                m_levelNumber = null;

    [SerializeField]
    GameObject                          m_cross = null;

    [SerializeField]
    GameObject                          m_lock = null;

    [SerializeField]
    private GameServiceButton m_gameServicesButton = null;

    /// <summary>
    /// Both events start with an empty handler, so the button handlers can invoke them with no
    /// subscribers.
    /// </summary>
    event System.Action               m_levelAction = () => { };
    event System.Action               m_backAction = () => { };





    //Privates ------------------------------------------------------------------------------------
    PlayerData                          m_playerData;
    /// <summary>
    /// Used here only for its count, which bounds the selection index.
    /// </summary>
    LevelData                           m_levelData;
    /// <summary>
    /// Zero-based index into the player's level list; the number shown is this plus one.
    /// </summary>
    int                                 m_currentLevel;
    //Privates ------------------------------------------------------------------------------------





    //Implemented Functions -----------------------------------------------------------------------
    public override void open()
    {
    
        m_levelData  = m_controller.levelData;
        m_playerData = m_controller.playerData;

        // The selection starts at whatever level the player data holds as current.
        m_currentLevel = m_playerData.currentLevel;

        m_gameServicesButton.initialize(m_controller);

        // The game services button is shown only on iOS players, though it is initialized on every
        // platform.
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            m_gameServicesButton.gameObject.SetActive(true);
        }
        else
        {
            m_gameServicesButton.gameObject.SetActive(false);
        }

        // Next and last are set before the first refresh, so at level 0 the last button is
        // disabled from the start.
        evaluateButtonInteractability();

        m_backButton.onClick.AddListener(onBackButton);
        m_nextButton.onClick.AddListener(onNextButton);
        m_lastButton.onClick.AddListener(onLastButton);
        m_playButton.onClick.AddListener(onLevelButton);

        updateView();
    }

    public override void close()
    {
        m_backButton.onClick.RemoveListener(onBackButton);
        m_nextButton.onClick.RemoveListener(onNextButton);
        m_lastButton.onClick.RemoveListener(onLastButton);
        m_playButton.onClick.RemoveListener(onLevelButton);

        // Leaving this view also stops the title ambient sound.
        SingletonBehaviour<AudioManager>.Instance.stopTitleAmbient();
        base.close();
    }
    //Implemented Functions -----------------------------------------------------------------------





    //Helper Functions ----------------------------------------------------------------------------
    void updateView()
    {
        // The player's level list is indexed with a bound taken from m_levelData, so it needs at
        // least getCount() entries or this lookup throws.
        PlayerLevelData data = m_playerData.levelData[m_currentLevel];

        // The lock icon and the level number are shown one or the other: a locked level hides its
        // number.
        m_lock.SetActive( !data.unlocked );
        m_levelNumber.gameObject.SetActive( data.unlocked ); 

        // Example: index 4 is displayed as "5".
        m_levelNumber.text = (m_currentLevel + 1).ToString();
        m_cross.SetActive(data.crossCollected);
        

        m_playButton.interactable = data.unlocked;
    }

    void Update()
    {
        // Escape first closes an open game services menu; only when none is open does it act as
        // the back button.
        if(Input.GetKeyDown(KeyCode.Escape))
        {
            if(m_gameServicesButton.menuOpen)
            {
                m_gameServicesButton.closeGameServiceMenu();
            }
            else
            {
                onBackButton();
            }
        }
    }

    //Helper Functions ----------------------------------------------------------------------------





    //Other Functions -----------------------------------------------------------------------------
    public void addLevelAction(System.Action p_levelAction)
    {
        m_levelAction += p_levelAction;
    }

    public void removeLevelAction(System.Action p_levelAction)
    {
        m_levelAction -= p_levelAction;
    }

    void onLevelButton()
    {
        // Unlocked is checked again here, not only through the button's interactable state, so the
        // level event never fires for a locked level.
        PlayerLevelData data = m_playerData.levelData[m_currentLevel];

        if(data.unlocked)
        {
            m_levelAction();
        }
    }



    public void addBackAction(System.Action p_backAction)
    {
        m_backAction += p_backAction;
    }

    public void removeBackAction(System.Action p_backAction)
    {
        m_backAction -= p_backAction;
    }

    void onBackButton()
    {
        m_backAction();
    }

    void onNextButton()
    {
        // Example with 10 levels: getCount() - 1 is 9, so indices 0 through 8 can step forward and
        // index 9 stays put.
        if( m_currentLevel < (m_levelData.getCount() - 1) )
        {
            m_currentLevel++;
            // The controller is told of every step, not just the level finally played.
            m_controller.setCurrentLevel(m_currentLevel);

            updateView();
        }

        // Runs even when the index did not move, keeping both buttons in line with the bounds.
        evaluateButtonInteractability();
    }

    void onLastButton()
    {
        if( m_currentLevel > 0 )
        {
            m_currentLevel--;
            m_controller.setCurrentLevel(m_currentLevel);

            updateView();
        }

        evaluateButtonInteractability();
    }

    /// <summary>
    /// Next is enabled below the last index and last above zero; with a single level both are
    /// disabled.
    /// </summary>
    void evaluateButtonInteractability()
    {
        m_nextButton.interactable = (m_currentLevel < m_levelData.getCount() - 1);
        m_lastButton.interactable = (m_currentLevel > 0);
    }
    //Other Functions -----------------------------------------------------------------------------
}

/*
 * Boots the game and holds its shared services. Awake sets the frame rate, initializes the view,
 * scene and ad controllers and the level data, loads or creates saved progress, and then
 * initializes purchases and game services before it builds the state table. States run as a simple
 * machine: Update forwards each frame to the current state, and changeState calls exit on the old
 * state before enter on the new one. All progress is one JSON string in PlayerPrefs, and most
 * setters write it back at once. Removing ads runs as a coroutine that polls the purchase
 * controller and then raises purchaseFinished.
 */
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Purchasing;
using System.Collections;
using System.Collections.Generic;

public class ApplicationController : MonoBehaviour {
    public const string REMOVE_ADS_KEY = "AdsRemoved";
    public const string REMOVE_ADS_ID = "com.ralnozo.turnundead.noads";

    /// <summary>
    /// PlayerPrefs key under which the whole PlayerData is stored as one JSON string.
    /// </summary>
    public const string PLAYER_DATA = "PLAYER_DATA_1.0";
    
    public const int FPS = 30;

    [SerializeField] private ViewController m_viewController;
    public ViewController viewController { get { return m_viewController; } }

    [SerializeField] private SceneController m_sceneController;
    public SceneController sceneController { get { return m_sceneController; } }

    [SerializeField] private LevelData m_levelData;
	public LevelData levelData { get { return m_levelData; } }

    private PlayerData m_playerData;
    public PlayerData playerData { get { return m_playerData; } }

    [SerializeField] private AdsController m_adsController;
    public AdsController adsController { get { return m_adsController; } }

    [SerializeField] private IAPController m_iapController;
    public IAPController iapController { get { return m_iapController; } }

    [SerializeField] private GameServiceController m_gameService;
    public GameServiceController gameService { get { return m_gameService; } }

    public bool online { get { return Application.internetReachability != NetworkReachability.NotReachable; } }

    public event System.Action<bool> purchaseFinished = delegate { };

    private ApplicationStateDefinition m_current;

    private Dictionary<ApplicationStateDefinition, ApplicationState> m_states;

    private List<ProductDefinition> m_products;

    private Camera m_camera;

    /// <summary>
    /// Camera.aspect is width over height, so a 2436 by 1125 view gives about 2.17 and counts here.
    /// m_camera is set in Awake, so neither property works before then.
    /// </summary>
    public bool isIphoneX {get {return m_camera.aspect > 2.1f;}}

    /// <summary>
    /// A 4:3 view gives 1.33, which is below the 1.4 limit.
    /// </summary>
    public bool isIpad {get {return m_camera.aspect < 1.4f;}}

    void Awake() {
        Application.targetFrameRate = FPS;

        m_viewController.initialize(this);
        m_sceneController.initialize(this);
        m_adsController.initialize(this);
        m_camera = Camera.main;
        // Level data must be initialized before loadPlayerData, which sizes and clamps the saved
        // progress against getCount().
        m_levelData.initialize();

        loadPlayerData();

        m_iapController.initialize(this);
        m_gameService.initialize(this);

        m_states = new Dictionary<ApplicationStateDefinition, ApplicationState>();
        m_states.Add(ApplicationStateDefinition.INTRO, new ApplicationIntroState(this));
        m_states.Add(ApplicationStateDefinition.SERVICE_LOADING, new ApplicationServiceLoadingState(this));
        m_states.Add(ApplicationStateDefinition.MAIN_MENU, new ApplicationMainMenuState(this));
        m_states.Add(ApplicationStateDefinition.LEVEL_SELECTION, new ApplicationLevelSelectionState(this));
        m_states.Add(ApplicationStateDefinition.GAME, new ApplicationGameState(this));
        m_states.Add(ApplicationStateDefinition.END_GAME, new ApplicationEndGameState(this));

        // m_current has not been assigned yet, so the state entered here is the one keyed by the
        // enum's zero value.
        m_states[m_current].enter();
    }

    void Update() {
        if(m_states.ContainsKey(m_current)) m_states[m_current].update();
    }

    /// <summary>
    /// The old state's exit runs before m_current changes, so exit code still runs as the current
    /// state. A key missing from the table is skipped on either side.
    /// </summary>
    public void changeState(ApplicationStateDefinition p_definition) {
        if(m_states.ContainsKey(m_current)) m_states[m_current].exit();

        m_current = p_definition;

        if(m_states.ContainsKey(m_current)) m_states[m_current].enter();
    }

    private void loadPlayerData() {
        if(PlayerPrefs.HasKey(PLAYER_DATA)) {
            m_playerData = JsonUtility.FromJson<PlayerData>(PlayerPrefs.GetString(PLAYER_DATA));

            // Temps contingency if for some reason the unlock and current level
            // does not define the first level as unlocked, then it will overwrite
            // the player data and set first level to unlocked.
            m_playerData.levelData[0].unlocked = true;

            // A save with fewer entries than levels gets a locked entry for each missing level.
            while(m_playerData.levelData.Count < m_levelData.getCount()) m_playerData.levelData.Add(new PlayerLevelData());
        } else {
            m_playerData = new PlayerData();
            m_playerData.currentLevel = 0;
            m_playerData.playSound = true;
            m_playerData.playMusic = true;

            m_playerData.levelData = new List<PlayerLevelData>();

            for(int i = 0; i < m_levelData.getCount(); ++i) {
                PlayerLevelData l_data = new PlayerLevelData();
                l_data.crossCollected = false;

                m_playerData.levelData.Add(l_data);
            }

            m_playerData.levelData[0].unlocked = true;

            save();
        }

        // A save made when more levels existed is clamped to the last level, e.g. currentLevel 15
        // with 12 levels becomes 11.
        if(m_playerData.currentLevel >= m_levelData.getCount())
        {
            m_playerData.currentLevel = m_levelData.getCount() - 1;
        }

        // The loaded settings are pushed into LevelData and AudioManager here, so both match the
        // save from the first frame.
        m_levelData.setCurrentLevel(m_playerData.currentLevel);
        AudioManager.Instance.setPlayMusic(m_playerData.playMusic);
        AudioManager.Instance.setPlaySound(m_playerData.playSound);
    }

    public void restorePurchases() {
        m_iapController.restorePurchases();
    }

    public void buyRemoveAds() {
        StartCoroutine(buyRemoveAdsRoutine());
    }

    /// <summary>
    /// yield return false waits only one frame, so isDone() is polled every frame. purchaseFinished
    /// is then raised with the constant true, whatever the purchase's outcome.
    /// </summary>
    private IEnumerator buyRemoveAdsRoutine() {
        m_iapController.buyRemoveAds();

        while(!m_iapController.isDone()) {
            yield return false;
        }

        purchaseFinished(true);
    }

    /// <summary>
    /// A level is selected only when the save has an entry for it and that entry is unlocked.
    /// Otherwise the call does nothing and nothing is saved.
    /// </summary>
    public void setCurrentLevel(int p_level) {
        if(m_playerData.levelData.Count > p_level) {
            var l_data = m_playerData.levelData[p_level];

            if(l_data.unlocked) {
                m_playerData.currentLevel = p_level;
                m_levelData.setCurrentLevel(p_level);
                save();
            }
        }
    }

    public void setPlayMusic(bool p_isOn) {
        m_playerData.playMusic = p_isOn;
        AudioManager.Instance.setPlayMusic(p_isOn);
        save();
    }

    public void setPlaySound(bool p_isOn) {
        m_playerData.playSound = p_isOn;
        AudioManager.Instance.setPlaySound(p_isOn);
        save();
    }

    /// <summary>
    /// Changes memory only; the change reaches PlayerPrefs on the next save().
    /// </summary>
    public void setCurrentCross(bool p_collected) {
        m_playerData.levelData[m_playerData.currentLevel].crossCollected = p_collected;
    }

    /// <summary>
    /// PlayerPrefs.Save writes to disk right away instead of waiting for the application to quit.
    /// </summary>
    public void save() {
        PlayerPrefs.SetString(PLAYER_DATA, JsonUtility.ToJson(m_playerData));
        PlayerPrefs.Save();
    }
}

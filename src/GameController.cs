/*
 * Runs one level. initialize binds the map, background, clouds and game state machine to the
 * application controller's current level, and sets up a fixed-step logic loop. Each Unity frame,
 * Update moves the camera, reads input into m_inputDirection and pumps that loop. Each logic tick
 * decays the screen shake, applies it to the camera, then advances the state controller and the
 * map. death, levelComplete, undo, revive and togglePause switch states, and pausing saves the
 * current state so that resuming restores it. Kill and step counters on the player data feed
 * achievement reports, and level completion or failure fires the registered actions.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Advertisements;
using UnityEngine.SceneManagement;
using Com.LuisPedroFonseca.ProCamera2D;
using DG.Tweening;

/// <summary>
/// Performs the main logic for the game.
/// </summary>
public class GameController : MonoBehaviour
{
    #region Spare Values

    public const int FINISH_DELAY = 60;
    public const int FINISH_DELAY_FINAL = 330;

    public const int FINISH_WITHOUT_DELAY = 80;

    public const int INTRO_DELAY = 45;

    public const int DEATH_DELAY = 45;

    public const int TURN_DELAY = 3;

    /// <summary>
    /// Logic frames of one side's move; Entity.move covers a tile in 3 frames.
    /// </summary>
    public const int TIME_PER_TURN = 3;

    /// <summary>
    /// Step length in seconds for the logic loop. It is handed to CustomFixedUpdate in initialize
    /// and also sets the wait in the update coroutine; 0.04 s gives roughly 25 ticks per second.
    /// </summary>
    public const float FRAME_TIME = 0.040000003f;

    public const int SHAKE_DISTANCE_MAX = 12;

    /// <summary>
    /// Reciprocal precomputed as a constant, 1/12.
    /// </summary>
    public const float INV_SHAKE_DISTANCE_MAX = 1 / (float)SHAKE_DISTANCE_MAX;

    public const int SCALE = 1;

    public const int PIXELS_PER_UNIT = 32;

    /// <summary>
    /// World units per pixel. updateCamera scales shakeOffset, counted in pixels, by this, so an
    /// offset of 4 moves the camera 0.125 units.
    /// </summary>
    public const float PIXEL_SIZE = 1.0f / PIXELS_PER_UNIT;

    public const float PIXELS_PER_TURN = 1.0f / 3.0f;

    public const float UNDO_GHOST_FADE_DURATION = .6f;

    /// <summary>
    /// Same thresholds as the game service's; the add methods compare against them before asking
    /// the service to report.
    /// </summary>
    public const int VAN_HELSING_VAMPIRE_KILL_COUNT = 100;
    public const int MACHETE_JIM_ZOMBIE_KILL_COUNT = 200;
    public const int HEAD_WALKER_TOTAL_STEPS = 50;

#endregion
    /// <summary>
    /// When set, checkInput reports no direction at all.
    /// </summary>
    public bool m_stopInput;

    public GameStateController m_stateController;

    public MapController m_map;

    public Cloud m_cloud;

    [Header("Victorian Background")]
    public GameObject m_victorianBackground;
    public GameObject m_victorianBackgroundCameraAttachment;
    public Transform m_victorianParallax;
    public Cloud m_victorianClouds;
    public Lightening m_lightening;

    [Header("Lab Background")]
    public GameObject m_labBackground;
    public SpriteRenderer m_labTiledRenderer;

    [Header("Egypt Background")]
    public GameObject m_egyptBackground;
    public SpriteRenderer m_egyptTiledRenderer;

    [Header("Pyramid Background")]
    public GameObject m_pyramidBackground;
    public GameObject m_pyramidBackgroundCameraAttachment;
    public Transform m_pyramidParallax;
    public Cloud m_pyramidClouds;


    /// <summary>
    /// Camera offset in whole pixels. shake sets it, and updateShakes flips its sign every tick
    /// while shrinking it toward zero.
    /// </summary>
    [HideInInspector]
    public Vector2 shakeOffset;

    /// <summary>
    /// For each axis, picks which sign's step is shrunk by one in updateShakes; shake always sets
    /// it to (1, 1).
    /// </summary>
    [HideInInspector]
    public Vector2 shakeDirection;

    [HideInInspector]
    public int turnCount;

    [HideInInspector]
    public int turnFrames;

    [SerializeField]
    private Transform m_hudCrossPrefab;

    private ApplicationController m_controller;

    private string m_levelJson;

    private ProCamera2D m_camera;

    private Player m_player;

    private int m_inputDirection;

    private int m_lastInput;

    /// <summary>
    /// Set when a tap is seen, so that following ZERO readings keep reporting TAP until logicUpdate
    /// clears the flag after a tick.
    /// </summary>
    private bool m_holdingFireAction;

    private bool m_shookLastFrame;

    private bool m_paused;

    private bool m_undoing;

    /// <summary>
    /// State saved by togglePause when pausing and restored when unpausing.
    /// </summary>
    private GameStateDefinition m_lastState;

    private bool m_levelComplete;

    /// <summary>
    /// Both events start with a no-op handler that callers cannot remove, so invoking them in
    /// onLevelComplete or onLevelFailure never meets a null delegate.
    /// </summary>
    private event Action m_levelCompleteAction = () => { };
    private event Action m_levelFailureAction = () => { };

    [SerializeField]
    private float m_frameDelay;

    private float lastFrameTime = 0;

    private Transform m_cross;
    private Tweener m_crossTween;
    private GameHud m_gameHud;

    private PlayerData m_playerData;

    /// <summary>
    /// True when the current level's cross was already collected when the level loaded;
    /// removeCrossFromContainer then keeps the stored flag.
    /// </summary>
    private bool m_lockedCross;
    /// <summary>
    /// Tolerance for the float comparisons in updateShakes.
    /// </summary>
    public float EPSILON = Mathf.Epsilon;

#region get
    public ApplicationController appController
    {
        get { return m_controller; }
    }

    public GameStateController stateController
    {
        get { return m_stateController; }
    }

    public MapController map
    {
        get { return m_map; }
    }

    public Player player
    {
        get { return m_player; }
    }

    public int inputDirection
    {
        get { return m_inputDirection; }
    }

    public Cloud cloud
    {
        get { return m_cloud; }
    }

    public string levelJson
    {
        get { return m_levelJson; }
    }

    public Camera cam
    {
        // Looks the component up on every access.
        get { return m_camera.GetComponent<Camera>(); }
    }

    public bool levelCompleted { get { return m_levelComplete; } }
#endregion

    /// <summary>
    /// Built in initialize around logicUpdate and pumped once per frame from Update.
    /// </summary>
    private CustomFixedUpdate m_logicUpdate;

    /// <summary>
    /// Initialize.
    /// </summary>
    /// <param name="p_controller">P_controller.</param>
    public void initialize(ApplicationController p_controller)
    {
        m_controller = p_controller;
        m_levelJson = m_controller.levelData.getCurrent();

        m_playerData = m_controller.playerData;
        m_lockedCross = m_playerData.levelData[m_playerData.currentLevel].crossCollected;

        m_camera = ProCamera2D.Instance;

        // The map must be initialized before setupBackground, which reads m_map.level to size the
        // background.
        m_map.initialize(this);
        setupBackground();

        // Runs after setupBackground because that method may swap m_cloud for the Victorian or
        // pyramid clouds, and the chosen set is the one that must be initialized.
        m_cloud.initialize(this);

        // Starts the state machine in its intro state.
        m_stateController.initialize(this);

        m_frameDelay = FRAME_TIME;

        m_logicUpdate = new CustomFixedUpdate(FRAME_TIME, logicUpdate);

        AudioManager.Instance.playGameplayMusic(m_controller.levelData.getCurrentIndex());
    }

    private void setupBackground()
    {
        // All six background objects are turned off first, so exactly one set ends up active.
        m_victorianBackground.SetActive(false);
        m_victorianBackgroundCameraAttachment.SetActive(false);
        m_labBackground.SetActive(false);
        m_egyptBackground.SetActive(false);
        m_pyramidBackground.SetActive(false);
        m_pyramidBackgroundCameraAttachment.SetActive(false);

        // Level indices 0–7 get the Victorian set, 8–11 the lab, 12–15 the pyramid, and 16 and up
        // Egypt.
        if (m_controller.levelData.getCurrentIndex() < 8)
        {
            m_victorianBackground.SetActive(true);
            m_victorianBackgroundCameraAttachment.SetActive(true);

            SpriteRenderer backgroundParallax = m_victorianParallax.GetComponent<SpriteRenderer>();
            // Widens the parallax strip to two more than the map width while keeping its height; a
            // 20-wide map gives 22.
            backgroundParallax.size = new Vector2(m_map.level.width + 2, backgroundParallax.size.y);
            m_cloud = m_victorianClouds;
            m_lightening.initialize(this);
        }
        else if (m_controller.levelData.getCurrentIndex() < 12)
        {
            m_labBackground.SetActive(true);
            // Centres the tiled sprite over the map and sizes it to match; a 20×10 map puts it at
            // (9.5, 5.5) with size (20, 10).
            m_labTiledRenderer.transform.position = new Vector2((m_map.level.width * 0.5f) - 0.5f, (m_map.level.height * 0.5f) + 0.5f);
            m_labTiledRenderer.size = new Vector2(m_map.level.width, m_map.level.height);
        }
        else if (m_controller.levelData.getCurrentIndex() < 16)
        {
            m_pyramidBackground.SetActive(true);
            m_pyramidBackgroundCameraAttachment.SetActive(true);

            SpriteRenderer backgroundParallax = m_pyramidParallax.GetComponent<SpriteRenderer>();
            backgroundParallax.size = new Vector2(m_map.level.width + 2, backgroundParallax.size.y);
            m_cloud = m_pyramidClouds;
        }
        else
        {
            m_egyptBackground.SetActive(true);
            m_egyptTiledRenderer.transform.position = new Vector2((m_map.level.width * 0.5f) - 0.5f, (m_map.level.height * 0.5f) + 0.5f);
            m_egyptTiledRenderer.size = new Vector2(m_map.level.width, m_map.level.height);
        }

        // On level index 5, asks for the native rating prompt unless it has been disabled.
        if (m_controller.levelData.getCurrentIndex() == 5 && !EasyMobile.MobileNativeRatingRequest.IsRatingRequestDisabled())
        {
            EasyMobile.MobileNativeRatingRequest.RequestRating();
        }

    }

    /// <summary>
    /// Called to update every single frame.
    /// </summary>
    private void Update()
    {
        // Keeps Camera.main at the ProCamera2D transform's position.
        Camera.main.transform.position = m_camera.transform.position;

        // Input is read before the logic tick, so any tick run this frame sees this frame's
        // direction.
        checkInput();

        m_logicUpdate.Update();
    }

    private void checkInput()
    {
        // Clouds move every frame, even when input is blocked, because this comes before the early
        // return.
        m_cloud.move();

        // While there is no player, or the game is paused, undoing, stopped, or the pointer is
        // over UI, the direction is 0, which has no bits set, not even ZERO.
        if ((null == m_player) || m_paused || m_undoing || isPointerOverUIObject() || m_stopInput)
        {
            m_inputDirection = 0;
            return;
        }

        m_inputDirection = m_player.getInput();

        // Latches taps. A TAP sets the latch, and a later ZERO reading is turned back into TAP
        // while the latch is held. Any other reading releases it, though a second TAP still passes
        // through as TAP. Together with the reset in logicUpdate, a tap survives until a tick
        // consumes it.
        if ((m_inputDirection & SwipeDirection.TAP) != 0 && !m_holdingFireAction)
        {
            m_holdingFireAction = true;
        }
        else if ((m_inputDirection & SwipeDirection.ZERO) != 0 && m_holdingFireAction)
        {
            m_inputDirection = SwipeDirection.TAP;
        }
        else
        {
            m_holdingFireAction = false;
        }
    }

    /// <summary>
    /// Update this instance.
    /// </summary>
    public IEnumerator update()
    {
        // Loops until the coroutine is stopped. The Time.deltaTime it passes is not read by
        // logicUpdate.
        while (true)
        {
            yield return new WaitForSeconds(m_frameDelay);
            logicUpdate(Time.deltaTime);
        }
    }

    public void logicUpdate(float p_delta)
    {
        // The shake is decayed before the camera applies it. A shake of (4, 0) gives x offsets of
        // -4, 3, -3, 2, -2, 1, -1, 0 on successive ticks.
        updateShakes();
        updateCamera();

        m_stateController.update();
        m_map.update();
        if (m_victorianBackground.activeSelf) m_lightening.update();

        // Reset values.
        m_holdingFireAction = false;
    }

    public void levelComplete()
    {
        m_levelComplete = true;
        m_stateController.setState(GameStateDefinition.FINISH);
        // Resets the shared static walk phases on Character.
        Character.playerWalkPhase = 0;
        Character.enemyWalkPhase = 0;
    }

    public void death()
    {
        // Both branches set turnCount before setState, so the value is in place when the new state
        // starts. A pending fall leads to a dive with a planned move; otherwise the plain death
        // state follows.
        m_player.direction = Vector2.zero;

        if (m_player.fallCheck(false))
        {
            m_player.planMove();
            turnCount = TURN_DELAY;
            m_stateController.setState(GameStateDefinition.DEATH_DIVE);
        }
        else
        {
            turnCount = TURN_DELAY;
            m_stateController.setState(GameStateDefinition.DEATH);
        }
    }

    public void undo(bool p_revive = false)
    {
        // Input is blocked for the ghost window even when there is nothing to undo, because the
        // flag is set before the count check.
        m_undoing = true;
        StartCoroutine(stopUndoing());

        // Achievement counting, sound and the rollback only happen when undo history exists.
        // Clouds are rolled back before the map.
        if (0 < m_map.getUndoCount())
        {
            if (p_revive)
            {
                m_controller.gameService.incrementReviveCount();
                AudioManager.Instance.play("Gameplay/Revive");
            }
            else
            {
                m_controller.gameService.incrementUndoCount();
                AudioManager.Instance.play("Gameplay/Undo");
            }

            m_cloud.undo();
            m_map.undo();
        }
    }

    public void revive()
    {
        m_player.revive();
        // togglePause runs before the IDLE switch, so IDLE overrides whatever state unpausing
        // restores. undo(true) then counts the rollback as a revive.
        togglePause();
        m_stateController.setState(GameStateDefinition.IDLE);
        undo(true);
    }

    public IEnumerator stopUndoing()
    {
        // Waits twice the ghost appear length, counted in ticks and converted to seconds.
        yield return new WaitForSeconds(GameGhost.APPEAR_DURATION * FRAME_TIME * 2);
        m_undoing = false;
    }

    public void updateCamera()
    {
        if (!shakeOffset.Equals(Vector2.zero))
        {
            Vector3 position = m_camera.transform.position;
            // z is forced to -10 after adding the offset in world units; an offset of (-4, 0)
            // moves the camera 0.125 units left.
            position += (Vector3)shakeOffset * PIXEL_SIZE;
            position.z = -10;

            m_camera.MoveCameraInstantlyToPosition(position);
            m_shookLastFrame = true;
        }
        else if (m_shookLastFrame)
        {
            m_shookLastFrame = false;
        }
    }

    /// <param name="p_player"></param>
    public void setPlayer(Player p_player)
    {
        m_player = p_player;
        // The camera follows the player offset by half a tile right and up, then snaps straight to
        // it.
        m_camera.AddCameraTarget(m_player.transform, 1, 1, 0, new Vector2(0.5f, 0.5f));
        m_camera.CenterOnTargets();
    }

    /// <param name="p_level"></param>
    public void setCameraBoundries(Level p_level)
    {
        // For a 20×10 level this gives bottom 0.53125, left -0.46875, top 10.5 and right 19.5.
        ProCamera2DNumericBoundaries boundaries = m_camera.GetComponent<ProCamera2DNumericBoundaries>();
        boundaries.BottomBoundary = 0.5f + PIXEL_SIZE;
        boundaries.LeftBoundary = -0.5f + PIXEL_SIZE;
        boundaries.TopBoundary = (float)p_level.height + 0.5f;
        boundaries.RightBoundary = (float)p_level.width - 0.5f;
    }

    /// <param name="p_direction"></param>
    public void shake(Vector2 p_direction, Vector2 p_source)
    {
        // Only sources within 16 units of the player shake the camera. A new shake replaces any
        // running one and resets its direction.
        float distance = Vector2.Distance(p_source, m_player.position);

        if (distance < 16)
        {
            shakeOffset = p_direction;
            shakeDirection = new Vector2(1f, 1f);
        }
    }

    private bool isPointerOverUIObject()
    {
        // Raycasts every UI element under the current mouse position; any hit blocks game input.
        PointerEventData eventDataCurrentPosition = new PointerEventData(EventSystem.current);
        eventDataCurrentPosition.position = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
        List<RaycastResult> results = new List<RaycastResult>();
        EventSystem.current.RaycastAll(eventDataCurrentPosition, results);
        return results.Count > 0;
    }

    public void updateShakes()
    {
        // Truncates toward zero to keep whole pixels, e.g. 2.7 becomes 2.
        shakeOffset.x = (int)shakeOffset.x;
        shakeOffset.y = (int)shakeOffset.y;

        // An axis already at zero does not oscillate.
        if (Math.Abs(shakeOffset.y) > EPSILON)
        {
            shakeOffset.y = -shakeOffset.y;

            if (Math.Abs(shakeDirection.y - 1f) < EPSILON && shakeOffset.y > 0f)
            {
                shakeOffset.y--;
            }
            if (Math.Abs(shakeDirection.y - -1f) < EPSILON && shakeOffset.y < 0f)
            {
                shakeOffset.y++;
            }
        }

        if (Math.Abs(shakeOffset.x) > EPSILON)
        {
            shakeOffset.x = -shakeOffset.x;

            if (Math.Abs(shakeDirection.x - 1f) < EPSILON && shakeOffset.x > 0f)
            {
                shakeOffset.x--;
            }
            if (Math.Abs(shakeDirection.x - -1f) < EPSILON && shakeOffset.x < 0f)
            {
                shakeOffset.x++;
            }
        }
    }

    public void openPrompt()
    {
        // Requires setHud to have been called first.
        m_gameHud.openButtonLayout();
    }

    public void closePrompt()
    {
        m_gameHud.closeButtonLayout();
    }

    public void togglePause()
    {
        m_paused = !m_paused;

        if (m_paused)
        {
            m_lastState = m_stateController.current;
            m_stateController.setState(GameStateDefinition.PAUSE);
        }
        else
        {
            m_stateController.setState(m_lastState);
        }
    }

    public bool isPaused()
    {
        return m_paused;
    }

    public void setHud(GameHud p_hud)
    {
        m_gameHud = p_hud;
    }

    public void animateCrossToHud(Vector2 p_position)
    {
        // Marks the cross as collected before the HUD animation starts.
        m_controller.setCurrentCross(true);

        m_gameHud.animateCrossToHud(p_position);
    }

    public void removeCrossFromContainer()
    {
        // The stored flag is only cleared for a cross that was not already collected when the
        // level loaded.
        if (!m_lockedCross)
            m_controller.setCurrentCross(false);

        m_gameHud.removeCrossFromContainer();
    }

    public void addVampireKill()
    {
        // Crossing a threshold asks the service to report on every later increment too. The remove
        // methods decrement with no floor and send no report.
        m_playerData.vampireKillCount++;
        if (m_playerData.vampireKillCount >= VAN_HELSING_VAMPIRE_KILL_COUNT)
        {
            m_controller.gameService.setVampireKillCountProgress();
        }
    }

    public void removeVampireKill()
    {
        m_playerData.vampireKillCount--;
    }

    public void addMummyKill()
    {
        m_playerData.zombieKillCount++;
        if (m_playerData.zombieKillCount >= MACHETE_JIM_ZOMBIE_KILL_COUNT)
        {
            m_controller.gameService.setMummyKillCountProgress();
        }
    }

    public void removeMummyKill()
    {
        m_playerData.zombieKillCount--;
    }


    public void addWalkOnHeadCount()
    {
        m_playerData.headWalkStepCount++;
        if (m_playerData.headWalkStepCount >= HEAD_WALKER_TOTAL_STEPS)
        {
            m_controller.gameService.setHeadWalkerStepCountProgress();
        }
    }

    public void removeWalkOnHeadCount()
    {
        m_playerData.headWalkStepCount--;
    }

    public void addLevelCompleteAction(Action p_levelCompleteAction)
    {
        m_levelCompleteAction += p_levelCompleteAction;
    }

    public void removeLevelCompleteAction(Action p_levelCompleteAction)
    {
        m_levelCompleteAction -= p_levelCompleteAction;
    }

    public void addLevelFailureAction(Action p_levelFailureAction)
    {
        m_levelFailureAction += p_levelFailureAction;
    }

    public void removeLevelFailureAction(Action p_levelFailureAction)
    {
        m_levelFailureAction -= p_levelFailureAction;
    }

    public void onLevelComplete()
    {
        // Re-checks every threshold and the all-crosses achievement, saves, and only then fires
        // the completion actions.
        m_controller.gameService.setMummyKillCountProgress();
        m_controller.gameService.setVampireKillCountProgress();
        m_controller.gameService.setHeadWalkerStepCountProgress();
        m_controller.gameService.checkForAllCrossesCollected();

        m_controller.save();
        m_levelCompleteAction();
    }

    public void onLevelFailure()
    {
        m_levelFailureAction();
    }
}

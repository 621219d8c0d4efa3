/*
 * Runs a level. enter schedules an interstitial load and loads the Game scene; the HUD opens once
 * the old scene has unloaded, and the GameController is found and wired once the new scene has
 * loaded. Menus, sharing and purchases call togglePause once to pause and again to resume.
 * Completing a level moves to the next level, or to END_GAME after the last; after index 11 a
 * transition view plays first and update finishes the move. A failure offers a revive through a
 * rewarded ad, or a restart. Every path that leaves calls removeListeners before changeState.
 */
using UnityEngine;
using DG.Tweening;
using System.Collections;
using EasyMobile;

public class ApplicationGameState : ApplicationState {
    private GameController m_gameController;
    private LevelData m_levelData;

    private GameHud m_gameHud;
    private LevelCompleteMenu m_levelComplete;
    private LevelFailedMenu m_levelFailure;

    private ReviveMenu m_reviveMenu;
    private PauseMenu m_pauseMenu;

    private GameServiceController m_gameService;

    private LondonToEgyptTransition m_transition;

    public ApplicationGameState(ApplicationController p_controller) : base(p_controller) {}

    public override void enter()
    {
        m_gameService = m_controller.gameService;

        // The interstitial load is deferred 0.8 seconds through a DOTween delayed call instead of
        // running inside enter.
        DOVirtual.DelayedCall(0.8f, m_controller.adsController.loadInterstital);

        // onSceneUnload opens the HUD and onSceneLoad hands it to setHud, so this relies on the
        // unload callback running first.
        m_sceneController.loadScene("Game", onSceneUnload, onSceneLoad);
        m_levelData = m_controller.levelData;
    }

    private void onSceneUnload()
    {
        m_gameHud = m_viewController.open(ViewDefinition.GAME_HUD) as GameHud;
        m_gameHud.addSettingsAction(onSettingsButton);
        m_gameHud.addUndoAction(onUndoButton);
        m_gameHud.addRemoveAdsAction(onRemoveAdsButton);
        m_gameHud.addAchievementsAction(onAchievementsButton);
        m_gameHud.addShareAction(onShareButton);
    }

    private void onSceneLoad()
    {
        // FindObjectOfType returns the first active GameController in the loaded scenes, so the
        // Game scene is expected to contain one.
        m_gameController = GameObject.FindObjectOfType<GameController>();
        m_gameController.initialize(m_controller);
        m_gameController.setHud(m_gameHud);

        m_gameController.addLevelCompleteAction(onLevelComplete);
        m_gameController.addLevelFailureAction(onLevelFailure);
    }

    public override void update()
    {
        if(Input.GetKeyDown(KeyCode.Escape))
        {
            if(m_gameController.isPaused())
            {
                // Only an open pause menu is resumed; the revive menu, a share or a purchase keep
                // their pause.
                if(m_pauseMenu) onResumeButton();
            }
            else
            {
                onSettingsButton();
            }
        }

        // The transition view is polled each frame. Once it reports finished, the level advances
        // as in the other branch of onLevelComplete but without the interstitial, and the
        // reference is cleared so this runs only once.
        if(m_transition != null && m_transition.finished)
        {
            m_gameController.togglePause();
            removeGameHudActions();
            onNextButton();
            m_viewController.close(ViewDefinition.TRANSITION_LONDON_TO_EGYPT);
            m_transition = null;
        }
    }

    /// <summary>
    /// Pauses the game and opens the pause menu. The four handlers added here are removed again by
    /// onResumeButton or removeListeners.
    /// </summary>
    private void onSettingsButton()
    {
        m_gameController.togglePause();

        m_pauseMenu = m_viewController.open(ViewDefinition.PAUSE_MENU) as PauseMenu;
        m_pauseMenu.addRestartAction(onRestartButton);
        m_pauseMenu.addQuitAction(onQuitButton);
        m_pauseMenu.addResumeAction(onResumeButton);
        m_pauseMenu.addExitAction(onExitButton);
    }

    /// <summary>
    /// The game stays paused until purchaseFinished arrives; onPurchaseFinished then unpauses and
    /// unsubscribes itself.
    /// </summary>
    private void onRemoveAdsButton()
    {
        m_gameController.togglePause();
        m_controller.purchaseFinished += onPurchaseFinished;
        m_controller.buyRemoveAds();
    }

    private void onAchievementsButton()
    {
        m_controller.gameService.showAchievements();
    }

    private void onShareButton()
    {
        m_gameController.togglePause();
        m_controller.StartCoroutine(takeShareImage());
    }

    /// <summary>
    /// Capturing after WaitForEndOfFrame reads the fully rendered frame. The game is unpaused only
    /// after the share sheet has been opened and reported to the game service.
    /// </summary>
    private IEnumerator takeShareImage()
    {
        yield return new WaitForEndOfFrame();

        Texture2D shareTexture = MobileNativeShare.CaptureScreenshot();

        yield return new WaitForEndOfFrame();
        MobileNativeShare.ShareTexture2D(shareTexture, "turn-undead-screen-shot", "Play #TurnUndead by @ralnozo and start slayin’ some vampires! 👻⚔\uFE0F🦇");
        
        yield return new WaitForEndOfFrame();

        m_gameService.sharedContent();
        m_gameController.togglePause();
    }

    /// <summary>
    /// The result is not checked: the game unpauses whether or not the purchase succeeded.
    /// </summary>
    private void onPurchaseFinished(bool p_successful)
    {
        m_gameController.togglePause();
        m_controller.purchaseFinished -= onPurchaseFinished;
    }

    /// <summary>
    /// Undoes onSettingsButton: detaches the four menu handlers, closes the menu at once and
    /// unpauses.
    /// </summary>
    private void onResumeButton()
    {
        m_pauseMenu.removeRestartAction(onRestartButton);
        m_pauseMenu.removeQuitAction(onQuitButton);
        m_pauseMenu.removeResumeAction(onResumeButton);
        m_pauseMenu.removeExitAction(onExitButton);

        m_viewController.closeImmediate(ViewDefinition.PAUSE_MENU);
        
        m_gameController.togglePause();
    }

    private void onExitButton()
    {
        removeListeners();
        m_controller.changeState(ApplicationStateDefinition.MAIN_MENU);
    }

    /// <summary>
    /// Re-entering GAME from GAME calls exit and then enter on this same instance, which reloads
    /// the Game scene and rebuilds the HUD and its bindings. The interstitial is requested first.
    /// </summary>
    private void onRestartButton()
    {
        m_controller.adsController.showInterstital();

        removeListeners();
        m_controller.changeState(ApplicationStateDefinition.GAME);
    }

    private void onQuitButton()
    {
        removeListeners();
        m_controller.changeState(ApplicationStateDefinition.LEVEL_SELECTION);
    }

    /// <summary>
    /// Any missing piece of data falls back to the main menu. Otherwise, e.g. at index 4 of 20
    /// levels, level 5 is unlocked, selected and saved, and GAME is entered again. At index 19,
    /// END_GAME follows instead.
    /// </summary>
    private void onNextButton()
    {
        m_levelData = m_controller.levelData;

        if (m_levelData == null) {
            removeListeners();
            m_controller.changeState(ApplicationStateDefinition.MAIN_MENU);
            return;
        }

        if(m_levelData.getCurrentIndex() < m_levelData.getCount() - 1)
        {
            var playerData = m_controller.playerData;

            if (playerData == null) {
                removeListeners();
                m_controller.changeState(ApplicationStateDefinition.MAIN_MENU);
                return;
            }

            var levelData = playerData.levelData;

            if (levelData == null) {
                removeListeners();
                m_controller.changeState(ApplicationStateDefinition.MAIN_MENU);
                return;
            }

            var nextLevelIndex = m_levelData.getCurrentIndex() + 1;

            if (nextLevelIndex >= levelData.Count) {
                removeListeners();
                m_controller.changeState(ApplicationStateDefinition.MAIN_MENU);
                return;
            }

            var nextLevelData = levelData[nextLevelIndex];

            if (nextLevelData == null) {
                removeListeners();
                m_controller.changeState(ApplicationStateDefinition.MAIN_MENU);
                return;
            }

            nextLevelData.unlocked = true; // Hotfix to ensure the player can advance to the next level

            // setCurrentLevel ignores locked entries, so the unlock above has to come first or the
            // level would not change.
            m_controller.setCurrentLevel(nextLevelIndex);
            m_controller.save();

            removeListeners();

            m_controller.changeState(ApplicationStateDefinition.GAME);
        }
        else
        {
            removeListeners();
            m_controller.changeState(ApplicationStateDefinition.END_GAME);
        }
    }

    private void onUndoButton() {
        if(m_gameController.player != null && m_gameController.player.active)
        {
            m_gameController.undo();
        }
    }

    private void onLevelComplete()
    {
        // Index 11 is the same boundary at which AudioManager.playGameplayMusic switches from
        // m_gameplayMusic to m_egyptMusic.
        var lastLondonLevelIndex = 11;

        if (m_controller.levelData.getCurrentIndex() == lastLondonLevelIndex)
        {
            // No pause, interstitial or advance happens here; update does all three once the
            // transition reports finished.
            m_transition = m_viewController.open(ViewDefinition.TRANSITION_LONDON_TO_EGYPT) as LondonToEgyptTransition;
        }
        else
        {
            m_controller.adsController.showInterstital();

            m_gameController.togglePause();
            removeGameHudActions();
            onNextButton();
        }
    }

    private void onLevelFailure()
    {
        m_gameController.togglePause();
        m_reviveMenu = m_viewController.open(ViewDefinition.REVIVE_MENU) as ReviveMenu;
        m_reviveMenu.addReviveAction(onReviveButton);
        m_reviveMenu.addQuitAction(onCancelReviveButton);
    }

    private void onReviveButton()
    {
        m_reviveMenu.removeReviveAction(onReviveButton);
        m_reviveMenu.removeQuitAction(onCancelReviveButton);
        m_viewController.close(ViewDefinition.REVIVE_MENU);
        // The handler is subscribed before showRewardAd because, when no ad is ready, showRewardAd
        // raises false synchronously inside that call.
        m_controller.adsController.onRewardAdComplete += onRewardAdComplete;
        m_controller.adsController.showRewardAd();
    }

    private void onRewardAdComplete(bool p_finished)
    {
        // Unsubscribing first means each ad result is handled once. true revives the player, and
        // false takes the same path as declining the revive.
        m_controller.adsController.onRewardAdComplete -= onRewardAdComplete;

        if (p_finished) {
            m_gameController.revive();
        }
        else {
            onCancelReviveButton();
        }
    }

    private void onCancelReviveButton()
    {
        // Removing a delegate that was never added leaves a C# event unchanged, so this line also
        // serves the direct path from the revive menu's quit button.
        m_controller.adsController.onRewardAdComplete -= onRewardAdComplete;

        AudioManager.Instance.stopHeartbeatAmbient();

        if(m_reviveMenu != null)
        {
            m_reviveMenu.removeReviveAction(onReviveButton);
            m_reviveMenu.removeQuitAction(onCancelReviveButton);
            m_viewController.closeImmediate(ViewDefinition.REVIVE_MENU);
        }

        removeGameHudActions();
        onRestartButton();
    }

    /// <summary>
    /// Detaches every handler this state added and closes its menus and the HUD. The if checks use
    /// Unity's object test, which is false for a missing or destroyed view.
    /// </summary>
    private void removeListeners()
    {
        if(m_pauseMenu) 
        {
            m_pauseMenu.removeRestartAction(onRestartButton);
            m_pauseMenu.removeQuitAction(onQuitButton);
            m_pauseMenu.removeResumeAction(onResumeButton);
            m_pauseMenu.removeExitAction(onExitButton);

            m_viewController.close(ViewDefinition.PAUSE_MENU);
        }
        
        if(m_levelComplete) 
        {
            m_levelComplete.removeRestartAction(onRestartButton);
            m_levelComplete.removeQuitAction(onQuitButton);
            m_levelComplete.removeNextAction(onNextButton);

            m_viewController.close(ViewDefinition.LEVEL_COMPLETE);
        }

        if(m_levelFailure) 
        {
            m_levelFailure.removeRestartAction(onRestartButton);
            m_levelFailure.removeQuitAction(onQuitButton);
            m_levelFailure.removeExitAction(onExitButton);

            m_viewController.close(ViewDefinition.LEVEL_FAILURE);
        }

        removeGameHudActions();
        m_viewController.close(ViewDefinition.GAME_HUD);

        m_gameController.removeLevelCompleteAction(onLevelComplete);
        m_gameController.removeLevelFailureAction(onLevelFailure);
    }

    /// <summary>
    /// Also called on its own by the level-complete and decline paths before they move on.
    /// </summary>
    private void removeGameHudActions()
    {
        m_gameHud.removeSettingsAction(onSettingsButton);
        m_gameHud.removeUndoAction(onUndoButton);
        m_gameHud.removeRemoveAdsAction(onRemoveAdsButton);
        m_gameHud.removeShareAction(onShareButton);
        m_gameHud.removeAchievementsAction(onAchievementsButton);
    }
}

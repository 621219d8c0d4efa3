/*
 * Connects the player to the platform game service and reports achievements. initialize hooks the
 * login callbacks and starts the service if needed; login and showAchievements also start it, and
 * OnDisable unhooks the callbacks. Counter achievements report full progress once the player data
 * counter reaches its threshold, on every call past it. One-off achievements keep a PlayerPrefs
 * flag, set and saved before reporting, so each is sent at most once per stored preferences.
 */
using System.Linq;
using EasyMobile;
using UnityEngine;
using UnityEngine.SocialPlatforms;

public class GameServiceController : MonoBehaviour
{
    public const int VAN_HELSING_VAMPIRE_KILL_COUNT = 100;
    public const int MACHETE_JIM_ZOMBIE_KILL_COUNT = 200;
    public const int HEAD_WALKER_TOTAL_STEPS = 50;
    public const int TIME_INSIDE_CREDITS_MENU = 5;

    private int m_loginAttempts;

    private ApplicationController m_controller;

    private PlayerData m_playerData;

    /// <summary>
    /// The callbacks are registered before Init, so a login result raised during Init reaches them.
    /// playerData must already exist on the controller.
    /// </summary>
    public void initialize(ApplicationController p_controller)
    {
        m_controller = p_controller;
        m_playerData = m_controller.playerData;

        // Register callbacks
        GameServiceManager.UserLoginSucceeded += onUserLoginSucceeded;
        GameServiceManager.UserLoginFailed += onUserLoginFailed;

        // Initialize the Game Service
        if (!GameServiceManager.IsInitialized())
        {
            GameServiceManager.Init();
        }
    }

    private void OnDisable()
    {
        // Remove callbacks
        GameServiceManager.UserLoginSucceeded -= onUserLoginSucceeded;
        GameServiceManager.UserLoginFailed -= onUserLoginFailed;
    }

    /// <summary>
    /// Reports whether the service is initialized, not whether a separate sign-in has happened.
    /// </summary>
    public bool loggedIn()
    {
        return GameServiceManager.IsInitialized();
    }

    public void login()
    {
        if (!GameServiceManager.IsInitialized())
        {
            GameServiceManager.Init();
        }
    }

    public void logout()
    {
        GameServiceManager.SignOut();
    }

    /// <summary>
    /// When the service is not yet initialized, this starts it instead of showing the UI, so the
    /// caller must ask again.
    /// </summary>
    public void showAchievements()
    {
        if (GameServiceManager.IsInitialized())
        {
            GameServiceManager.ShowAchievementsUI();
        }
        else
        {
            GameServiceManager.Init();
        }
    }

    private void onUserLoginSucceeded()
    {
        Debug.LogFormat("User login successful {0}", Social.localUser.id);
    }

    private void onUserLoginFailed()
    {
        Debug.LogWarning("User login failed!");
    }

    /// <summary>
    /// There is no flag here, so every call at or above 100 kills reports again.
    /// </summary>
    public void setVampireKillCountProgress()
    {
        if(m_playerData.vampireKillCount >= VAN_HELSING_VAMPIRE_KILL_COUNT)
        {
            GameServiceManager.ReportAchievementProgress("Slay 100 Vampires", 100);
        }
    }

    public void setMummyKillCountProgress()
    {
        if (m_playerData.zombieKillCount >= MACHETE_JIM_ZOMBIE_KILL_COUNT)
        {
            GameServiceManager.ReportAchievementProgress("Mummy Slayer", 100);
        }
    }

    public void setHeadWalkerStepCountProgress()
    {
        if(m_playerData.headWalkStepCount >= HEAD_WALKER_TOTAL_STEPS)
        {
            GameServiceManager.ReportAchievementProgress("Stand On Heads", 100);
        }
    }

    public void incrementUndoCount()
    {
        // A stored 0 means not yet unlocked. The flag is written and saved before reporting, so a
        // later call skips the report.
        int undoCount = PlayerPrefs.GetInt("Undo", 0);
               
        if(undoCount == 0)
        {
            PlayerPrefs.SetInt("Undo", 1);
            PlayerPrefs.Save();
            GameServiceManager.ReportAchievementProgress("Undo", 100);
        }
    }

    public void incrementReviveCount()
    {
        int reviveCount = PlayerPrefs.GetInt("Revive", 0);

        // Uses <= 0 rather than == 0, so a negative stored value also unlocks.
        if(reviveCount <= 0)
        {
            reviveCount = 1;
            PlayerPrefs.SetInt("Revive",reviveCount);
            PlayerPrefs.Save();
            GameServiceManager.ReportAchievementProgress("Revive", 100);

        }
    }


    public void sharedContent()
    {
        int shareCount = PlayerPrefs.GetInt("Share", 0);
       
        if (shareCount == 0)
        {
            shareCount = 1;
            PlayerPrefs.SetInt("Share", shareCount);
            PlayerPrefs.Save();
            GameServiceManager.ReportAchievementProgress("Share", 100);
        }
    }

    public void defeatPharaoh()
    {
        int pharaohKillCount = PlayerPrefs.GetInt("Pharaoh Slayer", 0);

        if (pharaohKillCount == 0)
        {
            pharaohKillCount = 1;
            PlayerPrefs.SetInt("Pharaoh Slayer", pharaohKillCount);
            PlayerPrefs.Save();
            GameServiceManager.ReportAchievementProgress("Pharaoh Slayer", 100);
        }
    }

    public void checkForAllCrossesCollected()
    {
        int hasCheckedForAllCrosses  = PlayerPrefs.GetInt("All Crosses", 0);

        // Any is true when some level lacks its cross. An empty level list counts as all collected
        // and unlocks the achievement.
        bool hasMissingCross = m_playerData.levelData.Any(level => level.crossCollected == false);
        if (!hasMissingCross && hasCheckedForAllCrosses == 0)
        {
            hasCheckedForAllCrosses = 1;
            PlayerPrefs.SetInt("All Crosses", hasCheckedForAllCrosses);
            PlayerPrefs.Save();
            GameServiceManager.ReportAchievementProgress("All Crosses", 100);
        }


    }

    public void unlockThanksAchievement()
    {
        int hasUnlockedThanks = PlayerPrefs.GetInt("Thanks for Caring!", 0);

        if (hasUnlockedThanks == 0)
        {
            hasUnlockedThanks = 1;
            PlayerPrefs.SetInt("Thanks for Caring!", hasUnlockedThanks);
            PlayerPrefs.Save();
            GameServiceManager.ReportAchievementProgress("Thanks for Caring!", 100);
        }
    }
}

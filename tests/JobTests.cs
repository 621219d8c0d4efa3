// One test per job of the design (../shared/DESIGN.md, "Jobs"): the player program runs a command
// script in a fresh save folder, and the test reads what it printed.
using System.IO;
using System.Linq;
using Xunit;
using static PlayerRun;

/// <summary>
/// Each test starts the player with one script of commands separated by semicolons and reads what
/// it printed. The tests use Shows as the blocks from the script's show commands, indexed from zero
/// in script order, and InOrder as a check that the listed lines appear in that order, with other
/// lines allowed between them.
/// </summary>
public class JobTests
{
    [Fact]
    public void J01_StartShowsTheIntroUntilATapOrItsEndThenTheMainMenu()
    {
        // The intro is open after one second. The tap closes it at once, but the main menu's
        // opening is only required after the following "seconds 2", not right after the tap.
        string l_tapped = Run("seconds 1;show;tap;seconds 2;show");
        InOrder(l_tapped, "GameServices: sign in local user", "view opened: IntroScreen", "> show", "view: IntroScreen", "> tap",
            "view closed: IntroScreen", "> seconds 2", "view opened: MainMenu", "> show", "scene: MainMenu", "view: MainMenu");
        // Without a tap the intro is still up at three seconds and the menu is up at six, so the
        // intro ends by itself somewhere in between.
        string l_waited = Run("seconds 3;show;seconds 3;show");
        Assert.Contains("view: IntroScreen", Shows(l_waited)[0]);
        Assert.Contains("view: MainMenu", Shows(l_waited)[1]);
    }

    [Fact]
    public void J02_MainMenuSettingsLinksServicesAndExit()
    {
        string l_dir = NewDir();
        // The settings changes land in l_dir, which the asserts after the run read back from the
        // saved data. The IPhonePlayer argument selects the platform the run reports.
        string l_output = Run(Menu + "click settingsButton;toggle musicToggle;click restoreButton;seconds 5;click ralnozoPrivacy;click ralnozoButton;" +
            "key Escape;seconds 1;click gameServicesButton;click achievementsButton;click signOutButton;key Escape;seconds 1;" +
            "key Escape;click closeButton;seconds 1;show;key Escape;seconds 1;key Escape;click confirmButton", l_dir, "IPhonePlayer");
        // The restore popup must close within the five idle seconds. Both link buttons must print
        // their URL before the first Escape is handled.
        InOrder(l_output, "> click restoreButton", "Store: restore purchases", "> seconds 5", "view closed: Popup",
            "GameServices: achievement Thanks for Caring! 100%", "OpenURL http://www.ralnozo.example/privacy/", "OpenURL http://www.ralnozo.example/",
            // the first Escape closed the settings, so the second closes the services menu, the third asks to exit
            "> key Escape", "> click gameServicesButton", "view opened: GameServiceMenu", "GameServices: achievements: Thanks for Caring! 100%",
            "GameServices: sign out", "> key Escape", "view closed: GameServiceMenu", "> key Escape", "> click closeButton", "> show",
            "> key Escape", "> click confirmButton", "Quit");
        // The first show comes after closeButton dismissed the exit popup that the third Escape
        // opened, so the popup's question must no longer be shown.
        Assert.DoesNotContain("Exit Turn Undead?", Shows(l_output)[0]);
        // a second Escape while the exit popup is open, then one confirmation: one quit
        Assert.Single(l_output.Split('\n'), l => l == "Quit");
        // musicToggle was toggled once, so playMusic is saved as false; soundToggle was never
        // touched, so playSound stays true.
        Assert.False(SavedData(l_dir).GetProperty("playMusic").GetBoolean());
        Assert.True(SavedData(l_dir).GetProperty("playSound").GetBoolean());
        // a save with fewer level entries than levels and its current level past them: play goes to level selection
        string l_short = Run(Menu + "click playButton;seconds 3;show", Save(13, 2, null, "", 12));
        // Play must end on level selection with a lock shown, not on the game HUD, and nothing in
        // the run may print an exception.
        Assert.Contains("view: LevelSelection", Shows(l_short)[0]);
        Assert.Contains("scene: LevelSelection", Shows(l_short)[0]);
        Assert.Contains("lock: shown", Shows(l_short)[0]);
        Assert.DoesNotContain("Exception", l_short);
    }

    [Fact]
    public void J02_ACrossPromotionHoldsTheMainMenuUntilItsCloseButton()
    {
        // The promotion is open while the menu waits, so the menu music line must be absent from
        // everything printed before the close click.
        string l_output = Run(Menu + "click promoCloseButton;seconds 1;click playButton;seconds 4;show", p_promotion: true);
        Assert.DoesNotContain("menuMusic", l_output.Split("> click promoCloseButton")[0]);
        // The ambient track and the menu music only start after the promotion closes, and after
        // that the play button leads to the HUD within four seconds.
        InOrder(l_output, "view opened: MainMenu", "> click promoCloseButton", "Audio: play titleAmbient", "Audio: play menuMusic", "> click playButton");
        Assert.Contains("view: GameHud", Shows(l_output)[0]);
    }

    [Fact]
    public void J03_LevelSelectionBrowsesShowsLocksAndCrossesPlaysAndGoesBack()
    {
        // The script reaches level selection three times, leaving once by backButton and once by
        // Escape, both back to the main menu. On the third visit it browses with lastButton and
        // nextButton, then plays.
        string l_output = Run(Menu + "click playButton;seconds 3;show;click backButton;seconds 3;click playButton;seconds 3;key Escape;seconds 3;" +
            "click playButton;seconds 3;click lastButton;show;click nextButton;show;click lastButton;click playButton;seconds 4;show", Save(2, 2, i => i < 2));
        string[] l_shows = Shows(l_output);
        // On entry the selection shows a lock and no level number.
        Assert.Contains("view: LevelSelection", l_shows[0]);
        Assert.Contains("lock: shown", l_shows[0]);
        Assert.DoesNotContain("levelNumber", l_shows[0]);
        InOrder(l_output, "> click backButton", "view opened: MainMenu", "> click playButton", "view opened: LevelSelection",
            "> key Escape", "view opened: MainMenu", "> click playButton", "view opened: LevelSelection");
        // After lastButton the second show has a level number of 2, a cross and no lock.
        // nextButton then shows a lock again. lastButton and play then start the game idle on
        // level 1, Stake and Crate.
        Assert.Contains("levelNumber: 2", l_shows[1]);
        Assert.Contains("cross: shown", l_shows[1]);
        Assert.DoesNotContain("lock: shown", l_shows[1]);
        Assert.Contains("lock: shown", l_shows[2]);
        Assert.Contains("state: IDLE", l_shows[3]);
        Assert.Contains("level: 1 Stake and Crate", l_shows[3]);
    }

    [Fact]
    public void J04_PlayALevelWithSwipesAndKeys()
    {
        // Keys act like swipes. D and RightArrow each move one cell: together with two right
        // swipes they take the player from (2,3) to (6,3), four steps. Three more right swipes
        // reach (9,3), and W moves the player up to the ladder at (9,4). UpArrow and a last right
        // swipe then win the level.
        string l_output = Run(Play + "show;swipe right;seconds 1;show;key Space;seconds 2;show;key D;seconds 1;key RightArrow;seconds 1;swipe right;seconds 1;" +
            "swipe right;seconds 1;show;swipe right;seconds 1;swipe right;seconds 1;swipe right;seconds 1;key W;seconds 1;show;key UpArrow;seconds 1;swipe right;seconds 3",
            Save(1, 2));
        string[] l_shows = Shows(l_output);
        Assert.Contains("entity: WalkerMC (5,3)", l_shows[0]);
        Assert.Contains("entity: CrateMC (6,3)", l_shows[0]);
        Assert.Contains("entity: LadderMC (9,4)", l_shows[0]);
        // One right swipe puts the player at (2,3), and the walker moves from (5,3) to (4,3) on
        // the same turn.
        Assert.Contains("player: (2,3) alive", l_shows[1]);
        Assert.Contains("entity: WalkerMC (4,3)", l_shows[1]);
        // Space fires: the shot, the vampire's death and the reload must sound in that order, and
        // the walker is gone from the next show.
        InOrder(l_output, "> key Space", "Audio: play Hunter/Shoot", "Audio: play Vampire/Death", "Audio: play Hunter/Reload");
        Assert.DoesNotContain("WalkerMC", l_shows[2]);
        Assert.Contains("player: (6,3) alive", l_shows[3]);
        Assert.Contains("entity: CrateMC (7,2)", l_shows[3]);
        Assert.Contains("player: (9,4) alive", l_shows[4]);
        InOrder(l_output, "Audio: play Crate/Move", "> key W", "> key UpArrow", "Audio: play Gameplay/Win");
        Assert.DoesNotContain("Hunter/Death", l_output);
    }

    [Theory]
    [InlineData(2, "Gameplay/Switch|Gameplay/TrapDoor|Door/Open")]
    [InlineData(3, "Stake/Pin")]
    [InlineData(4, "reflector|Portcullis/Move")]
    [InlineData(5, "Vampire/Spawn|Zombie/Death|Zombie/Rise")]
    [InlineData(6, "Werewolf/Death")]
    [InlineData(7, "skeleton-hit")]
    [InlineData(8, "AcidWalker/Death")]
    [InlineData(9, "Stake/Death")]
    [InlineData(10, "Gameplay/Switch|Dracula/Death")]
    [InlineData(12, "Skull/Shoot|mummyDeath|Fireball/Death")]
    public void J05_EveryShippedLevelIsSolvedByItsEntitiesRules(int p_index, string p_lines)
    {
        // Each row gives a shipped level index and sound lines, separated by "|", that only that
        // level's entities produce. Every one of them, plus the win sound, must appear, with no
        // hunter death, exception or logged error.
        string l_output = Run(Play + Moves(Solutions[p_index]) + "seconds 4;show", Save(p_index, 14));
        Assert.All(p_lines.Split('|').Append("Audio: play Gameplay/Win"), l => Assert.Contains(l, l_output));
        Assert.DoesNotContain("Hunter/Death", l_output);
        Assert.DoesNotContain("Exception", l_output);
        Assert.DoesNotContain("Error:", l_output);
    }

    [Fact]
    public void J06_UndoRewindsOneTurn()
    {
        // Two right swipes move the player from (1,2) to (3,2) and pick up the cross there,
        // leaving two undo steps. One undo returns to (2,2) with the BonusMC entity back on (3,2)
        // and one step left.
        string l_output = Run(Play + "swipe right;seconds 1;swipe right;seconds 1;show;click undoButton;seconds 1;show;click undoButton;click undoButton;seconds 1;show");
        string[] l_shows = Shows(l_output);
        Assert.Contains("player: (3,2) alive", l_shows[0]);
        Assert.Contains("cross: shown", l_shows[0]);
        Assert.Contains("undo: 2", l_shows[0]);
        Assert.Contains("player: (2,2) alive", l_shows[1]);
        Assert.Contains("entity: BonusMC (3,2)", l_shows[1]);
        Assert.DoesNotContain("cross: shown", l_shows[1]);
        Assert.Contains("undo: 1", l_shows[1]);
        // Of the last two clicks only the first has a turn to rewind; the second finds none, and
        // the player stays at (1,2) with a count of 0.
        Assert.Contains("player: (1,2) alive", l_shows[2]);
        Assert.Contains("undo: 0", l_shows[2]);
        InOrder(l_output, "> click undoButton", "Audio: play Gameplay/Undo");
    }

    [Fact]
    public void J07_PauseResumesRestartsQuitsAndExits()
    {
        // There are seven shows, in order: pause menu opened by the button, resumed, paused by
        // Escape, resumed by Escape, after restart, after quit, and after play then Escape then
        // exit.
        string l_output = Run(Play + "swipe right;seconds 1;click settingsButton;show;click resumeButton;seconds 1;show;key Escape;show;key Escape;seconds 1;show;" +
            "click settingsButton;click restartButton;seconds 4;show;key Escape;click quitButton;seconds 4;show;click playButton;seconds 4;" +
            "key Escape;click exitButton;seconds 4;show");
        string[] l_shows = Shows(l_output);
        Assert.Contains("view: PauseMenu", l_shows[0]);
        Assert.Contains("state: PAUSE", l_shows[0]);
        Assert.DoesNotContain("PauseMenu", l_shows[1]);
        Assert.Contains("state: IDLE", l_shows[1]);
        Assert.Contains("view: PauseMenu", l_shows[2]);
        Assert.Contains("state: IDLE", l_shows[3]);
        // The restart puts the player back on the start cell (1,2) and clears the undo steps.
        Assert.Contains("player: (1,2) alive", l_shows[4]);
        Assert.Contains("undo: 0", l_shows[4]);
        Assert.Contains("view: LevelSelection", l_shows[5]);
        Assert.Contains("scene: MainMenu", l_shows[6]);
        Assert.Contains("view: MainMenu", l_shows[6]);
    }

    [Fact]
    public void J08_LevelCompleteSavesUnlocksPacesInterstitialsAndGoesOn()
    {
        string l_dir = NewDir();
        // Three levels are solved in a row, with seven seconds after each win. Only the third
        // completion shows an interstitial, and there is exactly one.
        string l_output = Run(Play + Moves(Solutions[0]) + "seconds 7;" + Moves(Solutions[1]) + "seconds 7;" + Moves(Solutions[2]) + "seconds 7;show", l_dir);
        InOrder(l_output, "Gameplay/Win", "Gameplay/Win", "Gameplay/Win", "Ads: interstitial shown");
        Assert.Single(l_output.Split('\n'), l => l == "Ads: interstitial shown");
        Assert.Contains("level: 3 Stake Step", Shows(l_output).Last());
        Assert.Equal(3, SavedData(l_dir).GetProperty("currentLevel").GetInt32());
        // Range(0, 14) with i < 4 gives true for entries 0 to 3 and false for 4 to 13. Solving
        // levels 0, 1 and 2 unlocks entries up to 3, and level 3 becomes current.
        Assert.Equal(Enumerable.Range(0, 14).Select(i => i < 4), SavedData(l_dir).GetProperty("levelData").EnumerateArray().Select(l => l.GetProperty("unlocked").GetBoolean()));
    }

    [Fact]
    public void J09_FailureOffersAReviveOrARestart()
    {
        // the pause menu opened and closed first; an Escape under the revive menu keeps the game paused
        string l_output = Run(Play + "key Escape;key Escape;seconds 1;swipe right;seconds 1;swipe right;seconds 3;key Escape;seconds 1;show;click reviveButton;seconds 2;show;" +
            "swipe right;seconds 3;click quitButton;seconds 4;show", Save(1, 2));
        string[] l_shows = Shows(l_output);
        // The second right swipe from (2,3) kills the player at (3,3). The revive menu then holds
        // the game in PAUSE, even through the Escape.
        Assert.Contains("view: ReviveMenu", l_shows[0]);
        Assert.Contains("state: PAUSE", l_shows[0]);
        Assert.Contains("player: (3,3) dead", l_shows[0]);
        InOrder(l_output, "> click reviveButton", "Ads: rewarded ad watched", "Audio: play Gameplay/Revive", "view closed: ReviveMenu");
        // The revive rewinds the fatal move: the player is back on (2,3), idle, with the one
        // earlier move still undoable.
        Assert.Contains("player: (2,3) alive", l_shows[1]);
        Assert.Contains("state: IDLE", l_shows[1]);
        Assert.Contains("undo: 1", l_shows[1]);
        InOrder(l_output, "> click quitButton", "view closed: ReviveMenu", "view opened: GameHud");
        // The quit button restarts the level: the player and the walker return to their start
        // cells (1,3) and (5,3), and there is nothing to undo.
        Assert.Contains("player: (1,3) alive", l_shows[2]);
        Assert.Contains("entity: WalkerMC (5,3)", l_shows[2]);
        Assert.Contains("undo: 0", l_shows[2]);
    }

    [Fact]
    public void J10_HudRemoveAdsShareAndAchievements()
    {
        string l_dir = NewDir();
        string l_output = Run(Play + "click removeAdsButton;seconds 1;show;seconds 1.5;show;seconds 3;show;swipe right;seconds 1;show;" +
            "click shareButton;seconds 1;click achievementsButton", l_dir);
        string[] l_shows = Shows(l_output);
        // The purchase prints as unpaid. The game is paused one second in, the failure popup is up
        // at 2.5 seconds, and it is gone at 5.5 seconds with the game idle again.
        Assert.Contains("Store: purchase RemoveAds unpaid", l_output);
        Assert.Contains("state: PAUSE", l_shows[0]);
        Assert.Contains("body: sorry, your purchase has failed", l_shows[1]);
        Assert.DoesNotContain("Popup", l_shows[2]);
        Assert.Contains("state: IDLE", l_shows[2]);
        Assert.Contains("player: (2,2) alive", l_shows[3]);
        // A failed purchase must leave no AdsRemoved entry in the prefs file of the save folder.
        Assert.DoesNotContain("AdsRemoved", File.ReadAllText(Path.Combine(l_dir, "playerprefs.json")));
        InOrder(l_output, "> click shareButton", "Share: screenshot captured", "Share: turn-undead-screen-shot", "GameServices: achievement Share 100%",
            "> click achievementsButton", "GameServices: achievements: Share 100%");
    }

    [Fact]
    public void J11_CrossesAreCollectedToTheHudSavedAtCompletionAndAllCountedOnce()
    {
        string l_dir = Save(0, 1, i => i > 0);
        string l_output = Run(Play + "swipe right;seconds 1;show;swipe right;seconds 1;show", l_dir);
        // The first run's cross appears on the HUD at the second step, but that run ends before
        // the win, so the saved level data still has it uncollected.
        Assert.DoesNotContain("cross: shown", Shows(l_output)[0]);
        Assert.Contains("cross: shown", Shows(l_output)[1]);
        Assert.False(SavedData(l_dir).GetProperty("levelData")[0].GetProperty("crossCollected").GetBoolean());
        // The second run, on the same folder, solves level 0. The cross is only written to the
        // save at that completion, and the All Crosses achievement follows the win.
        l_output = Run(Play + Moves(Solutions[0]) + "seconds 4", l_dir);
        InOrder(l_output, "Gameplay/CollectCross", "Gameplay/Win", "GameServices: achievement All Crosses 100%");
        Assert.True(SavedData(l_dir).GetProperty("levelData")[0].GetProperty("crossCollected").GetBoolean());
    }

    [Fact]
    public void J12_TheLondonToEgyptTransitionFollowsLevel12()
    {
        // After level 11's solution, the transition view is up within two seconds, and skipButton
        // closes it before level 12, Burning Stake, starts.
        string l_skipped = Run(Play + Moves(Solutions[11]) + "seconds 2;show;click skipButton;seconds 4;show", Save(11, 14));
        Assert.Contains("view: LondonToEgyptTransition", Shows(l_skipped)[0]);
        InOrder(l_skipped, "frankHit", "frank/fall-into-water", "Gameplay/Win");
        InOrder(l_skipped, "> click skipButton", "view closed: LondonToEgyptTransition");
        Assert.Contains("level: 12 Burning Stake", Shows(l_skipped)[1]);
        // Without a skip, fifteen seconds are enough for the transition to close by itself and for
        // level 12 to start.
        string l_waited = Run(Play + Moves(Solutions[11]) + "seconds 15;show", Save(11, 14));
        InOrder(l_waited, "view opened: LondonToEgyptTransition", "view closed: LondonToEgyptTransition", "level: 12 Burning Stake");
    }

    [Fact]
    public void J13_TheEndViewFollowsTheLastLevelAndExitsToTheMainMenu()
    {
        // The last level is solved twice. The first time the exit button leaves the end view; the
        // second time Escape does. Both ways must lead to the main menu.
        string l_output = Run(Play + Moves(Solutions[13]) + "seconds 2;show;click exitButton;seconds 3;show;click playButton;seconds 4;" +
            Moves(Solutions[13]) + "seconds 2;key Escape;seconds 3;show", Save(13, 14));
        string[] l_shows = Shows(l_output);
        InOrder(l_output, "mummyBossTeleport", "GameServices: achievement Pharaoh Slayer 100%", "mummyBossDeath", "Gameplay/Win");
        Assert.Contains("view: EndGame", l_shows[0]);
        Assert.Contains("view: MainMenu", l_shows[1]);
        InOrder(l_output, "> click playButton", "view opened: EndGame", "> key Escape", "view closed: EndGame", "view opened: MainMenu");
        Assert.Contains("view: MainMenu", l_shows[2]);
    }

    [Fact]
    public void J14_StreamingAssetLevelsOverrideTheShippedOnes()
    {
        // Level files are copied into the folder under new names, including one name starting with
        // a dot, beside a non-JSON file. The run then passes that folder after the Android
        // platform argument.
        string l_levels = NewDir(), l_shipped = Path.Combine(System.AppContext.BaseDirectory, "levels");
        File.Copy(Path.Combine(l_shipped, "07.json"), Path.Combine(l_levels, "9.json"));
        File.Copy(Path.Combine(l_shipped, "05.json"), Path.Combine(l_levels, "10.json"));
        File.Copy(Path.Combine(l_shipped, "01.json"), Path.Combine(l_levels, ".0.json"));
        File.WriteAllText(Path.Combine(l_levels, "notes.txt"), "none");
        string l_output = Run(Play + "show;" + Moves(Solutions[4]) + "seconds 4;show", Save(1, 3), "Android", l_levels);
        // With these files, level 1 is named Reflection and is completed by the moves of shipped
        // solution 4, which leads on to a level 2 named Trap Door.
        Assert.Contains("level: 1 Reflection", Shows(l_output)[0]);
        Assert.Contains("level: 2 Trap Door", Shows(l_output)[1]);
        l_output = Run(Play + "show", Save(0, 1), "Android", l_levels);
        // A save at level 0 shows Fast and Still.
        Assert.Contains("level: 0 Fast and Still", Shows(l_output)[0]);
    }

    [Fact]
    public void J15_ProgressAndSettingsPersistAcrossStarts()
    {
        string l_dir = NewDir();
        // The first start turns both music and sound off and completes level 0. The second start
        // reuses the same folder.
        Run(Menu + "click settingsButton;toggle musicToggle;toggle soundToggle;click closeButton;seconds 1;click playButton;seconds 4;" + Moves(Solutions[0]) + "seconds 4", l_dir);
        string l_output = Run(Play + "show;swipe right;seconds 1", l_dir);
        // The second start resumes on level 1, and it prints no Audio line at all, not even for
        // the step.
        Assert.Contains("level: 1 Stake and Crate", Shows(l_output)[0]);
        Assert.DoesNotContain("Audio:", l_output);
    }

    [Fact]
    public void J16_AchievementsFromCountsReachTheServicesAndSoundsPlay()
    {
        // The save presets the kill and step counts just below their achievement goals. With 99
        // vampires killed, a single vampire kill brings the count to 100 and unlocks Slay 100
        // Vampires. The undo and revive in the script unlock their own achievements first.
        string l_output = Run(Play + "swipe right;seconds 1;click undoButton;seconds 1;swipe right;seconds 1;swipe right;seconds 3;click reviveButton;seconds 2;" +
            Moves("tap;swipe right*7;swipe up*2;swipe right") + "seconds 3",
            Save(1, 2, null, "\"vampireKillCount\":99,\"zombieKillCount\":200,\"headWalkStepCount\":50,"));
        // The revive must come before the vampire achievement and the win.
        InOrder(l_output, "Audio: play gameplayMusic", "Audio: play Hunter/Step volume 1", "GameServices: achievement Undo 100%", "Audio: play Gameplay/Undo",
            "GameServices: achievement Revive 100%", "GameServices: achievement Slay 100 Vampires 100%", "Audio: play Gameplay/Win");
        // The second sequence requires Mummy Slayer and Stand On Heads, with Slay 100 Vampires
        // reported again between them, all after a win.
        InOrder(l_output, "Audio: play Gameplay/Win", "GameServices: achievement Mummy Slayer 100%", "GameServices: achievement Slay 100 Vampires 100%",
            "GameServices: achievement Stand On Heads 100%");
    }
}

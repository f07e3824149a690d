/*
 * Drives the menu and in-game buttons through Play's command shell. It checks the ad and
 * Chartboost counters, the quit flag, achievement and leaderboard reports to the Social stub, the
 * sound toggle and its persistence across a reboot on the same save folder, and the panel
 * switcher. Each test boots first.
 */
using System.Linq;
using CandyPlayer;
using UnityEngine;
using Xunit;

public class MenuServiceTests
{
    [Fact]
    public void MenuButtonsAndBannersReachTheAdStandInsAndExitQuits()
    {
        Play.Boot();
        Play.Do("wait 1", "send Menu MoreGames");
        // After one second on the menu, the banner hide counter reads 20, nothing has been shown,
        // and More Games has opened one Chartboost page.
        Assert.Equal((20, 0, 1), (AdmobMIRETRA.hidden, AdmobMIRETRA.shown, ChartboostSDK.Chartboost.moreApps));
        Play.Start("Arcade");
        // Starting Arcade raises the banner show count to 5.
        Assert.Equal(5, AdmobMIRETRA.shown);
        Play.Do("send Game Pause", "wait 0.1", "send Menu Exit");
        Assert.True(EngineHost.quit);
    }

    [Fact]
    public void ServiceLearnsUnlockedAchievementsAndShowsWhatWasReported()
    {
        var saves = Play.Boot();
        App.i.localData.puzzleLevel = 3;
        App.i.localData.Save();
        // Restarts on the same saves, so the new run reads puzzle level 3.
        World.Start(Play.Assets, saves);
        // The account unlocked this one in an earlier run.
        Social.ReportProgress("puzzle_2", 100, ok => { });
        Play.Do("wait 1.2", "send Menu OnShowAchievements", "send Menu OnShowLeaderboard");
        // puzzle_2 is reported only once, by the test's own call, so the game does not report it
        // again. puzzle_3 comes from the saved level.
        Assert.Equal(1, Play.Count("Social: progress puzzle_2 100"));
        Assert.Equal(1, Play.Count("Social: progress puzzle_3 100"));
        Assert.Contains("Achievements: puzzle_2 unlocked puzzle_3 unlocked", EngineHost.log);
        // board_puzzle carries the saved level 3, and board_score is still 0.
        Assert.Contains("Leaderboards: board_puzzle 3 board_score 0", EngineHost.log);
    }

    [Fact]
    public void SoundChoiceSwitchesTheIconsAndIsRememberedByTheNextRun()
    {
        var saves = Play.Boot();
        Play.Start("Puzzle");
        Assert.Contains("SoundOn", Play.Do("show"));
        Play.Do("send GameUI SoundOff");
        Assert.Equal(0, AudioListener.volume);
        // Boots again on the same save folder to see that the sound choice was kept.
        Play.Boot(saves);
        Play.Start("Puzzle");
        var on = Play.Do("show").Split('\n').First(l => l.StartsWith("on "));
        // The first line starting with "on " lists the visible panels. It now shows the SoundOff
        // icon, and the volume is still 0.
        Assert.Equal(("on PuzzleTop SoundOff", 0f), (on, AudioListener.volume));
    }

    [Fact]
    public void PanelSwitcherShowsOnePanelAtATime()
    {
        Play.Boot();
        Assert.Contains("on Main\n", Play.Do("show"));
        Assert.Contains("on Modes\n", Play.Do("send Panels SetActivePanel Modes", "show"));
    }
}

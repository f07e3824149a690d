/*
 * Plays Arcade and Puzzle through Play's shell and checks what a player would see. Each test
 * boots, starts a mode and often swaps in a known field with SetField. It then fires with ShootUp,
 * which sets the loaded candy's colour before the tap so results are predictable. The tests cover
 * the start layout and height, shots and reloads, matches and scoring, sinking, victory and saving
 * of the next level, defeat and ads, and the in-game buttons.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class PlayTests
{
    /// <summary>
    /// Four rows of ten cells. Play.Level turns each digit into one cell, and the last row is
    /// empty.
    /// </summary>
    static readonly string[] Level1 = { "1112223330", "0111222333", "3332221110", "0000000000" };

    /// <summary>
    /// Flattens the grid and keeps each nonzero colour once.
    /// </summary>
    static int[] Colors(int[,] field) { return field.Cast<int>().Where(c => c != 0).Distinct().ToArray(); }

    [Fact]
    public void ArcadeStartsAtLevelOneWithHiddenRowsAboveAndFieldColoursInTheCannon()
    {
        Play.Boot();
        Play.Start("Arcade");
        var screen = Play.Do("show");
        Assert.Contains("label ArcadeTop/Level 1\n", screen);
        Assert.Contains("label ArcadeTop/Score 0\n", screen);
        // Arcade builds 8 rows even though fewer are visible.
        Assert.Equal(8, Play.Field.transform.childCount);
        // 7.5 is the root's height when every row is visible, as the Puzzle test shows. Three
        // hidden rows of 0.87 each raise it to 10.11.
        Assert.Equal(7.5f + 3 * 0.87f, Play.FieldRoot.localPosition.y, 3);
        var colors = Colors(Play.Field.GetField());
        // Both cannon candies must use colours already on the field.
        Assert.Contains(Play.Get<Candy>(Play.Cannon, "_currentCandy").color, colors);
        Assert.Contains(Play.Get<Candy>(Play.Cannon, "_nextCandy").color, colors);
    }

    [Fact]
    public void PuzzleStartsAtTheSavedLevelWithEveryRowVisible()
    {
        Play.Boot();
        Play.Start("Puzzle");
        Assert.Equal(Play.Level(Level1), Play.Field.GetField());
        Assert.Equal((3, 4, 4), (Play.Game.complexity.colors, Play.Game.complexity.rows, Play.Game.complexity.visibleRows));
        Assert.Equal(7.5f, Play.FieldRoot.localPosition.y, 3);
        Assert.Contains("label PuzzleTop/Level 1\n", Play.Do("show"));
        // Cleared in play, the rows go at the frame's end.
        var game = Play.Game;
        // Runs ClearField on a worker thread and fails if it takes more than 5000 ms, so a hang
        // fails the test instead of blocking the run.
        Assert.True(System.Threading.Tasks.Task.Run(() => game.ClearField()).Wait(5000));
        Play.Do("wait 0.02");
        Assert.Equal(0, Play.Field.transform.childCount);
    }

    [Fact]
    public void ShotTurnsTheArrowAttachesBesideTheStruckCandyAndReloads()
    {
        Play.Boot();
        Play.Start("Puzzle");
        Play.ShootUp(1);
        // The upward shot from x 240 lands at row 3, column 5. That is below the 2 at row 2,
        // column 5, so colour 1 makes no match.
        Assert.Equal(1, Play.Field.GetField()[3, 5]);
        Assert.Equal(1, Play.Count("Sound: shoot"));
        Assert.Equal(1, Play.Count("Reloaded"));
        // The newly loaded candy is a fresh clone of the ActiveCandy prefab.
        Assert.Equal("ActiveCandy(Clone)", Play.Get<Candy>(Play.Cannon, "_currentCandy").name);
        // A tap level with the cannon is raised to the minimum height: the arrow turns up-left.
        Play.Do("tap 0 50", "wait 0.05");
        Assert.Equal(67.38f, Play.Get<GameObject>(Play.Cannon, "_current").transform.rotation.eulerAngles.z, 1);
        Play.Do("wait 3");
        // The tap at 0 50 also fired, so a second reload follows within 3 seconds.
        Assert.Equal(2, Play.Count("Reloaded"));
    }

    [Fact]
    public void MatchingCandiesPopAndOnlyArcadeScoresThem()
    {
        Play.Boot();
        Play.Start("Puzzle");
        Play.ShootUp(2);
        // Colour 2 lands beside the connected 2s in rows 0 to 2. That group of nine plus the shot
        // pops, and no 2 is left.
        Assert.DoesNotContain(2, Colors(Play.Field.GetField()));
        Assert.Equal(0, Play.Game.gameScore.score);
        Play.Do("send Game Pause", "wait 0.1");
        Play.Start("Arcade");
        // Replaces Arcade's generated field with Level1, so the same shot pops the same group.
        Play.SetField(Play.Level(Level1));
        Play.ShootUp(2);
        Assert.DoesNotContain(2, Colors(Play.Field.GetField()));
        // In Arcade that same pop scores 500.
        Assert.Equal(500, Play.Game.gameScore.score);
        Assert.Contains("label ArcadeTop/Score 500\n", Play.Do("show"));
    }

    [Fact]
    public void ArcadeSinksWithTimeAndPuzzleAfterSpeedShots()
    {
        Play.Boot();
        Play.Start("Arcade");
        float y = Play.FieldRoot.localPosition.y;
        Play.Do("wait 1");
        // In Arcade the root sinks 0.087 a second, a tenth of the 0.87 row height.
        Assert.Equal(y - 0.087f, Play.FieldRoot.localPosition.y, 3);
        Play.Do("wait 9.2");
        // After 10.2 seconds in all, the expected drop is exactly one row, 0.87.
        Assert.Equal(y - 0.87f, Play.FieldRoot.localPosition.y, 3);
        Play.Do("send Game Pause", "wait 0.1");
        App.i.complexity.speed = 2;
        Play.Start("Puzzle");
        Play.ShootUp(1);
        // With speed 2, one Puzzle shot leaves the height unchanged.
        Assert.Equal(7.5f, Play.FieldRoot.localPosition.y, 3);
        Play.ShootUp(3);
        // The second shot lowers the field by one row.
        Assert.Equal(7.5f - 0.87f, Play.FieldRoot.localPosition.y, 3);
    }

    [Fact]
    public void ClearingThePuzzleShowsVictoryThenPlaysAndSavesTheNextLevel()
    {
        var saves = Play.Boot();
        Play.Start("Puzzle");
        // Two 1s, so one more 1 makes three and clears the whole level.
        Play.SetField(Play.Level("0001100000", "0000000000"));
        // Waits only 1.6 seconds, so the victory panel is still up.
        Play.ShootUp(1, 1.6f);
        Assert.Contains("on PuzzleTop Victory SoundOn Won\n", Play.Do("show"));
        Assert.Equal(1, Play.Count("Sound: victory"));
        Assert.Equal(1, Play.Count("Animator Victory: Show"));
        Play.Do("wait 1.5");
        // 1.5 seconds later the next level is playing.
        Assert.Contains("label PuzzleTop/Level 2\n", Play.Do("show"));
        // A reboot on the same saves proves that level 2 was stored.
        Play.Boot(saves);
        Play.Start("Puzzle");
        Assert.Contains("label PuzzleTop/Level 2\n", Play.Do("show"));
    }

    [Fact]
    public void CandyOnTheDeadLineEndsTheGameAndEveryFourthGameOverShowsAnAd()
    {
        Play.Boot();
        for (int game = 0; game < 2; game++)
        {
            Play.Start("Arcade");
            // Lowers the root to -5 + 7 × 0.87 = 1.09, which brings a candy onto the dead line.
            Play.FieldRoot.localPosition = new Vector3(0, -5 + 7 * 0.87f, 0);
            var screen = Play.Do("wait 0.5", "show");
            Assert.Contains("ArcadeDefeat", screen.Split('\n').First(l => l.StartsWith("on ")));
            Assert.Contains("Lost", screen);
            Assert.Contains("label ArcadeDefeat/Best 0\n", screen);
            Assert.Equal(game + 1, Play.Count("Sound: defeat"));
            Play.Do("tap 240 700", "wait 0.1");
            // A tap on the defeat screen fires nothing.
            Assert.Equal(0, Play.Count("Sound: shoot"));
            Assert.Equal(0, AdmobVNTIS_Interstitial.shown);
            Play.Do("send Game Pause", "wait 0.1");
        }
        // The interstitial counter stays 0 on both defeat screens and reaches 1 only when the
        // second defeated game is left.
        Assert.Equal(1, AdmobVNTIS_Interstitial.shown);
    }

    [Fact]
    public void GameButtonsGoBackToTheMenuRestartAndShowTheLeaderboard()
    {
        var saves = Play.Boot();
        Play.Start("Arcade");
        Play.SetField(Play.Level(Level1));
        Play.ShootUp(2);
        Play.Do("send Game Pause", "wait 0.1");
        Assert.Equal("menu", EngineHost.scene);
        // The Arcade best of 500 is stored in localData, while GameScore.curBestScore reads 0.
        Assert.Equal((500, 0), (App.i.localData.bestScore, GameScore.curBestScore));
        Play.Start("Puzzle");
        var game = Play.Game;
        Play.Do("send Game OnRestart", "wait 0.1");
        // The old Game compares equal to null because it was destroyed, and a new one has taken
        // its place.
        Assert.True(game == null && Play.Game != null);
        Assert.Contains("label PuzzleTop/Level 1\n", Play.Do("show"));
        Play.Do("send Game OnShowLeaderboard");
        Assert.Contains("Leaderboards: board_puzzle 1 board_score 500", EngineHost.log);
        Play.Boot(saves);
        // The stored best score survives a reboot.
        Assert.Equal(500, App.i.localData.bestScore);
    }
}

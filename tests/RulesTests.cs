/*
 * Checks the field's rules directly instead of through cannon shots. NewCandy makes a coloured
 * candy, and Strike hands it to CandyField.AddCandy at a point beside a placed candy. The tests
 * cover which neighbour cell each struck side picks in even and odd rows, the fall of candies cut
 * off from the top, the step-up of Arcade difficulty per level, and the clamping of saved data by
 * ValidateData.
 */
using System;
using UnityEngine;
using Xunit;

public class RulesTests
{
    static GameObject NewCandy(int color)
    {
        // Each call makes a new instance of the ActiveCandy prefab and runs one Update on it.
        var candy = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Game/ActiveCandy"));
        candy.GetComponent<Candy>().color = color;
        candy.SendMessage("Update");
        return candy;
    }

    static void Strike(int row, int column, float degrees, int color)
    {
        // The struck candy is found by its grid cell.
        var border = Play.Field.GetCandy(row, column).gameObject;
        Vector2 centre = border.transform.position;
        double a = degrees * Math.PI / 180;
        // The contact point lies 0.5 units from the struck candy's centre, at the given angle. For
        // example, 0° is right and 60° is up-right.
        Play.Field.AddCandy(NewCandy(color), border, centre + new Vector2((float)Math.Cos(a), (float)Math.Sin(a)) * 0.5f);
    }

    [Theory]
    [InlineData(2, 4, new[] { 0, 1, -1, 1, -1, 0, 0, -1, 1, 0, 1, 1 })]
    [InlineData(1, 5, new[] { 0, 1, -1, 0, -1, -1, 0, -1, 1, -1, 1, 0 })]
    public void StruckSideChoosesTheNeighbourCellForTheRowsParity(int row, int column, int[] offsets)
    {
        Play.Boot();
        Play.Start("Puzzle");
        var level = new int[5, 10];
        level[row, column] = 1;
        Play.SetField(level);
        // RIGHT, TOP_RIGHT, TOP_LEFT, LEFT, BOTTOM_LEFT, BOTTOM_RIGHT, in colours that never make three.
        for (int side = 0; side < 6; side++)
        {
            Strike(row, column, side * 60, 2 + side % 2);
            Play.Do("wait 0.02");
            // The offsets array holds a (row, column) pair for each side, in the order given
            // above.
            Assert.Equal(2 + side % 2, Play.Field.GetField()[row + offsets[2 * side], column + offsets[2 * side + 1]]);
        }
    }

    [Fact]
    public void CandiesLeftWithoutAPathToTheTopFallWithThePoppedGroup()
    {
        Play.Boot();
        Play.Start("Arcade");
        Play.SetField(Play.Level("0001100200", "0000300300", "0000300000", "0000000000"));
        // The new 1 lands left of the pair, at row 0, column 2, and three 1s pop.
        Strike(0, 3, 180, 1);
        Play.Do("wait 1");
        // The 3s at column 4 hung only from the popped 1s, so they fall. The 2 and 3 in column 7
        // stay.
        Assert.Equal(Play.Level("0000000200", "0000000300", "0000000000", "0000000000"), Play.Field.GetField());
        Assert.Equal(250, Play.Game.gameScore.score);
    }

    [Fact]
    public void ArcadeLevelsStepEachPropertyByItsPeriodUpToItsLimit()
    {
        Play.Boot();
        Play.Start("Arcade");
        var c = App.i.complexity;
        var seen = new System.Collections.Generic.Dictionary<int, (int, int, int, int, int, int)>();
        for (int level = 2; level <= 13; level++)
        {
            App.i.LevelOver(true);
            Assert.Equal(level, App.i.levelCnfg.level);
            seen[level] = (c.rows, c.visibleRows, c.colors, c.speed, c.gConfig.yMax, c.gConfig.threshold);
        }
        // Tuples read (rows, visibleRows, colors, speed, yMax, threshold).
        Assert.Equal((13, 6, 4, 9, 6, 4), seen[4]);
        Assert.Equal((13, 7, 4, 8, 5, 3), seen[5]);
        Assert.Equal((23, 10, 6, 4, 3, 2), seen[13]);
    }

    [Fact]
    public void ValidateDataResetsAnOutOfRangeLevelAndANegativeScore()
    {
        Play.Boot();
        var data = App.i.localData;
        // Level 4 and level 0 reset to 1, a score of -1 resets to 0, and level 3 with score 5 is
        // kept.
        foreach (var (level, score, expected) in new[] { (4, -1, (1, 0)), (0, 5, (1, 5)), (3, 5, (3, 5)) })
        {
            data.puzzleLevel = level;
            data.bestScore = score;
            App.i.ValidateData();
            Assert.Equal(expected, (data.puzzleLevel, data.bestScore));
        }
    }
}

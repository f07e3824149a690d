/*
 * Exercises the developer tools: the TestPuzzle level editor, the cannon test scene, and the
 * test-level boot mode. The editor is driven by setting its fields through the shell.
 */
using System.IO;
using CandyPlayer;
using UnityEngine;
using Xunit;

public class ToolsTests
{
    [Fact]
    public void LevelEditorResizesLoadsAndSavesALevelThatPuzzleModePlays()
    {
        // Uses a writable copy of the assets, because the editor overwrites level_1.txt.
        var assets = Play.CopyOfAssets();
        Play.Boot(null, assets);
        Play.Start("Puzzle");
        // Turning _test on and setting _nRows rebuilds the field with that many rows.
        Play.Do("set TestPuzzle _test True", "set TestPuzzle _nRows 6");
        Assert.Equal(6, Play.Field.transform.childCount);
        Play.Do("set TestPuzzle _nRows 2");
        Assert.Equal(2, Play.Field.transform.childCount);
        Play.Do("set TestPuzzle _loadFile level_2", "set TestPuzzle _load True", "wait 0.05");
        var level2 = Play.Field.GetField();
        // Loads level_2 into the editor.
        Assert.Equal(Play.Level("1122331120", "0112233112", "2233112230", "0331122331"), level2);
        Play.Do("set TestPuzzle _saveFile level_1", "set TestPuzzle _save True");
        // Saving that layout as level_1 writes its 4 rows.
        Assert.Equal(4, File.ReadAllLines(Path.Combine(assets, "Game/Game/Resources/Puzzle/Levels/level_1.txt")).Length);
        Play.Do("set TestPuzzle _test False", "set TestPuzzle _clear True");
        Assert.Equal(0, Play.Field.transform.childCount);
        Play.Do("send Game Pause", "wait 0.1");
        // Puzzle level 1 now plays the layout copied from level_2.
        Play.Start("Puzzle");
        var played = Play.Field.GetField();
        Assert.Equal(10, played.GetLength(1));
        for (int r = 0; r < 4; r++)
            for (int c = 0; c < 10; c++) Assert.Equal(level2[r, c], played[r, c]);
    }

    [Fact]
    public void CannonSceneFiresAtThePointerAndDropsTheTestBody()
    {
        Play.Boot();
        Play.Do("load cannon", "wait 0.5");
        var body = EngineHost.Find("Body").transform;
        // The test body has fallen below -2 and has turned.
        Assert.True(body.position.y < -2 && body.rotation.eulerAngles.z > 5);
        var candy = Play.Get<Candy>(Play.Cannon, "_currentCandy");
        Play.Do("tap 100 700", "wait 0.3");
        // The fired candy has left the cannon and moved left, toward a tap at x 100.
        Assert.True(candy.transform.parent == null && candy.transform.position.y > -4 && candy.transform.position.x < 0);
        Assert.Equal(0, Play.Count("Sound: shoot"));
    }

    [Fact]
    public void TestLevelModePlaysTheBootScenesLevel()
    {
        // Static test settings ask for puzzle level 2 at boot.
        World.testMode = new App.TestMode { testlvl = true, lvlcnfg = new App.LevelConfig { mode = App.LevelConfig.Mode.PUZZLE, level = 2 } };
        World.startMode = App.LevelConfig.Mode.PUZZLE;
        try
        {
            Play.Boot();
            Play.Start("Arcade");
            // Even a request for Arcade plays puzzle level 2.
            Assert.Contains("label PuzzleTop/Level 2\n", Play.Do("show"));
            // Row 2 of level_2 starts with colour 2.
            Assert.Equal(2, Play.Field.GetField()[2, 0]);
        }
        finally
        {
            // Clears the statics so later boots run normally.
            World.testMode = default;
            World.startMode = default;
        }
    }
}

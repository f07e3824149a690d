/*
 * Checks three building blocks apart from any scene: the field generator's grid shape and colour
 * range, PlayerData's byte round trip and its refusal of bad input, and ArcadeSetting's save gate
 * and reload. Only the last test touches the disk; it uses a fresh temporary folder, so the tests
 * share no state.
 */
using System.IO;
using CandyPlayer;
using UnityEngine;
using Xunit;

public class BuildTests
{
    [Fact]
    public void GeneratedFieldFillsEachRowsCellsWithTheLevelsColours()
    {
        // The level asks for 8 rows in 3 colours, so every filled cell must hold a value from 1 to
        // 3.
        var complexity = new Complexity { rows = 8, colors = 3, gConfig = new FieldGenerator.Config { y0 = 1, y1 = 2, yMax = 6, xMax = 3, xy0 = 6, threshold = 4 } };
        // The check is repeated over 40 generated fields.
        for (int run = 0; run < 40; run++)
        {
            var field = new FieldGenerator().Generate(complexity, complexity.gConfig);
            Assert.Equal(8, field.GetLength(0));
            // The width is 10 columns even though the complexity sets only the row count.
            Assert.Equal(10, field.GetLength(1));
            for (int r = 0; r < 8; r++)
                for (int c = 0; c < 10; c++)
                    if (c >= r % 2 && c < 9 + r % 2) Assert.InRange(field[r, c], 1, 3);
                    else Assert.Equal(0, field[r, c]);
        }
    }

    [Fact]
    public void PlayerDataRoundTripsAndRefusesMissingOrShortInput()
    {
        var data = new PlayerData { puzzleLevel = 7, bestScore = 1234, encryptPuzzle = "p", encryptScore = null };
        var back = (PlayerData)data.FromByteArray(data.ToByteArray());
        // A null encryptScore comes back as an empty string, not as null.
        Assert.Equal((7, 1234, "p", ""), (back.puzzleLevel, back.bestScore, back.encryptPuzzle, back.encryptScore));
        Assert.Null(data.FromByteArray(null));
        Assert.Null(data.FromByteArray(new byte[0]));
        // A five-byte array must also give null, the same as a null or empty input.
        Assert.Null(data.FromByteArray(new byte[] { 7, 0, 0, 0, 1 }));
    }

    [Fact]
    public void ArcadeSettingSavesOnlyWithItsFlagAndLoadsBack()
    {
        var dir = Play.NewFolder();
        Directory.CreateDirectory(Path.Combine(dir, "Resources"));
        // Points dataPath at the temporary folder, so the Resources.Load of "on" at the end finds
        // the file saved under dir/Resources.
        Application.dataPath = dir;
        var setting = new ArcadeSetting { _rows = 3, _speed = 2, _maxColors = 6, _minYMax = 3 };
        setting.Save(Path.Combine(dir, "Resources", "off.txt"));
        Assert.False(File.Exists(Path.Combine(dir, "Resources", "off.txt")));
        // Sets the private save flag by reflection. Without it, Save writes nothing, as the first
        // call showed.
        World.Set(setting, "save", true);
        setting.Save(Path.Combine(dir, "Resources", "on.txt"));
        var back = new ArcadeSetting().Load(Resources.Load<TextAsset>("on"));
        Assert.Equal((3, 2, 6, 3), (back._rows, back._speed, back._maxColors, back._minYMax));
    }
}

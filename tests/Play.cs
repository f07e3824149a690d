using System;
using System.IO;
using System.Linq;
using CandyPlayer;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Drives the player as a person would: boots the game on a save folder and types commands.
static class Play
{
    public static readonly string Assets = Shell.FindAssetsFrom(AppContext.BaseDirectory);

    public static string NewFolder()
    {
        var dir = Path.Combine(Path.GetTempPath(), "candy-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        return dir;
    }

    // A copy of the game's Assets that a test may write to.
    public static string CopyOfAssets()
    {
        var copy = NewFolder();
        foreach (var file in Directory.GetFiles(Assets, "*", SearchOption.AllDirectories))
        {
            var to = Path.Combine(copy, Path.GetRelativePath(Assets, file));
            Directory.CreateDirectory(Path.GetDirectoryName(to));
            File.Copy(file, to);
        }
        return copy;
    }

    // Boots and waits for the menu.
    public static string Boot(string saves = null, string assets = null)
    {
        saves = saves ?? NewFolder();
        World.Start(assets ?? Assets, saves);
        EngineHost.Run(1.2f);
        Assert.Equal("menu", EngineHost.scene);
        return saves;
    }

    public static string Do(params string[] lines) { return string.Concat(lines.Select(Shell.Execute)); }

    public static void Start(string mode) { Do("send Menu StartGame " + mode, "wait 0.1"); }

    public static T Get<T>(object target, string field) { return (T)World.Get(target, field); }
    public static Game Game { get { return EngineHost.Find("Game").GetComponent<Game>(); } }
    public static CandyField Field { get { return Game.field; } }
    public static Cannon Cannon { get { return Get<Cannon>(Game, "_cannon"); } }
    public static Transform FieldRoot { get { return Field.transform.parent; } }

    // Lays out the field as the level editor does, keeping the mode.
    public static void SetField(int[,] matrix)
    {
        Game.ClearField(true);
        Field.Initialize(Game);
        Game.SetField(matrix);
    }

    public static int[,] Level(params string[] rows)
    {
        var m = new int[rows.Length, rows[0].Length];
        for (int r = 0; r < rows.Length; r++)
            for (int c = 0; c < rows[r].Length; c++) m[r, c] = rows[r][c] - '0';
        return m;
    }

    // Gives the cannon's loaded candy a colour, then fires it straight up.
    public static void ShootUp(int color, float seconds = 2.5f)
    {
        Get<Candy>(Cannon, "_currentCandy").color = color;
        Do("wait 0.05", "tap 240 700", "wait " + seconds);
    }

    public static int Count(string line) { return EngineHost.log.Count(l => l == line); }
}

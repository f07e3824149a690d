/*
 * Holds resource paths and file names as constants, plus helpers that build a puzzle level name
 * and a path under the persistent data folder.
 */
using UnityEngine;
using System.IO;

public class GamePath : MonoBehaviour {
    public const string puzzleLevels = "Puzzle/Levels";
    public const string candies = "Candies";
    public const string game = "Game";
    public const string resources = "Game/Game/Resources";
    public const string puzzlePrefix = "level_";
    public const string puzzlePostfix = ".txt";
    public const string arcadeSetting = "Arcade/arcadeSetting";
    public const string arcadeFirstLevel = "Arcade/firstLevel";
    

    /// <summary>
    /// Adds no postfix, so 5 gives level_5.
    /// </summary>
    public static string GetPuzzleName(int n) {
        return puzzlePrefix + n.ToString();
    }

    public static string GetDataPath(string file) {
        return Application.persistentDataPath + Path.DirectorySeparatorChar + file;
    }
}

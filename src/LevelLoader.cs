using UnityEngine;

public class LevelLoader : MonoBehaviour
{
    /// <summary>
    /// Each line is one row, with one digit per cell giving the colour. The last character of each
    /// line is dropped, so every line, the final one included, needs a trailing character such as
    /// '\r', which TestPuzzle writes on every platform. The width comes from the first line.
    /// </summary>
    public static int[,] LoadPuzzle(string file)
    {
        Debug.Log("FILE: " + file);
        string levelstr = Resources.Load<TextAsset>("Puzzle/Levels/" + file).text;
        string[] rows = levelstr.Split('\n');
        int[,] level = new int[rows.Length, rows[0].Length-1];
        for (int i = 0 ; i < rows.Length; i++)
        {
            string row = rows[i];
            for (int j = 0 ; j < row.Length-1 ; j++)
            {                            
                level[i, j] = row[j]-'0';
            }
        }
        return level;
    }
}

/*
 * Keeps a level's score plus a static copy that carries it into the next instance until Reset;
 * Initialize starts from that copy and notifies listeners.
 */
using UnityEngine;
using UnityEngine.UI;
using Gartera;

public class GameScore : MonoBehaviour
{
    [SerializeField]
    private ObjectEvent _onUpdate = null;
    [SerializeField]
    private int _perCandy = 50;
    private int _score = 0;
    private static int _curBestScore = 0;
    private Game _game = null;

    public static int curBestScore
    {
        get
        {
            return _curBestScore;
        }
    }
    public int score
    {
        get
        {
            return _score;
        }
    }

    public void Initialize(Game __game)
    {
        _game = __game;
        _score = curBestScore;
        _onUpdate.Call(_score);
    }

    public void Add(int count)
    {
        // Only ARCADE adds points: with the default 50 per candy, four candies add 200. The static
        // copy and listeners are updated in every mode.
        if (_game.levelcnfg.mode == App.LevelConfig.Mode.ARCADE)
            _score += count * _perCandy;
        _curBestScore = _score;
        _onUpdate.Call(_score);
    }

    public static void Reset()
    {
        _curBestScore = 0;
    }
}

/*
 * Fills the defeat screen's labels for the mode in App.i.levelCnfg; arcade mode writes the score
 * and best score, and puzzle mode writes nothing.
 */
using UnityEngine;

public class GameOverUI : MonoBehaviour
{
    [SerializeField]
    private UILabel _gameoverScore;
    [SerializeField]
    private UILabel _gameoverBestScore;

    public void GameOver(Game _game)
    {
        switch (App.i.levelCnfg.mode)
        {
            case App.LevelConfig.Mode.ARCADE:
                _GameOverArcade(_game);
                break;

            case App.LevelConfig.Mode.PUZZLE:
                _GameOverPuzzle(_game);
                break;
        }
    }

    void _GameOverArcade(Game _game)
    {
        _gameoverScore.text = _game.gameScore.score.ToString();
        // Shows the larger of the tracked best and the stored best, so with 150 and 130 it shows
        // 150.
        _gameoverBestScore.text = Mathf.Max(GameScore.curBestScore, App.i.localData.bestScore).ToString();
    }

    void _GameOverPuzzle(Game _game)
    {
    }
}

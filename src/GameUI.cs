/*
 * Sets up the in-game HUD for a Game. Initialize stores the game, restores the saved sound
 * setting, picks the arcade or puzzle top bar and defeat panel by level mode, and shows the top
 * bar with the level number. The score, victory and defeat handlers then act on those chosen
 * panels, so they depend on Initialize having run first.
 */
using UnityEngine;

public class GameUI : MonoBehaviour
{
    [SerializeField]
    private GameObject _puzzleTop;
    [SerializeField]
    private GameObject _puzzleDefeat;
    [SerializeField]
    private GameObject _arcadeTop;
    [SerializeField]
    private GameObject _arcadeDefeat;
    [SerializeField]
    private GameObject _onVictory;
    [SerializeField]
    private GameObject _onVictoryHeader;
    [SerializeField]
    private AnimationClip _victoryClip;
    [SerializeField]
    private GameObject _soundon;
    [SerializeField]
    private GameObject _soundoff;
    /// <summary>
    /// PlayerPrefs key that holds 1 for sound on and 0 for sound off.
    /// </summary>
    private string soundkey = "Sound";

    private GameObject _top;
    private GameObject _defeat;
    private Game _game;


    public void Initialize(Game __game)
    {
        _game = __game;
        _Initialize();
    }

    private void _Initialize()
    {
        _InitSound();
        switch(_game.levelcnfg.mode)
        {
            case App.LevelConfig.Mode.ARCADE:
                _InitializeArcade();
                break;
            case App.LevelConfig.Mode.PUZZLE:
                _InitializePuzzle();
                break;
        }
        _top.GetComponent<TopMenuUI>().SetLevel(_game.levelcnfg.level);
        _top.SetActive(true);
    }

    private void _InitializeArcade()
    {
        _top = _arcadeTop;
        _defeat = _arcadeDefeat;
    }

    private void _InitializePuzzle()
    {
        _top = _puzzleTop;
        _defeat = _puzzleDefeat;
    }

    /// <summary>
    /// data carries the score as a boxed int; any other type makes the cast throw.
    /// </summary>
    private void OnScoreUpdate(object data)
    {
        _top.GetComponent<TopMenuUI>().SetScore((int)data);
    }

    private void OnVictory()
    {
        _onVictory.SetActive(true);
    }

    private void OnDefeat()
    {
        // The labels are filled before the panel is activated, so the panel appears already
        // showing the final values.
        _defeat.GetComponent<GameOverUI>().GameOver(_game);
        _defeat.SetActive(true);
    }

    private void SoundOn()
    {
        Debug.Log("SoundOn");
        _soundoff.SetActive(false);
        _soundon.SetActive(true);
        PlayerPrefs.SetInt(soundkey, 1);
        // AudioListener.volume is global, so this mutes or restores all game audio, not just this
        // UI.
        AudioListener.volume = 1;
    }

    private void SoundOff()
    {
        Debug.Log("SoundOff");
        _soundon.SetActive(false);
        _soundoff.SetActive(true);
        PlayerPrefs.SetInt(soundkey, 0);
        AudioListener.volume = 0;
    }

    private void _InitSound()
    {
        // A first run has no stored value, so sound defaults to on; any stored value other than 1
        // counts as off.
        if (!PlayerPrefs.HasKey(soundkey))
            PlayerPrefs.SetInt(soundkey, 1);
        if (PlayerPrefs.GetInt(soundkey) == 1)
            SoundOn();
        else
            SoundOff();
    }
}

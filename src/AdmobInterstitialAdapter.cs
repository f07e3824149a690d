/*
 * Shows an interstitial ad on every fourth game over, counting both game-over events and returns
 * to the menu, through the AdMobAdapter taken from App.i in Awake.
 */
using UnityEngine;

public class AdmobInterstitialAdapter : MonoBehaviour {
    /// <summary>
    /// Static, so the count carries across instances and scene reloads: counts 1, 2 and 3 do
    /// nothing, and 4 shows the ad and resets to 0.
    /// </summary>
    private static int _numOfGameOver = 0;
    private const int _targetNumOfGameOver = 4;

    public Game game;

    private AdMobAdapter _admob;

	private void Awake()
    {
        game.onGameOver.onEvent += this.OnGameOver;
        _admob = App.i.admob;
    }

	// Use this for initialization
	void Start () {
	}

    public void BackToMenu(object data)
    {
        OnGameOver(null);
    }

    private void OnGameOver(object data)
    {         
        if (++_numOfGameOver == _targetNumOfGameOver)
        {
            _Show();
            _numOfGameOver = 0;
        }
    }

    private void _Show()
    {
        Debug.Log("Show Interstitial");
        _admob.ShowInterstitial();
    }
}

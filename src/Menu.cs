/*
 * Main menu actions: the mode buttons start a game through App.i, and the others quit, open Google
 * Play achievements or the leaderboard, or show Chartboost more-apps.
 */
using UnityEngine;

public class Menu : MonoBehaviour
{
    [SerializeField]
    private GameObject _arcadeButton;
    [SerializeField]
    private GameObject _puzzleButton;

    int count = 20;



    private void StartGame(string mode)
    {
        // The incoming string is matched against the button objects' names, so renaming a button
        // in the scene stops it starting a game.
        if (mode == _arcadeButton.name)
            App.i.StartGame(App.LevelConfig.Mode.ARCADE);
        if (mode == _puzzleButton.name)
            App.i.StartGame(App.LevelConfig.Mode.PUZZLE);
    }

    private void Exit()
    {
        Application.Quit();
    }

    private void OnShowAchievements()
    {
        App.i.googlePlay.ShowAchievements();
    }

    private void OnShowLeaderboard()
    {
        App.i.googlePlay.ShowLeaderboard();
    }

    private void MoreGames()
    {
        ChartboostSDK.Chartboost.showMoreApps(ChartboostSDK.CBLocation.Default);
        Debug.Log("More games");
    }

    void Update()
    {
        // Calls AdmobMIRETRA._hideBanner on each of the first 20 frames, then never again.
        if (count > 0)
        {
            count--;
            AdmobMIRETRA._hideBanner();
        }
    }

}

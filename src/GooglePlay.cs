/*
 * Connects the game to Google Play Games. Initialize builds lookup tables from the inspector
 * achievement and leaderboard lists, activates the platform and signs in. UpdateService reads the
 * saved puzzle level and the current best score. It unlocks each achievement whose target is
 * reached and posts both values to leaderboards. SynchAchiev pulls unlock states from the server
 * into the local achievement objects so they are not reported again.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class GooglePlay : MonoBehaviour {

	[System.Serializable]
	public class CandyAchievement {
		public enum Type { PUZZLE, SCORE }
		public string id;
		public int target;
		public Type type;
		public bool unlock;
	}

	[System.Serializable]
	public class CandyLeaderboard {
		public enum Type { PUZZLE, SCORE }
		public string id;
		public Type type;
	}

	[SerializeField]
	private CandyAchievement[] _puzzleLevels;
	[SerializeField]
	private CandyAchievement[] _score;
	[SerializeField]
	private CandyLeaderboard[] _leaderboards;

	
	/// <summary>
	/// Keyed by target for the two lists and by id for _achIds; _achIds lets loaded server
	/// achievements find their local objects.
	/// </summary>
	private SortedList _puzzleLevelsList = new SortedList();
	private SortedList _scoreList = new SortedList();
	private SortedList _achIds = new SortedList();
	private Dictionary<CandyLeaderboard.Type, CandyLeaderboard> _leaderBoardsByType = new Dictionary<CandyLeaderboard.Type, CandyLeaderboard>();

	private bool _isAuth = false, _isSuccess;

	public bool isAuth {
		get { return _isAuth; }
	}

	public bool isSuccess {
		get { return _isSuccess; }
	}


	/// <summary>
	/// The lookup tables are built before sign-in, so a later achievement sync can match ids.
	/// </summary>
	public void Initialize () {
        _InitEvent();
		_InitAchiev();
		_InitLeaderboard();
        GooglePlayGames.PlayGamesPlatform.DebugLogEnabled = true;
		GooglePlayGames.PlayGamesPlatform.Activate();
		Authenticate();
        
	}

	public void Authenticate() {
		// Set at once rather than in the callback; the sign-in result is only in isSuccess.
		_isAuth = true;

        Social.localUser.Authenticate(
			(bool success) => {
				_isSuccess = success;
            
			});
	}

	public void ShowAchievements() {

        Social.ShowAchievementsUI();
	}

	public void ShowLeaderboard() {

		Social.ShowLeaderboardUI();
	}

	public void SynchAchiev() {
		Social.LoadAchievements(_OnAchievLoaded);
	}

	/// <summary>
	/// Reads through App.i, so the App instance must already be set.
	/// </summary>
	public void UpdateService() {
        Debug.Log("UpdateService");
		_UpdatePuzzleLevel(App.i.localData.puzzleLevel);
		_UpdateScore(GameScore.curBestScore);
		_UpdateLeaderboard();
	}

	public void SendToLeaderboard(CandyLeaderboard.Type type, int value) {
		// Throws KeyNotFoundException if no leaderboard of that type was configured; the report
		// result is ignored.
		Social.ReportScore(value, _leaderBoardsByType[type].id, (bool success) => {});
	}




	private void _InitEvent () {
    }

	/// <summary>
	/// SortedList.Add throws on a duplicate key, so targets must be unique within each list and ids
	/// unique across both lists.
	/// </summary>
	private void _InitAchiev() {
		foreach(CandyAchievement achiev in _puzzleLevels) {
			_puzzleLevelsList.Add(achiev.target, achiev);
			_achIds.Add(achiev.id, achiev);
		}
		foreach (CandyAchievement achiev in _score) {
			_scoreList.Add(achiev.target, achiev);
			_achIds.Add(achiev.id, achiev);
		}
	}

	private void _InitLeaderboard() {
		foreach(CandyLeaderboard leaderboard in _leaderboards) {
			_leaderBoardsByType.Add(leaderboard.type, leaderboard);
		}
	}

	/// <summary>
	/// Only server achievements whose id is in the configured lists are updated; others are
	/// skipped.
	/// </summary>
	private void _OnAchievLoaded(UnityEngine.SocialPlatforms.IAchievement[] iachs) {
		GooglePlayGames.BasicApi.Achievement[] achievs = (GooglePlayGames.BasicApi.Achievement[])iachs;
		foreach (GooglePlayGames.BasicApi.Achievement achiev in achievs) {
			if (_achIds.ContainsKey(achiev.Id)) {
				CandyAchievement candyAchiev = (CandyAchievement)_achIds[achiev.Id];
				candyAchiev.unlock = achiev.IsUnlocked;
			}
		}
	}

	private void _SynchAchiev() {

	}

	/// <summary>
	/// Reports full progress once the value reaches the target, for example target 10 and level 12,
	/// unless the achievement is already marked unlocked. The flag is not set here, so it changes
	/// only on a later sync.
	/// </summary>
	private void _CheckAchiev(CandyAchievement achiev, int num) {
		if (achiev.target > num || achiev.unlock) return;
		Social.ReportProgress(achiev.id, 100, (bool success) => { });
    }

	private void _UpdatePuzzleLevel(int level) {
		foreach(CandyAchievement achiev in _puzzleLevels) {
			_CheckAchiev(achiev, level);
		}
	}

	private void _UpdateScore(int score) {
		foreach(CandyAchievement achiev in _score) {
			_CheckAchiev(achiev, score);
		}
	}

	private void _UpdateLeaderboard() {
        SendToLeaderboard(CandyLeaderboard.Type.PUZZLE, App.i.localData.puzzleLevel);
        SendToLeaderboard(CandyLeaderboard.Type.SCORE, GameScore.curBestScore);
    }

	private void _OnInvitation(GooglePlayGames.BasicApi.Multiplayer.Invitation invitation, bool shouldAutoAccept) {

	}

	private void _OnMatch(GooglePlayGames.BasicApi.Multiplayer.TurnBasedMatch turn, bool shouldAutoAccept) {

	}
}

/*
 * Keeps a single App object alive across scene loads, loads and checks saved progress, starts
 * Google Play, and then opens the menu scene. StartGame sets up a level configuration and loads
 * the game scene. LevelOver records the best score, reports progress, and either advances the
 * level or returns to the menu. It then saves local data. The level state in _levelCnfg and
 * _complexity is shared by these paths and is changed in place from level to level.
 */
using UnityEngine;
using System.Collections;

public class App : MonoBehaviour {

    public enum ExitCode {
        NONE
    }

    [System.Serializable]
    public struct LevelConfig {
        public enum Mode { ARCADE, PUZZLE }
        public Mode mode;
        public int level;
    }

    [System.Serializable]
    public struct TestMode {
        public bool testlvl;
        public LevelConfig lvlcnfg;
    }

    /// <summary>
    /// Written to only when running in the Windows editor, by _TestInitialize.
    /// </summary>
    public const string testFolder = @"E:\Documents\work\CandyCrusher\CandyCrusher\Test\";

    [SerializeField] private Complexity _complexity;
    [SerializeField] private LocalData _localData;
    [SerializeField] private ArcadeSetting _arcadeSetting;
    [SerializeField] private ArcadeSetting _arcadeFirstLevel;

    /// <summary>
    /// Upper bound used both when validating saved data and when advancing a puzzle level.
    /// </summary>
    [SerializeField] private int _maxPazzleLevel = 740;
    [SerializeField] private int _minPazzleLevelForTest = 570;
    [SerializeField] private TestMode _testMode;
    [SerializeField] private GooglePlay _googlePlay;
    [SerializeField] private AdMobAdapter _admob;
    [SerializeField] private LevelConfig.Mode _startMode;

    /// <summary>
    /// Static, so it outlives scene loads; once set, a later App's Awake leaves _instance pointing
    /// at the first one.
    /// </summary>
    private static bool _staticInit = false;
    private LevelConfig _levelCnfg;
    /// <summary>
    /// Overwritten in Awake from the test mode settings before anything reads it.
    /// </summary>
    private bool _istest = true;
    private string _error = "err ";

    public bool istest {
        get { return _istest; }
        set { _istest = value; }
    }

    public Complexity complexity {
        get { return _complexity; }
    }

    public LevelConfig levelCnfg {
        get { return _levelCnfg; }
    }


    public LocalData localData {
        get { return _localData; }
    }

    public GooglePlay googlePlay {
        get { return _googlePlay; }
    }

    public AdMobAdapter admob {
        get { return _admob; }
    }


    private static App _instance = null;
    public static App i {
        get { return _instance; }
    }



    /// <summary>
    /// Any exception here is swallowed into _error, so a failure part way leaves later steps such as
    /// auth waiting and the menu load unrun.
    /// </summary>
    void Awake () {
        try {
            // Must be set before _TestInitialize, which reads it to decide whether to copy the
            // test level config.
            _istest = _testMode.testlvl;
            _StaticInit(gameObject);
            _TestInitialize();
            // Local data is loaded before Google Play starts because UpdateService, run after
            // auth, reads the saved puzzle level.
            _LoadLocalData();
            _googlePlay.Initialize();
            StartCoroutine(WaitingForAuth());
        } catch (System.Exception e) {
            _error += e.Message;
        }
    }
	
	void Update () {

    }

    void OnGUI() {
    }

    /// <summary>
    /// GooglePlay.Authenticate sets isAuth before its callback runs, and Initialize calls it before
    /// this coroutine starts, so the loop exits on its first check; the one-second wait follows.
    /// </summary>
    IEnumerator WaitingForAuth() {
        while(!_googlePlay.isAuth) {
            yield return null;
        }
        yield return new WaitForSeconds(1f);
        Menu();
        _googlePlay.SynchAchiev();
        _googlePlay.UpdateService();
    }

    /// <summary>
    /// Only the first call records the instance and marks the object to survive scene loads.
    /// </summary>
    private static void _StaticInit(GameObject obj) {
        if (_staticInit) {
            return;
        }
        _instance = obj.GetComponent<App>();
        DontDestroyOnLoad(obj);
        _staticInit = true;
    }

    /// <summary>
    /// The mode always comes from _startMode, but the level and complexity are reset only outside
    /// test mode, so a test level set in _TestInitialize is kept.
    /// </summary>
    private void _Initialize() {
        _levelCnfg.mode = _startMode;
        if (!_istest) {
            _LoadArcadeSetting();
            _InitMode();
        }
        
    }

    
    private void _TestInitialize() {
        // Saves the inspector arcade settings as text files in the editor only.
        if(Application.platform == RuntimePlatform.WindowsEditor) {
            _arcadeSetting.Save(testFolder + "arcadeSetting.txt");
            _arcadeFirstLevel.Save(testFolder + "firstLevel.txt");
        }
        if (_istest) {
            _levelCnfg = _testMode.lvlcnfg;
        }
        
    }

    private void _LoadArcadeSetting() {
        // Load is called on the current settings object and its result replaces it, reading from
        // text assets under Resources.
        _arcadeSetting = _arcadeSetting.Load(Resources.Load<TextAsset>(GamePath.arcadeSetting));
        _arcadeFirstLevel = _arcadeFirstLevel.Load(Resources.Load<TextAsset>(GamePath.arcadeFirstLevel));
    }

    public void LoadScene(string name) {
        Application.LoadLevel(name);
    }

    public void LoadScene(int number) {
        Application.LoadLevel(number); 
    }

    public void Menu() {
        LoadScene(Scenes.scenesNames[Scenes.Scene.MENU]);
    }

    public void Game() {
        LoadScene(Scenes.scenesNames[Scenes.Scene.GAME]);
    }


    /// <summary>
    /// In test mode the passed mode is not stored, so _Initialize uses the inspector _startMode
    /// even if the test config had another mode.
    /// </summary>
    public void StartGame(LevelConfig.Mode __mode) {
        Reset();
        if (!istest) { // if in menu start
            _startMode = __mode;
        }
        _Initialize();
        Game();
        _googlePlay.UpdateService();

    }

    /// <summary>
    /// _UpdateData runs after the level has been advanced, so a puzzle victory saves the next
    /// level, for example 5 is stored as 6, while a loss saves the current level unchanged.
    /// </summary>
    public void LevelOver(bool isVictory) {
        _UpdateScore();
        _googlePlay.UpdateService();
        if (isVictory) {
            _NextLevel();
        } else {
            Reset();
            Menu();
        }
        _UpdateData();
    }

    private void _NextLevel() {
        _SetNextLevel();
        Game();
    }

    /// <summary>
    /// The level is incremented first, so the per-mode steps below see the new level.
    /// </summary>
    private void _SetNextLevel() {
        _levelCnfg.level++;
        switch (_levelCnfg.mode) {
            case LevelConfig.Mode.ARCADE:
                _SetNextArcade();
                break;
            case LevelConfig.Mode.PUZZLE:
                _SetNextPazzle();
                break;
        }
    }

    private void _SetNextArcade() {
        _SetNextComplexityArcade();
    }

    /// <summary>
    /// Keeps the puzzle level within the max field, and in test mode within the min field too; the
    /// upper bound is checked first, so if min exceeds max the result is min.
    /// </summary>
    private void _SetNextPazzle() {
        if(_levelCnfg.level > _maxPazzleLevel) {
            _levelCnfg.level = _maxPazzleLevel;
        }
        if(_istest && _levelCnfg.level < _minPazzleLevelForTest) {
            _levelCnfg.level = _minPazzleLevelForTest;
        }
    }

    /// <summary>
    /// n counts levels past the first, and each value steps only when n is a multiple of its
    /// interval. Example: with a rows interval of 3 and level 4, n is 3, so rows becomes min(1*5 +
    /// first rows, max rows).
    /// </summary>
    private void _SetNextComplexityArcade() {
        int n = levelCnfg.level - 1;
        if (n % _arcadeSetting._rows == 0) {
            _complexity.rows = Mathf.Min((n / _arcadeSetting._rows)*5 + _arcadeFirstLevel._rows, _arcadeSetting._maxRows);
        }
        if (n % _arcadeSetting._visibleRows == 0) {
            _complexity.visibleRows = Mathf.Min((n / _arcadeSetting._visibleRows) + _arcadeFirstLevel._visibleRows, _arcadeSetting._maxVisibleRows);
        }
        if (n % _arcadeSetting._colors == 0) {
            _complexity.colors = Mathf.Min((n / _arcadeSetting._colors) + _arcadeFirstLevel._colors, _arcadeSetting._maxColors);
        }
        if (n % _arcadeSetting._speed == 0) {
            // Speed, yMax and threshold go down as levels rise, and Mathf.Max keeps each from
            // dropping below the configured limit.
            _complexity.speed = Mathf.Max(_arcadeFirstLevel._speed - (n / _arcadeSetting._speed), _arcadeSetting._maxSpeed);
        }
        if (n % _arcadeSetting._Ymax == 0) {
            _complexity.gConfig.yMax = Mathf.Max(_arcadeFirstLevel._Ymax - (n / _arcadeSetting._Ymax), _arcadeSetting._minYMax);
        }
        if (n % _arcadeSetting._threshold == 0) {
            _complexity.gConfig.threshold = Mathf.Max(_arcadeFirstLevel._threshold - (n / _arcadeSetting._threshold), _arcadeSetting._minThreshold);
        }
    }

    public void UpdateScore() {
        _UpdateScore();
        _googlePlay.UpdateService();
    }

    private void _UpdateData() {
        switch (_levelCnfg.mode) {
            case LevelConfig.Mode.ARCADE:
                _UpdateDataArcade();
                break;
            case LevelConfig.Mode.PUZZLE:
                _UpdateDataPazzle();
                break;
        }
        _localData.Save();
    }

    /// <summary>
    /// No arcade data is written, but _UpdateData still saves local data afterwards.
    /// </summary>
    private void _UpdateDataArcade() {

    }

    private void _UpdateDataPazzle() {
        _localData.puzzleLevel = _levelCnfg.level;
    }

    private void _LoadLocalData() {
        _localData.Load();
        ValidateData();
    }

    private void _UpdateScore() {
        // The stored best score can only rise.
        _localData.bestScore = Mathf.Max(_localData.bestScore, GameScore.curBestScore);
    }

    private void _InitMode() {
        switch (_levelCnfg.mode) {
            case LevelConfig.Mode.PUZZLE:
                _InitPuzzleMode();
                break;
            case LevelConfig.Mode.ARCADE:
                _InitArcadeMode();
                break;
        }
    }

    private void _InitArcadeMode() {
        // Arcade always restarts at level 1 with the first-level complexity.
        _levelCnfg.level = 1;
        _complexity.rows = _arcadeFirstLevel._rows;
        _complexity.visibleRows = _arcadeFirstLevel._visibleRows;
        _complexity.colors = _arcadeFirstLevel._colors;
        _complexity.speed = _arcadeFirstLevel._speed;
        _complexity.gConfig.yMax = _arcadeFirstLevel._Ymax;
        _complexity.gConfig.threshold = _arcadeFirstLevel._threshold;
    }

    private void _InitPuzzleMode() {
        // Puzzle resumes from the saved level, which ValidateData has kept between 1 and the max.
        _levelCnfg.level = _localData.puzzleLevel;
    }

    /// <summary>
    /// The exit code is accepted but not used.
    /// </summary>
    public void Exit(ExitCode code = ExitCode.NONE) {
        Application.Quit();
    }

    public void Reset() {
        GameScore.Reset();
    }

    /// <summary>
    /// A puzzle level outside 1 to the max, for example 0 or 741 with a max of 740, is reset to 1;
    /// a negative best score becomes 0.
    /// </summary>
    public void ValidateData() {
        if (_localData.puzzleLevel < 1 || _localData.puzzleLevel > _maxPazzleLevel) {
            _localData.puzzleLevel = 1;
        }
        if(_localData.bestScore < 0) {
            _localData.bestScore = 0;
        }
    }
}

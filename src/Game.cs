/*
 * Runs one level. Awake reads level settings and complexity from App, then builds the field:
 * generated in ARCADE, loaded from a puzzle file in PUZZLE. It offsets the field by the hidden
 * rows and initialises cannon, UI and score. Each frame checks the dead line; arcade lowers the
 * field on a timer, puzzle after complexity.speed shots. A shot hides the dead line until reload,
 * and reload waits for field destruction. The level ends once, through OnOver.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Gartera;

public class Game : MonoBehaviour
{
    // EDITOR
    [SerializeField]
    private CandyField _field = null;
    [SerializeField]
    private Complexity _testComplexity = null;
    [SerializeField]
    private LocationConfig _locationCnfg = null;
    [SerializeField]
    private int _testPazzleLevel = 0; // #139
    [SerializeField]
    private Cannon _cannon = null;
    [SerializeField]
    private GameUI _gameUI = null;
    [SerializeField]
    private GameSound _gameSound = null;
    [SerializeField]
    private GameScore _gameScore = null;
    [SerializeField]
    private ObjectEvent _victory = null;
    [SerializeField]
    private ObjectEvent _defeat = null;
    [SerializeField]
    private ObjectEvent _back2menu = null;

    [SerializeField]
    private Complexity _complexity = null; 
    // PRIVATE
    private bool _isend = false;
    private App.LevelConfig _levelcnfg;
    private FieldGenerator.Config _Gconfig;
    /// <summary>
    /// Keeps DeadLine to a single pending WaitingForDeadLine; _Reloading clears it.
    /// </summary>
    private bool _isDeadlineStart = false;
    /// <summary>
    /// True while an _ArcadeGoDown coroutine is pending, so only one runs at a time.
    /// </summary>
    private bool _isArcadeTimer = false;
    private int _numberOfShots = 0;
    private bool _isFirstPress = false;
    /// <summary>
    /// The banner is shown on each of the first five frames.
    /// </summary>
    private int admobcount = 5;
    /// <summary>
    /// Starts true and Awake sets it false; CandyField skips colour counting while it is true.
    /// </summary>
    private bool _test = true;
    // <editor-fold> Accessors
    [SerializeField]
    private int _steps = 10; // #139

    public LocationConfig locationCnfg
    {
        get
        {
            return _locationCnfg;
        }
    }
    public CandyField field
    {
        get
        {
            return _field;
        }
    }
    public Complexity complexity
    {
        get
        {
            return _complexity;
        }
    }
    public bool test
    {
        get
        {
            return _test;
        }
    }
    public App.LevelConfig levelcnfg
    {
        get
        {
            return _levelcnfg;
        }
    }
    public GameScore gameScore
    {
        get
        {
            return _gameScore;
        }
    }
    public ObjectEvent onGameOver
    {
        get
        {
            return _defeat;
        }
    }
    // </editor-fold>
    private GameObject _deadLine
    {
        get
        {
            // Looked up by child name on every access.
            return transform.FindChild("DeadLine").gameObject;
        }
    }
    // <editor-fold> Initialize
    private void Awake()
    {
        _test = false;
        _isend = false;
        _Initialize();
    }
    private void Update()
    {
        if (admobcount > 0)
        {
            admobcount--;
            AdmobMIRETRA._showBanner();
        }
        _Update();
    }
    private void _Initialize()
    {
        App.i.admob.ShowBanner();
        _levelcnfg = App.i.levelCnfg;
        // Order matters: complexity must be loaded before the field is built, and _InitilizeMode
        // clamps visibleRows before _InitFieldPosition reads it.
        _InitComplexity();
        _InitilizeMode();
        _InitFieldPosition();
        _cannon.Initialize(_complexity);
        _gameUI.Initialize(this);
        _gameScore.Initialize(this);
    }
    private void _InitilizeForTest()
    {
        if (_testPazzleLevel > 0 && App.i.istest)
        {
            _levelcnfg.mode = App.LevelConfig.Mode.PUZZLE;
            _levelcnfg.level = _testPazzleLevel;
        }
    }
    private void _InitilizeMode()
    {
        int[,] field = null;
        switch (_levelcnfg.mode)
        {
            case App.LevelConfig.Mode.ARCADE:
            {
                field = _InitializeArcare();
            }
            break;
            case App.LevelConfig.Mode.PUZZLE:
            {
                field = _InitializePuzzle();
            }
            break;
        }
        _InitializeField(field);
        // visibleRows never exceeds rows, so the offset in _InitFieldPosition is never negative.
        _complexity.visibleRows = Mathf.Min(_complexity.visibleRows, _complexity.rows);
    }
    private void _InitializeField(int[,] curField)
    {

        _field.Initialize(this);
        _field.SetField(curField, _locationCnfg);
    }
    private void _InitComplexity()
    {
        _complexity = App.i.complexity;
        _Gconfig = _complexity.gConfig;
    }
    private void _InitFieldPosition()
    {
        Vector3 pos = field.transform.parent.localPosition;
        // Example: with 10 rows, 6 visible and the default step of -1, y grows by 4.
        pos.y -= (_complexity.rows - _complexity.visibleRows) * _locationCnfg.step;
        field.transform.parent.localPosition = pos;
    }
    private int[,] _InitializeArcare()
    {
        return _GenerateField();
    }
    private int[,] _GenerateField()
    {
        return new FieldGenerator().Generate(_complexity, _Gconfig);
    }
    private int[,] _InitializePuzzle()
    {
        int[,] level = _LoadPuzzleFromFile(GamePath.GetPuzzleName(_levelcnfg.level));
        _InitPazzleComplexity(level);
        return level;
    }
    private int[,] _LoadPuzzleFromFile(string file)
    {
        return LevelLoader.LoadPuzzle(file);
    }
    private void _InitPazzleComplexity(int[,] puzzleField)
    {
        // Colours come from YMathf.Max of the grid and every puzzle row is visible, so
        // _InitFieldPosition adds no offset.
        _complexity.colors = YMathf.Max(puzzleField);
        _complexity.rows = _complexity.visibleRows = puzzleField.GetLength(0);
    }

    // </editor-fold>
    private void _Update()
    {
        if (_deadLine.GetComponent<DeadLine>().isCollision)
        {
            DeadLine(_deadLine.GetComponent<DeadLine>());
        }
        // Each timer waits speed/_steps seconds and moves step/_steps, so the field covers one
        // full step every speed seconds. With speed 5 and _steps 10 it moves a tenth of a step
        // every 0.5 s.
        if (_levelcnfg.mode == App.LevelConfig.Mode.ARCADE && !_isend && !_isArcadeTimer)
        {
            _isArcadeTimer = true;
            StartCoroutine(_ArcadeGoDown((float)_complexity.speed/_steps));
        }
    }

    private IEnumerator _ArcadeGoDown(float time)
    {
        yield return new WaitForSeconds(time);
        _GoDown(_locationCnfg.step / _steps); // #139 
        _isArcadeTimer = false;
    }


    // <editor-fold> Field
    public GameObject CreateRow(int[] candiesNum)
    {
        return _field.CreateRow(candiesNum, _locationCnfg);
    }

    public void ClearField(bool testmode = false)
    {
        _field.ClearField(testmode);
    }

    public void UpdateRows()
    {
        _field.UpdateRows(_locationCnfg);
    }

    public void SetField(int[,] field)
    {
        _field.SetField(field, _locationCnfg);
    }

    public void InitPazzleComplexity()
    {
        _InitComplexity();
        // Recomputes colours from the current field and makes every row visible.
        _complexity.colors = YMathf.Max(_field.GetField());
        _complexity.visibleRows = _complexity.rows;
    }

    // </editor-fold>
    private void _ResetInput()
    {
        Input.ResetInputAxes();
    }

    private void OnPress(Manipulator m)
    {
        if (_isend)
        {
            return;
        }
        // The dead line's collider stays off while a shot is in flight; OnReload turns it back on.
        HideDeadLine();
        // The shot counter grows on every press; the sound plays only when Shoot returns true.
        _numberOfShots++;
        if (_cannon.Shoot(m.startPosition2, 0f))
        {
            _gameSound.Play(GameSound.Sound.SHOOT);
        }
    }

    private void OnReload(UnityEngine.Object data)
    {
        if (_isend)
        {
            return;
        }
        // An empty field ends the level as a victory.
        if (_field.IsEmpty())
        {
            EmptyField();
        }
        ShowDeadLine();
        // Puzzle mode: after complexity.speed counted shots the field moves one full step and the
        // count restarts.
        if (_levelcnfg.mode == App.LevelConfig.Mode.PUZZLE && _numberOfShots == complexity.speed) // #139 complexity.speed
        {
            _GoDown(_locationCnfg.step);
            _numberOfShots = 0;
        }
    }

    private void HideDeadLine()
    {
        _deadLine.GetComponent<EdgeCollider2D>().enabled = false;
    }

    private void ShowDeadLine()
    {
        _deadLine.GetComponent<EdgeCollider2D>().enabled = true;
    }

    public void Reload()
    {
        // OnReload runs at once; the cannon is re-armed later by _Reloading.
        OnReload(null);
        StartCoroutine(_Reloading());
    }

    private IEnumerator _Reloading()
    {
        // Waits two frame ends and 0.1 s, then until field destruction finishes, before re-arming
        // unless the level has ended.
        yield return new WaitForEndOfFrame();
        yield return new WaitForSeconds(0.1f);
        yield return new WaitForEndOfFrame();
        Debug.Log("Reloading");
        while (_field.isDestroy)
        {
            yield return new WaitForSeconds(0.1f);
        }
        if (!_isend)
        {
            _cannon.ReloadNow();
        }
        _isDeadlineStart = false;
    }

    private void _GoDown(float step)
    {
        Vector3 loc = _field.transform.parent.localPosition;
        // Adds step to y; with the default step of -1 this lowers the field.
        loc.y += step;
        _field.transform.parent.localPosition = loc;
    }

    public void DeadLine(DeadLine deadline)
    {
        // Further collisions while a check is pending are ignored.
        if (_isDeadlineStart)
        {
            return;
        }
        _isDeadlineStart = true;
        StartCoroutine(WaitingForDeadLine(deadline));
    }

    private IEnumerator WaitingForDeadLine(DeadLine deadline)
    {
        // Waits a frame and for destruction to finish, then ends in defeat only if the dead line
        // is still hit.
        yield return null;
        while (_field.isDestroy)
        {
            yield return new WaitForSeconds(0.1f);
        }
        if (deadline.isCollision)
            OnOver(false);
    }

    public void EmptyField()
    {
        OnOver(true);
    }

    private void OnOver(bool isvictory)
    {
        // Runs once per level; the score update happens before _isend is set.
        if (_isend)
            return;
        Debug.Log("OnOver");
        App.i.UpdateScore();
        _isend = true;
        if (isvictory)
        {
            OnVictory();
        }
        else
        {
            OnDefeat();
        }
    }

    private void OnDefeat()
    {
        Debug.Log("OnDefeat");
        _defeat.Call(null);
        _gameSound.Play(GameSound.Sound.DEFEAT);
    }

    private void OnVictory()
    {
        Debug.Log("OnVictory");
        _victory.Call(null);
        // NextLevel waits for the longer of the field's destroy time and the victory clip.
        Invoke("NextLevel", Mathf.Max(_field.destroyTime, _gameSound.GetClip(GameSound.Sound.VICTORY).length));
        _gameSound.Play(GameSound.Sound.VICTORY);
    }

    private void NextLevel()
    {
        App.i.LevelOver(true);
    }

    private void OnRestart()
    {
        App.i.StartGame(_levelcnfg.mode);
    }

    private void OnCandiesDestroy(object data)
    {
        _gameSound.Play(GameSound.Sound.DESTROY);
        // data must be a boxed int, otherwise the cast throws.
        _gameScore.Add((int)data);
    }

    private void Pause()
    {
        _back2menu.Call(null);
        Menu();
    }

    private void Menu()
    {
        App.i.LevelOver(false);
    }

    private void OnCandyTouchBorder()
    {
    }

    private void OnShowLeaderboard()
    {
        App.i.googlePlay.ShowLeaderboard();
    }

    private void OnDisable()
    {
        App.i.admob.HideBanner();
    }

    [Serializable]
    public class LocationConfig
    {
        /// <summary>
        /// Layout defaults, editable in the inspector: row spacing, first cell x, cell spacing,
        /// alternating row x offset and one field step.
        /// </summary>
        public float betweenRows = 0.87f;
        public float startPosAtRow = -0.448f;
        public float betweenCells = 0.112f;
        public float startRowPosAtField = -0.26f;
        public float step = -1f; // #139
    }
}

/*
 * Editor tool for building and storing puzzle levels that also runs outside play mode because of
 * ExecuteInEditMode. Each test update handles the save and load checkboxes, grows or shrinks the
 * field's rows to the inspector count, and has the Game refresh them. Levels are text files under
 * Resources/Puzzle/Levels, with one line per row and one digit per cell.
 */
using UnityEngine;
using System.IO;
using Gartera;

[ExecuteInEditMode]
public class TestPuzzle : Gartera.Testable
{
	[SerializeField]
	private Game _game;

    [SerializeField]
    private GameObject _field;

    [SerializeField]
    private int _nRows;

	[SerializeField]
    private int _CPR = 9;

    [SerializeField]
    private bool _save;

	[SerializeField]
	private string _saveFile;

	[SerializeField]
	private bool _load;

	[SerializeField]
	private string _loadFile;


    int _curNRows;
    
    void Start()
    {
        _Start();
    }

	void Update()
    {
        _Update();
    }

    protected override void _UpdateTest()
    {
		// The flags act as one-shot buttons: each is cleared before acting, so a single tick runs
		// it only once.
		if (_save)
		{
			_save = false;
			_Save();
		}
		if (_load)
		{
			_load = false;
			_Load();
		}

        if (_nRows < 0) _nRows = 0;
        // When the inspector count is unchanged but the field's child count differs, the field
        // wins: with 5 rows expected and 4 present, both counts become 4 and no row is added.
        if (_curNRows==_nRows && _field.transform.childCount != _nRows)
        {
            _curNRows = _nRows = _field.transform.childCount;
        }
        _curNRows = _nRows;
        if (_curNRows < _field.transform.childCount)
            _EraseRows();
        if (_curNRows > _field.transform.childCount)
            _AddRows();

		_game.UpdateRows();
    }

    protected override void _ClearTest()
    {
        _curNRows = 0;
        _game.ClearField (true);
    }

	////////////////////////////////////
	/// System block
    private void _AddRows()
    {
        GameObject _newRow = null;
        for (int i = _field.transform.childCount; i < _curNRows; ++i)
        {
            // Each new row starts with _CPR cells set to 0.
            _newRow = _game.CreateRow (YMem.Set(new int[_CPR], 0));
            _newRow.transform.parent = _field.transform;
        }
    }

    private void _EraseRows()
    {
        // Keeps removing the last child until the child count matches.
        while(_curNRows!=_field.transform.childCount)
        {
            _game.field.DestroyRow(_field.transform.childCount-1, true);
        }
    }

	private void _Save()
    {
		if (_saveFile == string.Empty)
			return;
		_SaveField (_game.field.GetField ());
    }

	private void _Load()
    {
		if (_loadFile == string.Empty)
			return;
		// Order matters: the old rows are cleared and the field initialized before the loaded grid
		// is set, and the counts are then synced to the new rows so the next update neither adds
		// nor erases any.
		_ClearTest ();
		_game.field.Initialize (_game);
		_game.SetField (_LoadField ());
		_curNRows = _nRows = _field.transform.childCount;
		_InitComplexity ();
    }

	private void _InitComplexity()
	{
		_game.InitPazzleComplexity ();
	}

	private void _SaveField(int[,] field)
	{
		string path = Application.dataPath + "/Game/Game/Resources/Puzzle/Levels/" + _saveFile + ".txt";
		string _str = string.Empty;
		int rows = field.GetLength (0);
		int CPR = field.GetLength (1);
		StreamWriter _sw = new StreamWriter (path);
		// LevelLoader drops the last character of each line, so lines end in CRLF on every platform.
		_sw.NewLine = "\r\n";
		for (int r = 0; r < rows; ++r)
		{
			_str = string.Empty;
			for (int c = 0; c < CPR; ++c)
			{
				_str += field [r, c].ToString ();
			}
			_sw.WriteLine (_str);
		}
		_sw.Close ();
	}

	private int[,] _LoadField()
	{
		string path = Application.dataPath + "/Game/Game/Resources/Puzzle/Levels/" + _loadFile + ".txt";

		using StreamReader _sr = new StreamReader (path);
		string _str = string.Empty;

		while (!_sr.EndOfStream)
		{
			_str += _sr.ReadLine ();
			_str += '\n';
		}

		if (_str == string.Empty)
			throw new UnityException ("Empty file");
		string[] _rows = _str.Split ('\n');
		// Every line gets a trailing newline, so Split yields one empty element at the end, which
		// is dropped here; a two-line file gives three pieces and two rows.
		int rows = _rows.Length-1;
		int CPR = _rows[0].Length;
		int[,] field = new int[rows, CPR];
		for (int r = 0; r < rows; ++r)
		{
			for (int c = 0; c < CPR; ++c)
			{
				// Subtracting 48, the code of '0', turns each digit character into its value, so
				// '7' becomes 7.
				field[r, c] = _rows[r][c]-48;
			}
		}
		_sr.Close ();
		return field;
	}

	// PUBLIC

    public virtual void Test()
    {
        var _gmObj = _field.gameObject;
        Debug.Log("FIELD");
        Debug.Log("ROWS");
        for (int i = 0; i < _gmObj.transform.childCount; ++i)
        {
            var _child = _gmObj.transform.GetChild(i);
            Debug.Log("Row" + i + " " + _child.GetComponent<CandyRow>().row);
            for (int j = 0; j < _child.childCount; ++j)
            {
                Debug.Log("Candy" + j + " " + _child.GetChild(j).GetComponent<Candy>().position);
            }
        }
    }
}

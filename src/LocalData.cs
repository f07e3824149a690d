/*
 * Persists the player's puzzle level and best score as an XML file that holds only encrypted
 * strings. Save codes the numbers with CoderByModulo, encrypts their text into encryptPuzzle and
 * encryptScore, writes PlayerData, and then decodes back so the public properties hold plain
 * values again; Load either seeds defaults on first run or reads the file and runs the same
 * decode. PlayerData also offers a binary form required by its base class.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using Gartera;
using Gartera.Algorithms;
using Gartera.YRegistry;
using Gartera.GooglePlayService;
using System.Xml;
using System.Xml.Serialization;

[System.Serializable]
public class PlayerData : BasicSaveDataBundle
{
    /// <summary>
    /// Kept out of the XML; only the encrypted strings below reach the file, and _Decoder rebuilds
    /// these two numbers after a load.
    /// </summary>
    [XmlIgnore]
	public int puzzleLevel = 0;
    [XmlIgnore]
	public int bestScore = 0;

	public string encryptPuzzle = string.Empty;
	public string encryptScore = string.Empty;

	public PlayerData()
	{										
	}

	public override void RegenerateSaveData()
	{
		puzzleLevel = 1;
        bestScore = 0;
	}

	/// <summary>
	/// Writes two Int32 values and then two length-prefixed strings; FromByteArray must read them
	/// in this same order, and null strings are stored as empty.
	/// </summary>
	public override byte[] ToByteArray()
	{
		using (MemoryStream ms = new MemoryStream())
		{
			BinaryWriter writer = new BinaryWriter(ms);
			writer.Write(puzzleLevel);
			writer.Write(bestScore);
			writer.Write(encryptPuzzle ?? string.Empty);
			writer.Write(encryptScore ?? string.Empty);
			writer.Flush();
			return ms.ToArray();
		}
	}
	
	public override BasicSaveDataBundle FromByteArray(byte[] array)
	{
		// A null or empty array, or any read error such as a truncated stream, yields null rather
		// than an exception.
		if (array == null || array.Length == 0)
		{
			Debug.LogWarning("Serialization of zero sized array!");
			return null;
		}
	
		using (MemoryStream memStream = new MemoryStream(array))
		{
			try
			{
				BinaryReader reader = new BinaryReader(memStream);
				var playerData = new PlayerData();
				playerData.puzzleLevel = reader.ReadInt32();
				playerData.bestScore = reader.ReadInt32();
				playerData.encryptPuzzle = reader.ReadString();
				playerData.encryptScore = reader.ReadString();
                return playerData;
			} catch (System.Exception e)
			{
				Debug.LogError("Error when reading stream: "+e.Message);
			}
		}
		return null;
	}
}

public class LocalData : MonoBehaviour {
	public enum DataType
	{
		NONE,
        PUZZLE_LEVEL,
        BEST_SCORE,
	}

    const string xmlsave = "playerdata.txt";
    
    public UILabel label;
    public System.Action onSaved;

	private PlayerData _data;
	private AndroidSaveSystem _savesystem;
	private CoderByModulo _coder;
	private Dictionary<DataType, BasicRegistryField> _fields;
    private DataEncryptor _dataEncryptor;
	private bool _isLoaded;
    private string _ecnryptPuzzle;
    private string _ecnryptScore;

	public LocalData()
	{
		_data = new PlayerData();
        _savesystem = new AndroidSaveSystem();
		_coder = new CoderByModulo(1000007);
        _fields = new Dictionary<DataType, BasicRegistryField>();
        _fields.Add(DataType.PUZZLE_LEVEL, new RegistryFieldInt("PuzzleLevel"));
        _fields.Add(DataType.BEST_SCORE, new RegistryFieldInt("BestScore"));

		// key placeholder
		byte[] key = new byte[24] {1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15, 16, 17, 18, 19, 20, 21, 22, 23, 24 };
		// IV placeholder
		byte[] iv = new byte[8] {1, 2, 3, 4, 5, 6, 7, 8};
		// One encryptor serves both directions, so a file can be read back only with the same key
		// and IV.
		_dataEncryptor = new DataEncryptor(key, iv);
	}


	public int puzzleLevel
	{
		get
		{
			return _data.puzzleLevel;
		}
		set
		{
			_data.puzzleLevel = value;
		}
	}

    public int bestScore
    {
        get
        {
            return _data.bestScore;
        }
        set
        {
            _data.bestScore = value;
        }
    }

    public void Save()
	{
        Debug.Log("Save");
        // The order matters: _Coder overwrites the plain numbers with coded ones, so _Decoder must
        // follow the write or puzzleLevel and bestScore would return coded values.
        _Coder();
        _SaveToXML();
        _Decoder();

        if (onSaved != null)
        {
            onSaved();
        }
	}

	public void Load()
	{
		_isLoaded = false;

		// IsFirstRun sets its PlayerPrefs key as a side effect, so only the first call per install
		// takes this branch, which saves the defaults of level 1 and score 0.
		if (IsFirstRun())
		{
			_data.RegenerateSaveData();
			Save();
		}
		else
		{
            // Deserialized data has level and score at 0 until _Decoder rebuilds them from the
            // encrypted strings.
            _LoadFromXML();
			_Decoder();
		}
        
	}

	private void _SaveToRegistry()
	{
        _fields[DataType.PUZZLE_LEVEL].field = _data.puzzleLevel;
        _fields[DataType.BEST_SCORE].field = _data.bestScore;

		foreach (var item in _fields)
		{
			item.Value.Save();
		}
	}

	private void _LoadFromRegistry()
	{
        Debug.Log("_LoadFromRegistry");
		foreach (var item in _fields)
		{
			item.Value.Load();
		}

        _data.puzzleLevel = (int)_fields[DataType.PUZZLE_LEVEL].field;
        _data.bestScore = (int)_fields[DataType.BEST_SCORE].field;

		_isLoaded = true;

        Debug.Log("_LoadFromRegistry: " 
            + _data.puzzleLevel + " " 
            + _data.bestScore);
	}

	public bool IsFirstRun()
	{
		string first_run = "FirstRun";
		if (PlayerPrefs.HasKey(first_run))
		{
			return false;
		}
		PlayerPrefs.SetInt(first_run, 1);
		return true;
	}

    private void _LoadFromXML()
    {
        XmlSerializer serializer = new XmlSerializer(typeof(PlayerData));
        using StreamReader reader = new StreamReader(GamePath.GetDataPath(xmlsave));
        XmlReaderSettings settings = new XmlReaderSettings();
        // Replaces _data wholesale; the null resolver keeps the reader from loading external
        // resources named in the file.
        settings.XmlResolver = null;
        _data = serializer.Deserialize(XmlReader.Create(reader, settings)) as PlayerData;
        reader.Close();
    }

    private void _SaveToXML()
    {
        XmlSerializer serializer = new XmlSerializer(typeof(PlayerData));
        FileStream stream = new FileStream(GamePath.GetDataPath(xmlsave), FileMode.Create);
        serializer.Serialize(stream, _data);
        stream.Close();
    }

    private PlayerData _GetPlayerData()
    {
        var dtemp = new PlayerData();

        dtemp.bestScore = _data.bestScore;
        dtemp.puzzleLevel = _data.puzzleLevel;

        return dtemp;
    }

    private void _SetPlayerData(PlayerData data)
    {
        _data.bestScore = data.bestScore;
        _data.puzzleLevel = data.puzzleLevel;
    }

    private void _Coder()
    {
        // Each number is coded by _coder, and the decimal text of the coded value is encrypted;
        // both the coded int and the ciphertext stay in _data until _Decoder runs.
        _data.puzzleLevel = _coder.Coder(_data.puzzleLevel);
        _data.bestScore = _coder.Coder(_data.bestScore);

		_data.encryptPuzzle = _dataEncryptor.EncryptString(_data.puzzleLevel.ToString());
        _data.encryptScore = _dataEncryptor.EncryptString(_data.bestScore.ToString());
    }

	private void _Decoder()
	{
        var spuzzle = _dataEncryptor.DecryptString(_data.encryptPuzzle);
        var sscore = _dataEncryptor.DecryptString(_data.encryptScore);

        // Convert.ToInt32 throws on text that is not a number, so a damaged file fails here before
        // decoding.
        _data.puzzleLevel = System.Convert.ToInt32(spuzzle);
        _data.bestScore = System.Convert.ToInt32(sscore);

        _data.puzzleLevel = _coder.Decoder(_data.puzzleLevel);
        _data.bestScore = _coder.Decoder(_data.bestScore);

	}
}

/*
 * Holds arcade difficulty numbers and round-trips them through XML: Save writes this object to a
 * file, and Load parses a TextAsset into a new instance.
 */
using UnityEngine;
using System.Xml.Serialization;
using System.Xml;
using System.IO;

[System.Serializable]
public class ArcadeSetting {
	private Complexity _complexity;
	[SerializeField] string fileName;
    [SerializeField] bool save;
    public int _rows;
    public int _visibleRows;
    public int _speed;
    public int _colors;
    public int _Ymax;
    public int _threshold;
    /// <summary>
    /// XmlAttribute fields are written as attributes of the root element and the other public
    /// fields as child elements; private fields such as fileName and save are not written.
    /// </summary>
    [XmlAttribute("_maxVisibleRows")]
    public int _maxVisibleRows;
    [XmlAttribute("_maxRows")]
    public int _maxRows;
    [XmlAttribute("_maxSpeed")]
    public int _maxSpeed;
    [XmlAttribute("_maxColors")]
    public int _maxColors;
    [XmlAttribute("_minThreshold")]
    public int _minThreshold;
    [XmlAttribute("_minYMax")]
    public int _minYMax;

    public void Save(string file)
    {
		// Does nothing unless the inspector flag save is set; an empty file argument falls back to
		// fileName, and FileMode.Create overwrites any existing file.
		if (!save)
		{	
			return;
		}
        if (file == string.Empty)
        {
            file = fileName;
        }
        XmlSerializer serializer = new XmlSerializer(typeof(ArcadeSetting));
        FileStream stream = new FileStream(file, FileMode.Create);
        serializer.Serialize(stream, this);
        stream.Close();
    }

    public ArcadeSetting Load(TextAsset file)
    {
        // Reads none of this instance's fields and returns a fresh object; the null resolver stops
        // the reader from fetching external resources named in the XML.
        XmlSerializer serializer = new XmlSerializer(typeof(ArcadeSetting));
        StringReader reader = new StringReader(file.text);
        XmlReaderSettings settings = new XmlReaderSettings();
        settings.XmlResolver = null;
        ArcadeSetting setting = serializer.Deserialize(XmlReader.Create(reader, settings)) as ArcadeSetting;
        reader.Close();
        return setting;
    }
}

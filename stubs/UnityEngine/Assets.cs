// Stand-in for the engine's assets and devices: Resources (files under every Resources folder of
// Application.dataPath, prefabs from EngineHost), PlayerPrefs kept in a file, the orthographic
// camera, and sprites, sounds and animations that only record and log what they are told.
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Resources
    {
        public static Object Load(string path)
        {
            return EngineHost.Prefab(path) ?? Files(Path.GetDirectoryName(path), Path.GetFileName(path)).FirstOrDefault();
        }

        public static T Load<T>(string path) where T : Object { return Load(path) as T; }

        public static Object[] LoadAll(string path) { return Files(path, "*").ToArray(); }

        // Text files come as a TextAsset; an image as its Texture2D followed by its Sprite.
        private static IEnumerable<Object> Files(string folder, string name)
        {
            var roots = Directory.GetDirectories(Application.dataPath, "Resources", SearchOption.AllDirectories);
            var files = roots.Select(r => Path.Combine(r, folder)).Where(Directory.Exists)
                .SelectMany(d => Directory.GetFiles(d, name + ".*").OrderBy(f => f, System.StringComparer.Ordinal));
            foreach (var file in files)
            {
                string asset = Path.GetFileNameWithoutExtension(file);
                if (file.EndsWith(".png"))
                {
                    var bytes = File.ReadAllBytes(file);
                    var texture = new Texture2D { name = asset, width = BigEndian(bytes, 16), height = BigEndian(bytes, 20) };
                    yield return texture;
                    yield return Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
                }
                else yield return new TextAsset { name = asset, text = File.ReadAllText(file) };
            }
        }

        private static int BigEndian(byte[] b, int at) { return b[at] << 24 | b[at + 1] << 16 | b[at + 2] << 8 | b[at + 3]; }
    }

    public class TextAsset : Object { public string text { get; internal set; } }

    public class Texture2D : Object
    {
        public int width { get; internal set; }
        public int height { get; internal set; }
    }

    public class Sprite : Object
    {
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return new Sprite { name = texture.name }; }
    }

    public class SpriteRenderer : Component
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = new Color { r = 1, g = 1, b = 1, a = 1 };
    }

    public class AudioClip : Object
    {
        public float length { get; }
        public AudioClip(string name, float length) { this.name = name; this.length = length; }
    }

    public class AudioSource : Behaviour
    {
        public void PlayOneShot(AudioClip clip) { Debug.Log("Sound: " + clip?.name); }
    }

    public static class AudioListener
    {
        public static float volume { get; set; } = 1;
    }

    public class AnimationClip : Object
    {
        public float length { get; }
        public AnimationClip(string name, float length) { this.name = name; this.length = length; }
    }

    public class Animation : Behaviour
    {
        private Dictionary<string, AnimationClip> _clips = new Dictionary<string, AnimationClip>();
        public void AddClip(AnimationClip clip, string newName) { _clips[newName] = clip; }
        public bool Play(string animation) { return _clips.ContainsKey(animation); }
        public void Stop() { }
        internal protected override void Cloned() { _clips = new Dictionary<string, AnimationClip>(_clips); }
    }

    public class Animator : Behaviour
    {
        public void Play(string stateName) { Debug.Log("Animator " + name + ": " + stateName); }
    }

    public static class PlayerPrefs
    {
        internal static Dictionary<string, int> values;
        private static string File_ { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); } }

        private static Dictionary<string, int> Values
        {
            get
            {
                if (values == null)
                    values = File.Exists(File_) ? File.ReadAllLines(File_).Select(l => l.Split('=')).ToDictionary(p => p[0], p => int.Parse(p[1])) : new Dictionary<string, int>();
                return values;
            }
        }

        public static bool HasKey(string key) { return Values.ContainsKey(key); }
        public static int GetInt(string key) { return Values.TryGetValue(key, out var v) ? v : 0; }
        public static void SetInt(string key, int value)
        {
            Values[key] = value;
            File.WriteAllLines(File_, Values.Select(p => p.Key + "=" + p.Value));
        }
    }

    // An orthographic camera on a screen of pixelWidth x pixelHeight.
    public class Camera : Behaviour
    {
        private const float orthographicSize = 8, pixelWidth = 480, pixelHeight = 800;

        public static Camera main { get { return EngineHost.All<Camera>().FirstOrDefault(c => c.gameObject.activeInHierarchy); } }

        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            float units = pixelHeight / (2 * orthographicSize);
            Vector3 c = transform.position;
            return new Vector3((p.x - c.x) * units + pixelWidth / 2f, (p.y - c.y) * units + pixelHeight / 2f, p.z - c.z);
        }
    }
}

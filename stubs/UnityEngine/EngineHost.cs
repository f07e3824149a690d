// Stand-in for the engine's runtime: scene loading, the object lifecycle, the frame loop with fixed
// steps, coroutines, Invoke and messages. EngineHost is the host side (not engine API): the player
// and the tests register scenes and prefabs with it, load a scene, run frames and press the pointer.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class EngineHost
    {
        private class Routine { public MonoBehaviour owner; public IEnumerator it; public int frame; public float at; public bool endOfFrame; }

        internal static List<GameObject> objects = new List<GameObject>();
        internal static HashSet<GameObject> kept = new HashSet<GameObject>();
        internal static List<Object> pendingDestroy = new List<Object>();
        internal static List<(MonoBehaviour owner, string method, float at)> invokes = new List<(MonoBehaviour, string, float)>();
        private static List<Routine> _routines = new List<Routine>();
        private static List<(string name, Action build)> _scenes = new List<(string, Action)>();
        private static Dictionary<string, Func<GameObject>> _prefabBuilders = new Dictionary<string, Func<GameObject>>();
        internal static Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
        private static Dictionary<(Type, string), MethodInfo[]> _methods = new Dictionary<(Type, string), MethodInfo[]>();
        private static int _suspend, _asset, _frame;
        private static float _fixedTime;
        private static bool _press;
        internal static string pendingLoad;
        private static Dictionary<FieldInfo, object> _statics;

        public static float time { get; private set; }
        public static string scene { get; private set; }
        public static bool quit { get; internal set; }
        public static readonly List<string> log = new List<string>();

        // Starts over as a new run of the game: no objects, scenes, prefabs or script statics.
        public static void Reset(string dataPath, string persistentDataPath)
        {
            objects.Clear(); kept.Clear(); pendingDestroy.Clear(); invokes.Clear(); _routines.Clear();
            _scenes.Clear(); _prefabBuilders.Clear(); prefabs.Clear(); log.Clear();
            _suspend = _asset = _frame = 0; _fixedTime = time = 0; _press = quit = false;
            scene = pendingLoad = null;
            Application.dataPath = dataPath;
            Application.persistentDataPath = persistentDataPath;
            Directory.CreateDirectory(persistentDataPath);
            PlayerPrefs.values = null;
            Social.Reset();
            AudioListener.volume = 1;
            Input.mousePosition = Vector3.zero;
            // As the engine reloads the scripts' domain: statics get their initial values again.
            if (_statics == null)
                _statics = typeof(EngineHost).Assembly.GetTypes()
                    .Where(t => !(t.Namespace ?? "").StartsWith("UnityEngine") && !t.ContainsGenericParameters && !t.Name.StartsWith("<"))
                    .SelectMany(t => { System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(t.TypeHandle); return t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly); })
                    .Where(f => !f.IsLiteral && !f.IsInitOnly).ToDictionary(f => f, f => f.GetValue(null));
            foreach (var f in _statics) f.Key.SetValue(null, f.Value);
        }

        public static void RegisterScene(string name, Action build) { _scenes.Add((name, build)); }
        public static void RegisterPrefab(string path, Func<GameObject> build) { _prefabBuilders[path] = build; }

        internal static GameObject Prefab(string path)
        {
            if (!prefabs.ContainsKey(path) && _prefabBuilders.ContainsKey(path))
            {
                _asset++;
                try { prefabs[path] = _prefabBuilders[path](); } finally { _asset--; }
            }
            return prefabs.TryGetValue(path, out var prefab) ? prefab : null;
        }

        internal static string SceneName(int index) { return _scenes[index].name; }

        public static void LoadScene(string name)
        {
            pendingLoad = null;
            foreach (var go in objects.Where(o => o.transform.parent == null && !kept.Contains(o)).ToList())
                DestroyNow(go);
            scene = name;
            _suspend++;
            try { _scenes.First(s => s.name == name).build(); } finally { _suspend--; }
            foreach (var go in objects.ToList())
                if (go.activeInHierarchy) foreach (var c in go.components.ToList()) Wake(c);
        }

        public static void Run(float seconds)
        {
            // Frames are always 1/60 s apart here, so Run(1.5f) plays 90 frames and time after
            // frame n is n / 60, whereas the engine's frame time follows the real clock.
            for (int n = (int)Math.Round(seconds * 60); n > 0 && !quit; n--) Frame();
        }

        public static void Press(float x, float y)
        {
            Input.mousePosition = new Vector3(x, y, 0);
            _press = true;
        }

        public static GameObject Find(string name) { return objects.FirstOrDefault(o => o.name == name && !o.destroyed); }

        public static IEnumerable<T> All<T>() { return objects.Where(o => !o.destroyed).SelectMany(o => o.components.OfType<T>()); }

        private static void Frame()
        {
            _frame++;
            time = _frame / 60f;
            Starts();
            while (_fixedTime + 0.02f <= time + 1e-5f)
            {
                _fixedTime += 0.02f;
                Each("FixedUpdate");
                Physics2D.Step(0.02f);
                Starts();
            }
            Input.down = _press;
            _press = false;
            Each("Update");
            Resume(false);
            foreach (var inv in invokes.Where(i => i.at <= time + 1e-5f).ToList())
            {
                invokes.Remove(inv);
                if (inv.owner != null) Call(inv.owner, inv.method, null);
            }
            Input.down = false;
            Resume(true);
            foreach (var obj in pendingDestroy.ToList()) DestroyNow(obj);
            pendingDestroy.Clear();
            if (pendingLoad != null) LoadScene(pendingLoad);
        }

        private static IEnumerable<MonoBehaviour> Running()
        {
            return objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<MonoBehaviour>()).Where(m => m.enabled && !m.destroyed).ToList();
        }

        private static void Starts()
        {
            foreach (var m in Running().Where(m => m.awoken && !m.started)) { m.started = true; Call(m, "Start", null); }
        }

        private static void Each(string method)
        {
            foreach (var m in Running().Where(m => m.started))
                if (!m.destroyed && m.gameObject.activeInHierarchy) Call(m, method, null);
        }

        internal static void StartCoroutine(MonoBehaviour owner, IEnumerator it)
        {
            var r = new Routine { owner = owner, it = it };
            if (Advance(r)) _routines.Add(r);
        }

        private static bool Advance(Routine r)
        {
            try { if (!r.it.MoveNext()) return false; }
            catch (Exception e) { Debug.LogException(e); return false; }
            // Only WaitForEndOfFrame and WaitForSeconds are understood here; any other yielded
            // value, an IEnumerator included, just waits one frame and is not run, whereas Unity
            // runs a yielded IEnumerator as a nested coroutine and resumes after it ends.
            r.endOfFrame = r.it.Current is WaitForEndOfFrame;
            r.frame = r.endOfFrame ? _frame : _frame + 1;
            r.at = r.it.Current is WaitForSeconds w ? time + w.seconds : 0;
            return true;
        }

        private static void Resume(bool endOfFrame)
        {
            foreach (var r in _routines.ToList())
            {
                if (r.owner == null || !r.owner.gameObject.activeInHierarchy) { _routines.Remove(r); continue; }
                if (r.endOfFrame == endOfFrame && r.frame <= _frame && r.at <= time + 1e-5f && !Advance(r)) _routines.Remove(r);
            }
        }

        internal static void Register(GameObject go) { if (_asset == 0) objects.Add(go); }

        internal static void Added(Component c)
        {
            if (_suspend == 0 && _asset == 0 && c.gameObject.activeInHierarchy) Wake(c);
        }

        private static void Wake(Component c)
        {
            if (!(c is MonoBehaviour m) || m.destroyed) return;
            if (!m.awoken) { m.awoken = true; Call(m, "Awake", null); }
            if (m.enabled && !m.onEnabled && !m.destroyed) { m.onEnabled = true; Call(m, "OnEnable", null); }
        }

        private static IEnumerable<GameObject> Tree(GameObject go)
        {
            return new[] { go }.Concat(go.transform.children.ToList().SelectMany(t => Tree(t.gameObject)));
        }

        internal static void Activation(GameObject go, bool on)
        {
            if (_suspend > 0 || _asset > 0) return;
            foreach (var o in Tree(go).Where(o => o.activeInHierarchy).ToList())
                foreach (var c in o.components.ToList())
                {
                    if (on) Wake(c);
                    else if (c is MonoBehaviour m && m.onEnabled) { m.onEnabled = false; Call(m, "OnDisable", null); }
                }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj is null || obj.destroyed) return;
            // A component destroyed here gets no OnDisable or OnDestroy, unlike Unity, which calls
            // them on a MonoBehaviour that is destroyed.
            if (obj is Component comp) { comp.destroyed = true; comp.gameObject.components.Remove(comp); return; }
            var go = (GameObject)obj;
            var tree = Tree(go).ToList();
            foreach (var o in tree)
                foreach (var m in o.components.OfType<MonoBehaviour>().ToList())
                {
                    if (m.onEnabled) { m.onEnabled = false; Call(m, "OnDisable", null); }
                    if (m.awoken) Call(m, "OnDestroy", null);
                }
            foreach (var o in tree) { o.destroyed = true; o.components.ForEach(c => c.destroyed = true); objects.Remove(o); }
            go.transform.parent?.children.Remove(go.transform);
            kept.Remove(go);
        }

        // Instantiate: copies the object with its children and components; references inside the
        // copied tree point at the copies.
        internal static Object Clone(Object original)
        {
            var map = new Dictionary<object, object>();
            var copies = new List<Component>();
            var clone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);
            GameObject Copy(GameObject src, Transform parent)
            {
                var go = new GameObject(src.name) { active = src.active };
                map[src] = go; map[src.transform] = go.transform;
                if (parent != null) parent.children.Add(go.transform);
                typeof(Transform).GetField("_parent", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(go.transform, parent);
                go.transform.localPosition = src.transform.localPosition;
                go.transform.localRotation = src.transform.localRotation;
                go.transform.localScale = src.transform.localScale;
                foreach (var c in src.components.Where(c => !(c is Transform)))
                {
                    // MemberwiseClone copies every field, serialized or not, and the copy shares
                    // reference-type values such as arrays and lists with the original; Unity
                    // copies only serialized fields and gives the copy its own values.
                    var copy = (Component)clone.Invoke(c, null);
                    copy.gameObject = go; copy.awoken = copy.started = copy.onEnabled = false;
                    copy.Cloned();
                    go.components.Add(copy); copies.Add(copy); map[c] = copy;
                }
                foreach (var child in src.transform.children) Copy(child.gameObject, go.transform);
                return go;
            }
            // Only a GameObject can be copied here, so a component passed to Instantiate fails
            // this cast, whereas Unity copies the component's GameObject and returns the copied
            // component.
            var root = Copy((GameObject)original, null);
            root.name = original.name + "(Clone)";
            foreach (var c in copies)
                for (var t = c.GetType(); t != typeof(Component); t = t.BaseType)
                    foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (f.GetValue(c) is Object o && map.TryGetValue(o, out var to)) f.SetValue(c, to);
            if (_asset == 0 && _suspend == 0)
                foreach (var go in Tree(root).Where(o => o.activeInHierarchy).ToList())
                    foreach (var c in go.components.ToList()) Wake(c);
            return root;
        }

        // As the engine deserializes a component: serializable class fields are created, strings
        // are empty and arrays have no elements.
        internal static void FillSerialized(object target)
        {
            for (var t = target.GetType(); t != null && t != typeof(Component) && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!(f.IsPublic || f.IsDefined(typeof(SerializeField))) || f.GetValue(target) != null || f.FieldType.IsValueType) continue;
                    var type = f.FieldType;
                    if (type == typeof(string)) f.SetValue(target, "");
                    else if (type.IsArray) f.SetValue(target, Array.CreateInstance(type.GetElementType(), 0));
                    else if ((type.Attributes & TypeAttributes.Serializable) != 0 && !typeof(Object).IsAssignableFrom(type) && !type.IsAbstract && type.GetConstructor(Type.EmptyTypes) != null)
                    {
                        var value = Activator.CreateInstance(type);
                        f.SetValue(target, value);
                        FillSerialized(value);
                    }
                }
        }

        // Calls a method by name, of any access, with the argument or with none when it takes none.
        internal static bool Call(Component target, string method, object arg)
        {
            var type = target.GetType();
            if (!_methods.TryGetValue((type, method), out var found))
            {
                var list = new List<MethodInfo>();
                for (var t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
                    list.AddRange(t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .Where(m => m.Name == method && m.GetParameters().Length <= 1));
                _methods[(type, method)] = found = list.ToArray();
            }
            var info = found.FirstOrDefault(m => m.GetParameters().Length == 0 || arg == null || m.GetParameters()[0].ParameterType.IsInstanceOfType(arg));
            if (info == null) return false;
            try { info.Invoke(target, info.GetParameters().Length == 0 ? null : new[] { arg }); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
            return true;
        }
    }

    public class WaitForSeconds
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class WaitForEndOfFrame { }

    public enum RuntimePlatform { WindowsEditor, LinuxPlayer }

    public static class Application
    {
        public static string dataPath { get; set; }
        public static string persistentDataPath { get; set; }
        /// <summary>
        /// A fixed value here, whatever the machine; Unity gives the platform actually running.
        /// </summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
        public static bool isPlaying { get { return true; } }
        public static void LoadLevel(string name) { EngineHost.pendingLoad = name; }
        public static void LoadLevel(int index) { EngineHost.pendingLoad = EngineHost.SceneName(index); }
        public static void Quit() { Debug.Log("Application.Quit"); EngineHost.quit = true; }
    }

    public static class Debug
    {
        public static void Log(object message) { Write("", message); }
        public static void LogWarning(object message) { Write("warning: ", message); }
        public static void LogError(object message) { Write("error: ", message); }
        internal static void LogException(Exception e) { Write("exception: ", e); }
        private static void Write(string level, object message)
        {
            EngineHost.log.Add(level + message);
            Console.Error.WriteLine(level + message);
        }
    }

    public static class Input
    {
        internal static bool down;
        public static Vector3 mousePosition { get; internal set; }
        /// <summary>
        /// Only button 0 can report a press here; every other button gives false, unlike Unity.
        /// </summary>
        public static bool GetMouseButtonDown(int button) { return button == 0 && down; }
        public static void ResetInputAxes() { down = false; }
    }
}

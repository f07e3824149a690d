using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

namespace Gartera
{
    /// <summary>
    /// A cell or grid position: x is the row, y the column.
    /// </summary>
    public struct Point
    {
        public int x;
        public int y;

        public Point(int x, int y)
        {
            this.x = x;
            this.y = y;
        }

        public static Point zero { get { return new Point(0, 0); } }

        public static bool operator ==(Point a, Point b) { return a.x == b.x && a.y == b.y; }
        public static bool operator !=(Point a, Point b) { return !(a == b); }
        public override bool Equals(object obj) { return obj is Point && (Point)obj == this; }
        public override int GetHashCode() { return x * 7919 + y; }
        public override string ToString() { return "(" + x + ", " + y + ")"; }
    }

    public static class YMem
    {
        public static T[] Set<T>(T[] array, T value)
        {
            for (int i = 0; i < array.Length; ++i)
                array[i] = value;
            return array;
        }

        public static void Set<T>(T[,] array, T value)
        {
            for (int i = 0; i < array.GetLength(0); ++i)
                for (int j = 0; j < array.GetLength(1); ++j)
                    array[i, j] = value;
        }

        public static List<T> CreateList1<T>(int count, T value)
        {
            return new List<T>(Set(new T[count], value));
        }
    }

    public static class YConvert
    {
        public static List<List<int>> ToList2(int[,] array)
        {
            var list = new List<List<int>>();
            for (int i = 0; i < array.GetLength(0); ++i)
            {
                list.Add(new List<int>());
                for (int j = 0; j < array.GetLength(1); ++j)
                    list[i].Add(array[i, j]);
            }
            return list;
        }
    }

    public static class YRandom
    {
        public static T Rand<T>(T[] array)
        {
            return array[UnityEngine.Random.Range(0, array.Length)];
        }

        /// <summary>
        /// Draws a key with a chance proportional to its weight; when no weight is above zero, any key.
        /// </summary>
        public static int AbsProb(Dictionary<int, float> weights)
        {
            float total = 0;
            foreach (var item in weights)
                total += item.Value;
            if (total <= 0)
                return Rand(new List<int>(weights.Keys).ToArray());
            float r = UnityEngine.Random.value * total;
            int last = 0;
            foreach (var item in weights)
            {
                if (item.Value <= 0)
                    continue;
                last = item.Key;
                if (r < item.Value)
                    return item.Key;
                r -= item.Value;
            }
            return last;
        }
    }

    public static class YDebug
    {
        public static void Log(string text, string tag)
        {
            Debug.Log(tag + ": " + text);
        }

        public static void Log(int[,] matrix, string tag)
        {
            var text = new StringBuilder();
            for (int i = 0; i < matrix.GetLength(0); ++i)
            {
                text.Append('\n');
                for (int j = 0; j < matrix.GetLength(1); ++j)
                    text.Append(matrix[i, j]).Append(' ');
            }
            Log(text.ToString(), tag);
        }
    }

    public static class YGameObject
    {
        public static void Destroy(GameObject obj, bool immediate)
        {
            if (immediate)
                UnityEngine.Object.DestroyImmediate(obj);
            else
                UnityEngine.Object.Destroy(obj);
        }
    }

    /// <summary>
    /// An inspector-wired event: each receiver gets the message with the data, then onEvent is
    /// raised.
    /// </summary>
    [Serializable]
    public class ObjectEvent
    {
        [Serializable]
        public class Receiver
        {
            public GameObject target;
            public string method;
        }

        public List<Receiver> receivers = new List<Receiver>();
        public event Action<object> onEvent;

        public void Call(object data)
        {
            foreach (var receiver in receivers)
                receiver.target.SendMessage(receiver.method, data);
            if (onEvent != null)
                onEvent(data);
        }
    }

    /// <summary>
    /// Pointer positions in screen pixels: where the last press started and where it is now.
    /// </summary>
    public class Manipulator
    {
        public Vector2 startPosition2 { get; set; }
        public Vector2 curPosition2 { get; set; }
    }

    /// <summary>
    /// Follows the pointer and sends OnPress(manipulator) to its object when the pointer goes down.
    /// </summary>
    public class ManipulatorAdapter : MonoBehaviour
    {
        private Manipulator _manipulator = new Manipulator();

        public Manipulator manipulator { get { return _manipulator; } }

        void Update()
        {
            _manipulator.curPosition2 = Input.mousePosition;
            if (Input.GetMouseButtonDown(0))
            {
                _manipulator.startPosition2 = _manipulator.curPosition2;
                SendMessage("OnPress", _manipulator);
            }
        }
    }

    /// <summary>
    /// Base of in-scene test tools: while _test is on each update runs _UpdateTest; setting _clear
    /// runs _ClearTest once.
    /// </summary>
    public abstract class Testable : MonoBehaviour
    {
        [SerializeField]
        protected bool _test;
        [SerializeField]
        protected bool _clear;

        protected void _Start()
        {
            _Update();
        }

        protected void _Update()
        {
            if (_clear)
            {
                _clear = false;
                _ClearTest();
            }
            if (_test)
                _UpdateTest();
        }

        protected abstract void _UpdateTest();
        protected abstract void _ClearTest();
    }

    /// <summary>
    /// TripleDES with the given 24-byte key and 8-byte IV; encrypted strings are Base64.
    /// </summary>
    public class DataEncryptor
    {
        private byte[] _key;
        private byte[] _iv;

        public DataEncryptor(byte[] key, byte[] iv)
        {
            _key = key;
            _iv = iv;
        }

        public string EncryptString(string text)
        {
            return Convert.ToBase64String(_Transform(Encoding.UTF8.GetBytes(text), true));
        }

        public string DecryptString(string text)
        {
            return Encoding.UTF8.GetString(_Transform(Convert.FromBase64String(text), false));
        }

        private byte[] _Transform(byte[] data, bool encrypt)
        {
            using (var des = TripleDES.Create())
            using (var transform = encrypt ? des.CreateEncryptor(_key, _iv) : des.CreateDecryptor(_key, _iv))
                return transform.TransformFinalBlock(data, 0, data.Length);
        }
    }
}

// Stand-in for the rest of UnityEngine the scripts call: Time, Input (fed by the host), Application, Cursor,
// Debug, Gizmos (draws nothing), the inspector attributes, PlayerPrefs (kept in a small file), Camera,
// Animator (records what it is asked; the host plays the clips), SpriteRenderer and Sprite (blank art).
// Not Unity's code.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Time
    {
        /// <summary>Scaled time, as Unity's.</summary>
        public static float time, deltaTime, timeScale = 1;
    }

    public enum KeyCode { Space, A, D, J, R, LeftShift, LeftArrow, RightArrow, Mouse0, Mouse1 }

    /// <summary>The host holds keys and moves the mouse (screen pixels); Down and Up are the change since the last frame.</summary>
    public static class Input
    {
        public static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
        static HashSet<KeyCode> before = new HashSet<KeyCode>();
        public static Vector3 mousePosition;

        public static bool GetKeyDown(KeyCode key) => held.Contains(key) && !before.Contains(key);
        public static bool GetKeyUp(KeyCode key) => !held.Contains(key) && before.Contains(key);
        public static bool GetMouseButton(int button) => held.Contains(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonDown(int button) => GetKeyDown(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonUp(int button) => GetKeyUp(KeyCode.Mouse0 + button);
        public static bool GetButtonDown(string buttonName) => buttonName == "Jump" && GetKeyDown(KeyCode.Space);

        public static float GetAxis(string axisName)
        {
            if (axisName != "Horizontal")
            {
                return 0;
            }
            return (held.Contains(KeyCode.D) || held.Contains(KeyCode.RightArrow) ? 1 : 0) - (held.Contains(KeyCode.A) || held.Contains(KeyCode.LeftArrow) ? 1 : 0);
        }

        internal static void EndFrame() { before = new HashSet<KeyCode>(held); }
    }

    public static class Application
    {
        public static int targetFrameRate;
        public static event Action quitting;
        public static void Quit() => quitting?.Invoke();
    }

    public enum CursorLockMode { Locked }

    public static class Cursor
    {
        public static CursorLockMode lockState;
    }

    public static class Debug
    {
        /// <summary>To standard error, as Unity's log.</summary>
        public static void Log(object message) => Console.Error.WriteLine(message);
    }

    public static class Gizmos
    {
        public static Color color;
        public static void DrawWireSphere(Vector3 center, float radius) { }
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
    }

    public class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }
    public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    public class SerializeField : Attribute { }

    /// <summary>
    /// Ints and floats kept apart, as Unity keeps them. Held in the file that the environment variable
    /// PLAYERPREFS_FILE names, else playerprefs.txt in the working folder.
    /// </summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, object> values;

        static string FilePath => Environment.GetEnvironmentVariable("PLAYERPREFS_FILE") ?? "playerprefs.txt";

        static Dictionary<string, object> Values
        {
            get
            {
                if (values == null)
                {
                    values = new Dictionary<string, object>();
                    foreach (var line in File.Exists(FilePath) ? File.ReadAllLines(FilePath) : new string[0])
                    {
                        var part = line.Split('\t');
                        values[part[0]] = part[1] == "int" ? (object)int.Parse(part[2]) : float.Parse(part[2], CultureInfo.InvariantCulture);
                    }
                }
                return values;
            }
        }

        public static int GetInt(string key, int defaultValue = 0) => Values.TryGetValue(key, out var v) && v is int i ? i : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0) => Values.TryGetValue(key, out var v) && v is float f ? f : defaultValue;
        public static void SetInt(string key, int value) => Set(key, value);
        public static void SetFloat(string key, float value) => Set(key, value);

        public static void DeleteAll()
        {
            Values.Clear();
            Save();
        }

        static void Set(string key, object value)
        {
            Values[key] = value;
            Save();
        }

        static void Save() => File.WriteAllLines(FilePath, values.Select(p =>
            $"{p.Key}\t{(p.Value is int ? "int" : "float")}\t{Convert.ToString(p.Value, CultureInfo.InvariantCulture)}"));

        internal static void Reload() { values = null; }
    }

    /// <summary>Orthographic, on a 1920×1080 screen.</summary>
    public class Camera : Behaviour
    {
        public float orthographicSize = 5;

        public static Camera main => EngineHost.objects.Where(o => o.activeInHierarchy && o.CompareTag("MainCamera"))
            .Select(o => o.GetComponent<Camera>()).FirstOrDefault(c => c != null && c.enabled);

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Vector3 c = transform.position;
            float unit = orthographicSize / 540;
            return new Vector3(c.x + (position.x - 960) * unit, c.y + (position.y - 540) * unit, c.z + position.z);
        }
    }

    /// <summary>Records the state each layer plays (and when it began), and the parameters; the host plays the clips.</summary>
    public class Animator : Behaviour
    {
        public readonly string[] state = { "", "" };
        public readonly float[] stateBegan = new float[2];
        public readonly int[] stateEntries = new int[2];
        public readonly Dictionary<string, object> parameters = new Dictionary<string, object>();

        /// <summary>Without a normalizedTime, a state already playing goes on instead of restarting, as in Unity.</summary>
        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            layer = Math.Max(layer, 0);
            if (state[layer] != stateName || !float.IsNegativeInfinity(normalizedTime))
            {
                state[layer] = stateName;
                stateBegan[layer] = Time.time;
                stateEntries[layer]++;
            }
        }

        public void SetFloat(string name, float value) => parameters[name] = value;
        public void SetBool(string name, bool value) => parameters[name] = value;
        public void SetTrigger(string name) => parameters[name] = true;
        public float GetFloat(string name) => parameters.TryGetValue(name, out var v) && v is float f ? f : 0;
        public bool GetBool(string name) => parameters.TryGetValue(name, out var v) && v is bool b && b;
    }

    /// <summary>Blank art: a sprite is one unit square.</summary>
    public class Sprite : Object { }

    public class SpriteRenderer : Component
    {
        public Sprite sprite;
        public Color color = Color.white;
        public Bounds bounds => new Bounds { size = new Vector3(Math.Abs(transform.lossyScale.x), Math.Abs(transform.lossyScale.y)) };
    }
}

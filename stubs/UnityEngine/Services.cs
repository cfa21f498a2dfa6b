// Stand-in for Unity's engine services (UnityEngine): events, scene loading, prefs, resources,
// JSON, logging, the animator and the UI and render components the game sets. Plain data holders:
// nothing is drawn.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    public abstract class UnityEventBase { }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();
        public void AddListener(UnityAction call) => listeners.Add(call);
        public void RemoveAllListeners() => listeners.Clear();
        public void Invoke()
        {
            foreach (var call in listeners.ToList()) call();
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single }
    public struct Scene { public string name { get; internal set; } }

    public static class SceneManager
    {
        static Scene active;
        static string pending;
        static readonly List<(AsyncOperation operation, string scene)> loading = new List<(AsyncOperation, string)>();
        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded = (s, m) => { };

        public static Scene GetActiveScene() => active;
        /// <summary>Loads at the start of the next frame, as Unity does.</summary>
        public static void LoadScene(string sceneName) => pending = sceneName;
        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            var operation = new AsyncOperation();
            loading.Add((operation, sceneName));
            return operation;
        }

        internal static void ApplyPending()
        {
            if (pending == null) return;
            var name = pending;
            pending = null;
            foreach (var root in Engine.objects.Where(o => o.transform.parent == null && !o.keep && !o.asset).ToList())
                Object.Destroy(root);
            active = new Scene { name = name };
            sceneLoaded(active, LoadSceneMode.Single);
        }

        internal static void Progress()
        {
            foreach (var (operation, scene) in loading.ToList())
            {
                // Progress rises by a fixed 0.3 per call here and stops at 0.9 until activation is
                // allowed, whereas in Unity progress follows the actual loading.
                operation.progress = Mathf.Min(0.9f, operation.progress + 0.3f);
                if (operation.progress < 0.9f || !operation.allowSceneActivation) continue;
                loading.RemoveAll(l => l.operation == operation);
                LoadScene(scene);
                operation.progress = 1;
                operation.isDone = true;
            }
        }
    }
}

namespace UnityEngine.Assertions { public static class Assert { } }
namespace UnityEngine.Networking { public class UnityWebRequest { } }
namespace UnityEngine.Purchasing { public enum ProductType { Consumable } }

namespace UnityEngine.UI
{
    public class Image : MonoBehaviour
    {
        [SerializeField] float _fillAmount = 1;
        public Sprite sprite;
        public Color color = Color.white;
        public float fillAmount { get => _fillAmount; set => _fillAmount = Mathf.Clamp01(value); }
    }

    public class Text : MonoBehaviour
    {
        public string text = "";
        public Color color = Color.white;
    }
}

namespace UnityEngine
{
    public class AsyncOperation
    {
        public float progress { get; internal set; }
        public bool isDone { get; internal set; }
        public bool allowSceneActivation { get; set; } = true;
    }

    public class Sprite : Object { }
    public class TextAsset : Object { public string text { get; internal set; } }
    public class Material : Object { public Vector2 mainTextureOffset { get; set; } }
    public class SpriteRenderer : Behaviour { public Sprite sprite; public Color color = Color.white; }
    public class CanvasGroup : Behaviour { public float alpha = 1; }
    public class LineRenderer : Behaviour { public Material material = new Material(); }

    public class TrailRenderer : Behaviour
    {
        readonly List<Vector3> points = new List<Vector3>();
        /// <summary>
        /// Nothing in this stub adds points, so positionCount stays 0, whereas Unity's trail gains
        /// points as its object moves.
        /// </summary>
        public int positionCount => points.Count;
        public int GetPositions(Vector3[] positions)
        {
            points.CopyTo(0, positions, 0, Math.Min(positions.Length, points.Count));
            return points.Count;
        }
        public void SetPosition(int index, Vector3 position) => points[index] = position;
        public void Clear() => points.Clear();
    }

    public class Animator : Behaviour
    {
        readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
        public void SetBool(string name, bool value) => parameters[name] = value;
        /// <summary>
        /// The trigger stays set here until overwritten, whereas Unity's Animator clears a trigger
        /// once a transition uses it.
        /// </summary>
        public void SetTrigger(string name) => parameters[name] = true;
        public void SetInteger(string name, int value) => parameters[name] = value;
        public bool GetBool(string name) => parameters.TryGetValue(name, out var v) && (bool)v;
        public int GetInteger(string name) => parameters.TryGetValue(name, out var v) ? (int)v : 0;
    }

    public static class Debug
    {
        /// <summary>Stand-in only: what was logged, for a check to read.</summary>
        public static readonly List<string> Logged = new List<string>();
        /// <summary>
        /// Messages only go to Logged here; Unity writes them to the console and the player log.
        /// </summary>
        public static void Log(object message) => Logged.Add(message?.ToString());
    }

    public static class JsonUtility
    {
        public static T FromJson<T>(string json) => JsonSerializer.Deserialize<T>(json, new JsonSerializerOptions { IncludeFields = true });
    }

    public static class PlayerPrefs
    {
        /// <summary>Stand-in only: the file that Save writes and the first use reads.</summary>
        public static string FilePath = Path.Combine(AppContext.BaseDirectory, "PlayerPrefs.json");
        static Dictionary<string, string> values;
        static Dictionary<string, string> Values => values ??= File.Exists(FilePath)
            ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath))
            : new Dictionary<string, string>();

        static string Get(string key) => Values.TryGetValue(key, out var v) ? v : null;
        public static int GetInt(string key, int defaultValue = 0) => Get(key) is string v ? int.Parse(v) : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0) =>
            Get(key) is string v ? float.Parse(v, System.Globalization.CultureInfo.InvariantCulture) : defaultValue;
        public static string GetString(string key, string defaultValue = "") => Get(key) ?? defaultValue;
        public static void SetInt(string key, int value) => Values[key] = value.ToString();
        public static void SetFloat(string key, float value) => Values[key] = value.ToString("R", System.Globalization.CultureInfo.InvariantCulture);
        public static void SetString(string key, string value) => Values[key] = value;
        /// <summary>
        /// Only Save writes the file here; Unity also saves prefs when the application quits.
        /// </summary>
        public static void Save() => File.WriteAllText(FilePath, JsonSerializer.Serialize(Values));
        public static void DeleteAll()
        {
            values = new Dictionary<string, string>();
            File.Delete(FilePath);
        }
    }

    public static class Resources
    {
        static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();

        /// <summary>Stand-in only: the host registers a prefab under its Resources path. The prefab is
        /// an asset, outside the scene: build its components after registering it.</summary>
        public static GameObject Register(string path, GameObject prefab)
        {
            prefab.asset = true;
            prefabs[path] = prefab;
            return prefab;
        }

        /// <summary>Registered prefabs; a blank Sprite or a silent AudioClip stands for missing art and
        /// sound; a TextAsset is read from Resources/ beside the program.</summary>
        public static T Load<T>(string path) where T : Object
        {
            if (prefabs.TryGetValue(path, out var prefab))
                return prefab is T go ? go : prefab.GetComponent<T>();
            // Any unregistered path gives a new Sprite here, whereas Unity returns null for a path
            // with no asset.
            if (typeof(T) == typeof(Sprite)) return new Sprite { name = path } as T;
            if (typeof(T) == typeof(AudioClip)) return AudioClip.Create(path, 4410, 1, 44100, false) as T;
            if (typeof(T) == typeof(TextAsset))
            {
                var file = Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "Resources"), path + ".*").FirstOrDefault();
                return file == null ? null : new TextAsset { name = path, text = File.ReadAllText(file) } as T;
            }
            return null;
        }
    }
}

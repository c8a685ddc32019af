// Stand-in for the Unity engine (UnityEngine), not the engine itself: the component model, the hierarchy
// and world positions, Instantiate/Destroy, Awake/Start, coroutines, PlayerPrefs, file loading and the frame.
// No rendering and no physics; only the members that the game's code calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using DG.Tweening;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace UnityEngine
{
    public class Object
    {
        static int next_id;
        readonly int id = ++next_id;
        internal bool destroyed;
        string object_name;

        public virtual string name { get => object_name; set => object_name = value; }
        public int GetInstanceID() => id;
        public static implicit operator bool(Object o) => o is not null && !o.destroyed;
        /// <summary>
        /// Only a GameObject can be cloned here: passing a component gives null. Unity instead
        /// clones the component's GameObject and returns the copied component.
        /// </summary>
        public static T Instantiate<T>(T original) where T : Object => Engine.instantiate(original as GameObject) as T;
        public static void Destroy(Object obj)
        {
            if (obj is not null)
                Engine.to_destroy.Add(obj);
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        public string tag = "Untagged";

        public GameObject() : this("New Game Object") { }
        public GameObject(string name)
        {
            this.name = name;
            // Every object here starts with a RectTransform, unlike Unity, where new GameObject()
            // gets a plain Transform.
            attach(new RectTransform());
            Engine.objects.Add(this);
        }

        public Transform transform => (Transform)components[0];
        public GameObject gameObject => this;
        public bool activeSelf { get; private set; } = true;
        internal bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        /// <summary>
        /// Only sets the flag. Unlike Unity, no OnEnable or OnDisable is called and no coroutines
        /// stop.
        /// </summary>
        public void SetActive(bool value) => activeSelf = value;

        internal T attach<T>(T component) where T : Component
        {
            component.gameObject = this;
            components.Add(component);
            return component;
        }
        public T GetComponent<T>() where T : Component => (T)components.FirstOrDefault(c => c is T);
        public T AddComponent<T>() where T : Component, new()
        {
            T component = attach(new T());
            Engine.awake(component);
            return component;
        }
        /// <summary>
        /// An undefined tag gives null in this stub, unlike Unity, which throws.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag) => Engine.objects.FirstOrDefault(o => o.tag == tag && o.activeInHierarchy);
        public static GameObject Find(string name) => Engine.objects.FirstOrDefault(o => o.name == name && o.activeInHierarchy);
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public T GetComponent<T>() where T : Component => gameObject.GetComponent<T>();
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        public void StartCoroutine(IEnumerator routine) => Engine.start_coroutine(this, routine);
        public void StartCoroutine(string methodName) =>
            StartCoroutine((IEnumerator)GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Invoke(this, null));
    }

    public class Transform : Component
    {
        Transform parent_transform;
        internal readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Vector3 localScale = new Vector3(1f, 1f, 1f);
        public Vector3 eulerAngles;

        public Transform parent => parent_transform;
        internal Vector3 lossyScale => parent_transform == null ? localScale : Vector3.Scale(parent_transform.lossyScale, localScale);
        public Vector3 position
        {
            // Parent rotation is ignored, so world position is the parent's position plus the
            // local position scaled by the parent's scale. In Unity the parent's rotation also
            // turns the offset.
            get => parent_transform == null ? localPosition : parent_transform.position + Vector3.Scale(parent_transform.lossyScale, localPosition);
            set => localPosition = parent_transform == null ? value : Vector3.Unscale(value - parent_transform.position, parent_transform.lossyScale);
        }

        // Keeps the world position and scale, as Unity's SetParent does.
        public void SetParent(Transform parent)
        {
            Vector3 world_position = position, world_scale = lossyScale;
            attach_to(parent);
            position = world_position;
            localScale = parent == null ? world_scale : Vector3.Unscale(world_scale, parent.lossyScale);
        }
        internal void attach_to(Transform parent)
        {
            parent_transform?.children.Remove(this);
            parent_transform = parent;
            parent?.children.Add(this);
        }
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
        public int GetSiblingIndex() => parent_transform == null ? 0 : parent_transform.children.IndexOf(this);
        public void SetSiblingIndex(int index)
        {
            if (parent_transform == null)
                return;
            List<Transform> siblings = parent_transform.children;
            siblings.Remove(this);
            siblings.Insert(Math.Clamp(index, 0, siblings.Count), this);
        }
        /// <summary>
        /// The rotation argument is ignored, unlike Unity; eulerAngles is a plain field not tied to
        /// any rotation.
        /// </summary>
        public void SetPositionAndRotation(Vector3 position, Quaternion rotation) => this.position = position;
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta = new Vector2(100f, 100f);
        public Rect rect => new Rect(sizeDelta.x, sizeDelta.y);
    }

    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
        public static Vector2 operator +(Vector2 a, Vector2 b) => new Vector2(a.x + b.x, a.y + b.y);
        public static Vector2 operator -(Vector2 a, Vector2 b) => new Vector2(a.x - b.x, a.y - b.y);
        public static Vector2 operator *(Vector2 a, float k) => new Vector2(a.x * k, a.y * k);
        public override string ToString() => $"({x:0.#}, {y:0.#})";
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float k) => new Vector3(a.x * k, a.y * k, a.z * k);
        public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0f);
        public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
        public static float SqrMagnitude(Vector3 v) => v.x * v.x + v.y * v.y + v.z * v.z;
        public static Vector3 Scale(Vector3 a, Vector3 b) => new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
        internal static Vector3 Unscale(Vector3 a, Vector3 b) => new Vector3(a.x / b.x, a.y / b.y, a.z / b.z);
        /// <summary>
        /// Prints only x and y, unlike Unity's Vector3, which also prints z.
        /// </summary>
        public override string ToString() => $"({x:0.#}, {y:0.#})";
    }

    public struct Quaternion
    {
        public float x, y, z, w;
        public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
        public static readonly Quaternion identity = new Quaternion(0f, 0f, 0f, 1f);
    }

    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a = 1f) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public static Color Lerp(Color from, Color to, float k) =>
            new Color(from.r + (to.r - from.r) * k, from.g + (to.g - from.g) * k, from.b + (to.b - from.b) * k, from.a + (to.a - from.a) * k);
    }

    public struct Rect
    {
        public float width, height;
        public Rect(float width, float height) { this.width = width; this.height = height; }
    }

    public static class Mathf
    {
        public static float Sqrt(float f) => (float)Math.Sqrt(f);
    }

    public static class Random
    {
        static System.Random random = new System.Random();
        public static void InitState(int seed) => random = new System.Random(seed);
        public static int Range(int minInclusive, int maxExclusive) => random.Next(minInclusive, maxExclusive);
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public static class PlayerPrefs
    {
        static readonly Dictionary<string, object> prefs = new Dictionary<string, object>();
        public static int GetInt(string key, int defaultValue = 0) => prefs.TryGetValue(key, out object v) && v is int i ? i : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0f) => prefs.TryGetValue(key, out object v) && v is float f ? f : defaultValue;
        public static string GetString(string key, string defaultValue = "") => prefs.TryGetValue(key, out object v) && v is string s ? s : defaultValue;
        public static void SetInt(string key, int value) => prefs[key] = value;
        public static void SetFloat(string key, float value) => prefs[key] = value;
        public static void SetString(string key, string value) => prefs[key] = value;
        public static void DeleteAll() => prefs.Clear();
    }

    public enum SystemLanguage { English, Portuguese, Turkish }

    public static class Application
    {
        public static SystemLanguage systemLanguage = SystemLanguage.English;
        public static string streamingAssetsPath => Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
    }

    public class Sprite : Object { }

    public static class Resources
    {
        public static T Load<T>(string path) where T : Object, new() =>
            File.Exists(Path.Combine(AppContext.BaseDirectory, "Resources", path + ".png")) ? new T { name = path } : null;
    }

    public static class Input
    {
        public static Vector3 mousePosition;
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed values, unlike Unity, which reports the real screen size.
        /// </summary>
        public static int width => 1080;
        public static int height => 1920;
    }

    public static class Debug
    {
        public static readonly List<string> errors = new List<string>();
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogError(object message)
        {
            errors.Add(message.ToString());
            Console.WriteLine("error: " + message);
        }
    }

    public static class JsonUtility
    {
        public static T FromJson<T>(string json) => JsonSerializer.Deserialize<T>(json, new JsonSerializerOptions { IncludeFields = true });
    }

    public class WWW : IDisposable
    {
        public readonly string text;
        public bool isDone => true;
        /// <summary>
        /// Reads a local file at once and gives an empty text if it is missing; isDone is always
        /// true. Unity's WWW loads the URL asynchronously.
        /// </summary>
        public WWW(string url) { text = File.Exists(url) ? File.ReadAllText(url) : ""; }
        public void Dispose() { }
    }

    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        public readonly List<AudioClip> played = new List<AudioClip>();
        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            if (enabled)
                played.Add(clip);
        }
    }

    public class CanvasGroup : Behaviour
    {
        public bool blocksRaycasts = true;
    }

    // The frame loop that Unity runs: Starts, tweens, coroutines, layout, destroys, scene load; 1/60 s a frame.
    public static class Engine
    {
        class Routine
        {
            public MonoBehaviour owner;
            public IEnumerator steps;
            public int frame;
            public float wake;
        }

        public const float frame_time = 1f / 60;
        public static float time { get; private set; }
        static int frame_count;
        static bool building;
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Object> to_destroy = new List<Object>();
        static readonly List<Component> to_awake = new List<Component>(), to_start = new List<Component>();
        static readonly List<Routine> routines = new List<Routine>();

        public static bool busy => DOTween.TotalPlayingTweens() != 0 || routines.Any(r => r.wake > time) || SceneManager.pending != null || to_start.Count != 0;

        /// <summary>
        /// No Update or LateUpdate is ever called on a component, unlike Unity's frame.
        /// </summary>
        public static void Frame()
        {
            frame_count++;
            foreach (Component c in to_start.ToArray())
            {
                to_start.Remove(c);
                if (c)
                    call(c, "Start");
            }
            time += frame_time;
            DOTween.update(frame_time);
            foreach (Routine r in routines.ToArray())
            {
                if (!r.owner)
                    routines.Remove(r);
                else if (r.frame < frame_count && r.wake <= time && routines.Contains(r))
                    step(r);
            }
            foreach (GameObject o in objects.ToArray())
            {
                HorizontalLayoutGroup layout = o.GetComponent<HorizontalLayoutGroup>();
                if (layout && layout.enabled && o.activeInHierarchy)
                    layout.lay_out();
            }
            foreach (Object o in to_destroy.ToArray())
                destroy(o);
            to_destroy.Clear();
            if (SceneManager.pending != null)
                load();
        }

        // Runs frames until nothing has been pending for a few frames, or max_seconds of game time have passed.
        public static void Run(float max_seconds, Action each_frame = null)
        {
            float end = time + max_seconds;
            for (int idle = 0; idle < 3 && time < end; idle = busy ? 0 : idle + 1)
            {
                Frame();
                each_frame?.Invoke();
            }
        }

        static void load()
        {
            string name = SceneManager.pending;
            SceneManager.pending = null;
            foreach (GameObject o in objects)
                destroy_components(o);
            objects.Clear();
            routines.Clear();
            to_start.Clear();
            to_destroy.Clear();
            DOTween.clear();
            SceneManager.active = name;
            building = true;
            if (SceneManager.scenes.TryGetValue(name, out Action build))
                build();
            building = false;
            foreach (Component c in to_awake.ToArray())
                call(c, "Awake");
            to_awake.Clear();
        }

        internal static void awake(Component c)
        {
            if (!(c is MonoBehaviour))
                return;
            to_start.Add(c);
            if (building)
                to_awake.Add(c);
            else
                call(c, "Awake");
        }

        static void call(Component c, string method)
        {
            try
            {
                c.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes)?.Invoke(c, null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogError(e.InnerException);
            }
        }

        internal static void start_coroutine(MonoBehaviour owner, IEnumerator steps)
        {
            Routine r = new Routine { owner = owner, steps = steps };
            routines.Add(r);
            step(r);
        }

        static void step(Routine r)
        {
            bool alive;
            try
            {
                alive = r.steps.MoveNext();
            }
            catch (Exception e)
            {
                Debug.LogError(e);
                alive = false;
            }
            if (!alive)
            {
                routines.Remove(r);
                return;
            }
            r.frame = frame_count;
            // Only WaitForSeconds delays a routine. Any other yielded value, including a nested
            // IEnumerator, resumes it next frame, whereas Unity runs a yielded coroutine to its
            // end first.
            r.wake = r.steps.Current is WaitForSeconds wait ? time + wait.seconds : 0f;
        }

        static void destroy(Object o)
        {
            if (o is GameObject go)
            {
                foreach (Transform child in go.transform.children.ToArray())
                    destroy(child.gameObject);
                go.transform.attach_to(null);
                objects.Remove(go);
                destroy_components(go);
            }
            o.destroyed = true;
        }

        static void destroy_components(GameObject go)
        {
            go.destroyed = true;
            foreach (Component c in go.components)
                c.destroyed = true;
        }

        // Clones the object and its children; public fields are copied, references inside the tree point at the clone.
        internal static GameObject instantiate(GameObject original)
        {
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            GameObject clone = copy_tree(original, map);
            foreach (KeyValuePair<Object, Object> pair in map)
                if (pair.Key is Component c)
                    foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
                        f.SetValue(pair.Value, map_value(f.GetValue(c), map));
            clone.name = original.name + "(Clone)";
            foreach (Object o in map.Values.ToArray())
                if (o is Component c)
                    awake(c);
            return clone;
        }

        static GameObject copy_tree(GameObject original, Dictionary<Object, Object> map)
        {
            GameObject go = new GameObject(original.name) { tag = original.tag };
            go.SetActive(original.activeSelf);
            map[original] = go;
            map[original.transform] = go.transform;
            foreach (Component c in original.components.Skip(1))
                map[c] = go.attach((Component)Activator.CreateInstance(c.GetType()));
            foreach (Transform child in original.transform.children)
                copy_tree(child.gameObject, map).transform.attach_to(go.transform);
            return go;
        }

        static object map_value(object value, Dictionary<Object, Object> map)
        {
            if (value is Object o)
                return map.TryGetValue(o, out Object mapped) ? mapped : o;
            if (value is Array array)
            {
                Array copy = (Array)array.Clone();
                for (int i = 0; i < copy.Length; i++)
                    copy.SetValue(map_value(array.GetValue(i), map), i);
                return copy;
            }
            if (value is IList list && value.GetType().IsGenericType)
            {
                IList copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (object item in list)
                    copy.Add(map_value(item, map));
                return copy;
            }
            return value;
        }
    }
}

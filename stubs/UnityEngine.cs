// Stand-in for the Unity engine, which does not run here: a plain replacement with only the
// members that the game's scripts and the example call, plus Engine, a small loop of its own
// (not Unity API) that loads the scenes and runs the frames.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine;

#pragma warning disable 660, 661
public class Object
{
    internal bool destroyed;
    public virtual string name { get; set; }

    // A destroyed object compares equal to null, as in Unity.
    static Object Live(Object o) => o is null || o.destroyed ? null : o;
    public static bool operator ==(Object a, Object b) => ReferenceEquals(Live(a), Live(b));
    public static bool operator !=(Object a, Object b) => !(a == b);

    public static GameObject Instantiate(GameObject original) => Instantiate(original, original.transform.position, original.transform.rotation);

    /// <summary>Copies the object with its children and components, then sends it Awake.</summary>
    public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
    {
        var map = new Dictionary<Object, Object>();
        GameObject copy = Copy(original, map);
        foreach (Component c in map.Values.OfType<Component>())
        {
            foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                // A reference to the original's own parts points at the copy's.
                if (f.GetValue(c) is Object o && map.ContainsKey(o))
                    f.SetValue(c, map[o]);
            }
        }
        copy.transform.position = position;
        copy.transform.rotation = rotation;
        // Awake reaches inactive copies too, unlike Unity, which sends it only to active objects.
        foreach (GameObject o in map.Values.OfType<GameObject>())
            o.SendMessage("Awake");
        return copy;
    }

    static GameObject Copy(GameObject original, Dictionary<Object, Object> map)
    {
        // The copy keeps the original's name, unlike Unity, which appends "(Clone)".
        var copy = new GameObject(original.name) { tag = original.tag, activeSelf = original.activeSelf };
        copy.components.Clear();
        map[original] = copy;
        foreach (Component c in original.components)
        {
            // A shallow copy: an array field stays shared with the original and the Object
            // references in it are not redirected, whereas Unity copies serialized arrays and
            // remaps references inside them.
            var n = (Component)c.MemberwiseClone();
            n.gameObject = copy;
            copy.components.Add(n);
            map[c] = n;
        }
        copy.transform = (Transform)map[original.transform];
        copy.transform.parent = null;
        copy.transform.children = new List<Transform>();
        foreach (Transform child in original.transform.children)
            Copy(child.gameObject, map).transform.SetParent(copy.transform);
        return copy;
    }

    /// <summary>Removes the object after t seconds of game time.</summary>
    public static void Destroy(Object obj, float t) => Engine.doomed.Add(((GameObject)obj, Time.time + t));

    public static T FindObjectOfType<T>() where T : Object
    {
        return Engine.objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components).OfType<T>().FirstOrDefault();
    }
}
#pragma warning restore 660, 661

public class GameObject : Object
{
    public string tag = "Untagged";
    public bool activeSelf = true;
    public Transform transform;
    public readonly List<Component> components = new List<Component>();

    public GameObject(string name)
    {
        this.name = name;
        transform = AddComponent<Transform>();
        Engine.objects.Add(this);
    }

    public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
    /// <summary>
    /// Only the flag changes here; Unity also sends OnEnable or OnDisable, and Awake on first
    /// activation.
    /// </summary>
    public void SetActive(bool value) => activeSelf = value;
    public bool CompareTag(string tag) => this.tag == tag;
    public T GetComponent<T>() where T : Component => components.OfType<T>().FirstOrDefault();

    public T GetComponentInChildren<T>() where T : Component
    {
        // Inactive children are searched too, unlike Unity's default, which skips inactive
        // objects.
        return GetComponent<T>() ?? transform.children.Select(c => c.gameObject.GetComponentInChildren<T>()).FirstOrDefault(c => c is not null);
    }

    public T AddComponent<T>() where T : Component, new()
    {
        // Unity sends Awake at once when the object is active; here Awake comes only from
        // Engine.Load or Instantiate.
        var c = new T { gameObject = this };
        components.Add(c);
        return c;
    }

    /// <summary>Calls the named method on each behaviour of this object, with value if it takes one.</summary>
    public void SendMessage(string methodName, object value = null)
    {
        // A method no behaviour has is silently ignored, whereas Unity by default logs an error
        // when nothing receives the message.
        foreach (MonoBehaviour b in components.OfType<MonoBehaviour>().ToArray())
            Engine.Call(b, methodName, value);
    }
}

public class Component : Object
{
    public GameObject gameObject;
    public Transform transform => gameObject.transform;
    public override string name { get => gameObject.name; set => gameObject.name = value; }
    public bool CompareTag(string tag) => gameObject.CompareTag(tag);
}

public class Transform : Component
{
    public Vector3 localPosition;
    public Vector3 localScale;
    public Quaternion rotation;
    internal List<Transform> children = new List<Transform>();
    public Transform parent { get; internal set; }

    public Vector3 position
    {
        // Parent rotation and scale are ignored, unlike Unity: the world position is just the
        // parents' positions added up.
        get => parent == null ? localPosition : parent.position + localPosition;
        set => localPosition = parent == null ? value : value - parent.position;
    }

    public void SetParent(Transform p)
    {
        // localPosition is kept, so the world position shifts with the new parent, unlike Unity's
        // SetParent, which keeps the world position by default.
        parent?.children.Remove(this);
        parent = p;
        p?.children.Add(this);
    }

    /// <summary>Turns the heading to face the target: the tracks here are flat.</summary>
    public void LookAt(Transform target)
    {
        Vector3 d = target.position - position;
        rotation = Quaternion.Euler(0, (float)(Math.Atan2(d.x, d.z) * 180 / Math.PI), 0);
    }
}

public class Behaviour : Component
{
    public bool enabled = true;
}

public class MonoBehaviour : Behaviour
{
    internal bool started;
}

public class Collider : Component { }

public class Sprite : Object { }

public class Collision
{
    public GameObject gameObject;
    public Vector3 relativeVelocity;
}

public class HeaderAttribute : Attribute
{
    public HeaderAttribute(string header) { }
}

public record struct Vector3(float x, float y, float z = 0)
{
    public static Vector3 one => new Vector3(1, 1, 1);
    public float magnitude => (float)Math.Sqrt(x * x + y * y + z * z);
    public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
    public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
    public override string ToString() => $"({x:0.#}, {y:0.#}, {z:0.#})";
}

/// <summary>A plain rotation that keeps its Euler angles, each in 0..360.</summary>
public struct Quaternion
{
    public Vector3 eulerAngles;
    public static Quaternion identity => default;
    static float Angle(float a) => (a % 360 + 360) % 360;
    public static Quaternion Euler(float x, float y, float z) => new Quaternion { eulerAngles = new Vector3(Angle(x), Angle(y), Angle(z)) };
}

public record struct Color(float r, float g, float b, float a = 1)
{
    public static Color red => new Color(1, 0, 0);
    public static Color green => new Color(0, 1, 0);
    public static Color black => new Color(0, 0, 0);
}

public static class Time
{
    public static float deltaTime;
    public static float timeScale = 1;
    public static float time;
}

public static class Mathf
{
    public static int Abs(int value) => Math.Abs(value);
}

public static class Random
{
    static readonly System.Random random = new System.Random();

    public static int Range(int min, int max) => random.Next(min, max);
}

public static class Debug
{
    public static void Log(object message) => Console.WriteLine(message);
}

public static class Application
{
    public static void LoadLevel(int index) => Engine.next = index;
}

/// <summary>Keeps the values in PlayerPrefs.txt in the working folder once Save is called.</summary>
public static class PlayerPrefs
{
    const string FileName = "PlayerPrefs.txt";
    static Dictionary<string, int> prefs;

    static Dictionary<string, int> Prefs => prefs ??= File.Exists(FileName)
        ? File.ReadAllLines(FileName).Select(l => l.Split('=')).ToDictionary(p => p[0], p => int.Parse(p[1]))
        : new Dictionary<string, int>();

    public static int GetInt(string key, int defaultValue = 0) => Prefs.TryGetValue(key, out int v) ? v : defaultValue;
    public static void SetInt(string key, int value) => Prefs[key] = value;
    public static void DeleteAll() => Prefs.Clear();
    public static void Save() => File.WriteAllLines(FileName, Prefs.Select(p => p.Key + "=" + p.Value));
}

/// <summary>The stand-in's own loop, not Unity API: scenes by build index, loading, frames.</summary>
public static class Engine
{
    public static readonly List<Action> scenes = new List<Action>();
    public static readonly List<GameObject> objects = new List<GameObject>();
    internal static readonly List<(GameObject obj, float at)> doomed = new List<(GameObject, float)>();
    internal static int? next;

    public static void Load(int index)
    {
        foreach (GameObject o in objects.ToArray())
        {
            if (!o.destroyed)
                Kill(o);
        }
        doomed.Clear();
        scenes[index]();
        foreach (GameObject o in objects.ToArray())
            o.SendMessage("Awake");
    }

    /// <summary>Takes a new object and its children out of the scene: only Instantiate copies it.</summary>
    public static void Prefab(GameObject o)
    {
        objects.Remove(o);
        foreach (Transform c in o.transform.children)
            Prefab(c.gameObject);
    }

    /// <summary>Runs one frame: a pending load, Start once, Update, the destroys that are due.</summary>
    public static void Frame(float seconds)
    {
        if (next is int index)
        {
            next = null;
            Load(index);
        }
        Time.deltaTime = seconds * Time.timeScale;
        Time.time += Time.deltaTime;
        foreach (GameObject o in objects.ToArray())
        {
            foreach (MonoBehaviour b in o.components.OfType<MonoBehaviour>().ToArray())
            {
                if (!o.activeInHierarchy)
                    continue;
                if (!b.started)
                {
                    b.started = true;
                    Call(b, "Start", null);
                }
                // Update runs even on a behaviour whose enabled is false, unlike Unity.
                Call(b, "Update", null);
            }
        }
        foreach (var d in doomed.Where(d => d.at <= Time.time).ToArray())
        {
            doomed.Remove(d);
            Kill(d.obj);
        }
    }

    internal static void Call(MonoBehaviour b, string name, object value)
    {
        MethodInfo m = b.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
        m?.Invoke(b, BindingFlags.DoNotWrapExceptions, null, m.GetParameters().Length == 0 ? null : new[] { value }, null);
    }

    static void Kill(GameObject o)
    {
        foreach (Transform c in o.transform.children.ToArray())
            Kill(c.gameObject);
        o.SendMessage("OnDestroy");
        o.transform.SetParent(null);
        objects.Remove(o);
        foreach (Object c in o.components.Append<Object>(o))
            c.destroyed = true;
    }
}

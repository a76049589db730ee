// Stands in for the Unity engine, which no registry serves: the members that src/ calls, and
// Engine, through which the host (example/, tests/) registers scenes, runs frames, reports contacts.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine;

public class SerializeFieldAttribute : Attribute { }

public class HeaderAttribute(string header) : Attribute;

public static class Engine
{
    public const float dt = 0.02f;
    public static float time;
    public static bool quit;
    public static string sceneName, nextScene;
    public static readonly List<GameObject> scene = new();
    public static readonly Dictionary<string, Action> scenes = new();
    static readonly List<(MonoBehaviour owner, IEnumerator body, float at)> routines = new();

    public static List<T> All<T>() => scene.SelectMany(g => g.components.OfType<T>()).ToList();

    public static void Frame()
    {
        time += dt;
        if (nextScene != null)
        {
            scene.Where(g => !g.kept).ToList().ForEach(Object.Destroy);
            sceneName = nextScene;
            nextScene = null;
            scenes[sceneName]();
            // The editor's scene view draws the gizmos once the scene is built.
            scene.ToList().ForEach(g => Send(g, "OnDrawGizmos"));
        }
        Wake();
        foreach (MonoBehaviour b in All<MonoBehaviour>().Where(b => !b.started))
        {
            b.started = true;
            Send(b, "Start");
        }
        foreach (Rigidbody rb in All<Rigidbody>().Where(rb => !rb.isKinematic))
        {
            rb.linearVelocity += new Vector3(0, -9.81f, 0) * dt;
            rb.transform.localPosition += rb.linearVelocity * dt;
        }
        All<MonoBehaviour>().Where(b => b.started).ToList().ForEach(b => Send(b, "Update"));
        var due = routines.Where(r => r.at <= time + 1e-4f).ToList();
        routines.RemoveAll(due.Contains);
        due.ForEach(r => Run(r.owner, r.body));
    }

    public static void Contact(GameObject a, GameObject b)
    {
        Collider ca = a.GetComponent<Collider>(), cb = b.GetComponent<Collider>();
        bool trigger = ca?.isTrigger == true || cb?.isTrigger == true;
        if (ca?.enabled == true && cb?.enabled == true)
        {
            Send(a, trigger ? "OnTriggerEnter" : "OnCollisionEnter", trigger ? cb : new Collision { gameObject = b });
            Send(b, trigger ? "OnTriggerEnter" : "OnCollisionEnter", trigger ? ca : new Collision { gameObject = a });
        }
    }

    // Makes a prefab of g: out of the scene, with no messages.
    public static void Asset(GameObject g) => Tree(g).ToList().ForEach(t => scene.Remove(t));

    internal static IEnumerable<GameObject> Tree(GameObject g) => g.transform.children.SelectMany(c => Tree(c.gameObject)).Prepend(g);

    internal static void Wake()
    {
        foreach (MonoBehaviour b in All<MonoBehaviour>().Where(b => !b.awoken))
        {
            b.awoken = true;
            Send(b, "Awake");
        }
    }

    internal static void Send(GameObject g, string message, object argument = null) => g.components.OfType<MonoBehaviour>().ToList().ForEach(b => Send(b, message, argument));

    static void Send(MonoBehaviour b, string message, object argument = null)
    {
        MethodInfo method = b.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
        if (method != null && !b.destroyed)
        {
            method.Invoke(b, method.GetParameters().Length == 0 ? null : new[] { argument });
        }
    }

    internal static void Run(MonoBehaviour owner, IEnumerator body)
    {
        if (!owner.destroyed && body.MoveNext())
        {
            routines.Add((owner, body, time + ((body.Current as WaitForSeconds)?.seconds ?? 0)));
        }
    }
}

public class Object
{
    public string name;
    internal bool destroyed;

    // A destroyed object compares equal to null, as in the engine.
    public static bool operator ==(Object a, Object b) => ReferenceEquals(a, b) || (a is null || a.destroyed) && (b is null || b.destroyed);
    public static bool operator !=(Object a, Object b) => !(a == b);

    public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
    {
        GameObject clone = Clone(original, null);
        clone.transform.localPosition = position;
        clone.transform.localRotation = rotation;
        Engine.Wake();
        return clone;
    }

    static GameObject Clone(GameObject original, Transform parent)
    {
        GameObject clone = new GameObject(original.name);
        clone.transform.SetParent(parent);
        clone.transform.localPosition = original.transform.localPosition;
        clone.transform.localRotation = original.transform.localRotation;
        foreach (Component component in original.components.Skip(1))
        {
            Component copy = (Component)component.MemberwiseClone();
            copy.gameObject = clone;
            clone.components.Add(copy);
        }
        original.transform.children.ForEach(child => Clone(child.gameObject, clone.transform));
        return clone;
    }

    /// <summary>
    /// Destroys at once, sending OnDestroy and removing the objects now; Unity delays destruction
    /// until after the current Update loop.
    /// </summary>
    public static void Destroy(GameObject obj)
    {
        foreach (GameObject g in Engine.Tree(obj).Where(g => !g.destroyed).ToList())
        {
            Engine.Send(g, "OnDestroy");
            Engine.scene.Remove(g);
            g.destroyed = true;
            g.components.ForEach(c => c.destroyed = true);
        }
    }

    public static void DontDestroyOnLoad(GameObject target) => Engine.Tree(target).ToList().ForEach(g => g.kept = true);
}

public class GameObject : Object
{
    public readonly Transform transform;
    internal readonly List<Component> components = new();
    internal bool kept;

    public GameObject(string name)
    {
        this.name = name;
        transform = AddComponent<Transform>();
        Engine.scene.Add(this);
    }

    public T AddComponent<T>() where T : Component, new()
    {
        T component = new T { gameObject = this };
        components.Add(component);
        return component;
    }

    public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

    /// <summary>
    /// Matches the whole name only; Unity's Find also reads a / in the name as a hierarchy path and
    /// skips inactive objects.
    /// </summary>
    public static GameObject Find(string name) => Engine.scene.FirstOrDefault(g => g.name == name);
}

public class Component : Object
{
    public GameObject gameObject { get; internal set; }
    public Transform transform => gameObject.transform;

    public T GetComponent<T>() => gameObject.GetComponent<T>();

    public T GetComponentInParent<T>() => GetComponent<T>() is T found ? found : transform.parent == null ? default : transform.parent.GetComponentInParent<T>();
}

public class Transform : Component
{
    public Vector3 localPosition;
    public Quaternion localRotation = Quaternion.identity;
    public Transform parent { get; private set; }
    internal readonly List<Transform> children = new();

    public Vector3 position => parent == null ? localPosition : parent.position + parent.rotation * localPosition;

    public Quaternion rotation
    {
        get => parent == null ? localRotation : parent.rotation * localRotation;
        set => localRotation = parent == null ? value : Quaternion.Inverse(parent.rotation) * value;
    }

    /// <summary>
    /// Keeps localPosition and localRotation, so the world pose changes; Unity's SetParent(p) keeps
    /// the world position and rotation instead.
    /// </summary>
    public void SetParent(Transform p)
    {
        parent?.children.Remove(this);
        parent = p;
        p?.children.Add(this);
    }
}

public class MonoBehaviour : Component
{
    internal bool awoken, started;

    public void StartCoroutine(IEnumerator routine) => Engine.Run(this, routine);
}

public class WaitForSeconds
{
    public readonly float seconds;

    public WaitForSeconds(float seconds) => this.seconds = seconds;
}

public class Rigidbody : Component
{
    public bool isKinematic;
    public Vector3 linearVelocity;
}

public class Collider : Component
{
    public bool enabled = true, isTrigger;
}

public class Collision
{
    public GameObject gameObject;
}

public class Camera : Component
{
    /// <summary>
    /// The first Camera in the scene, whatever its tag; Unity's main is the first enabled camera
    /// tagged MainCamera.
    /// </summary>
    public static Camera main => Engine.All<Camera>().FirstOrDefault();
}

public class Animator : Component
{
    public readonly List<string> triggers = new();

    /// <summary>
    /// Only records the name; Unity's Animator passes the trigger to its state machine.
    /// </summary>
    public void SetTrigger(string name) => triggers.Add(name);
}

public static class Debug
{
    public static void Log(object message) => Console.WriteLine(message);
    public static void LogError(object message) => Console.Error.WriteLine(message);
}

public static class Application
{
    /// <summary>
    /// Only sets Engine.quit for the host to read; Unity's closes the player and is ignored in the
    /// editor.
    /// </summary>
    public static void Quit() => Engine.quit = true;
}

public static class AudioListener
{
    public static float volume = 1;
}

public static class Gizmos
{
    public static Color color;

    /// <summary>
    /// Prints a line instead of drawing.
    /// </summary>
    public static void DrawWireCube(Vector3 center, Vector3 size) => Console.WriteLine($"Gizmo: {color} wire cube at {center}, size {size}");
}

public static class PlayerPrefs
{
    public static string path = Path.Combine(AppContext.BaseDirectory, "PlayerPrefs.txt");

    static Dictionary<string, float> Read() => File.Exists(path)
        ? File.ReadAllLines(path).Select(l => l.Split('=')).ToDictionary(p => p[0], p => float.Parse(p[1], CultureInfo.InvariantCulture))
        : new();

    public static bool HasKey(string key) => Read().ContainsKey(key);
    public static float GetFloat(string key) => Read().GetValueOrDefault(key);

    /// <summary>
    /// Each set rewrites a key=value text file beside the program at once; Unity keeps prefs in
    /// platform storage and writes them on Save or quit.
    /// </summary>
    public static void SetFloat(string key, float value)
    {
        Dictionary<string, float> prefs = Read();
        prefs[key] = value;
        File.WriteAllLines(path, prefs.Select(p => p.Key + "=" + p.Value.ToString(CultureInfo.InvariantCulture)));
    }
}

public record struct Vector2(float x, float y);

public record struct Vector3(float x, float y, float z)
{
    public static Vector3 zero => default;
    public static Vector3 forward => new(0, 0, 1);
    public float sqrMagnitude => x * x + y * y + z * z;

    public static Vector3 operator +(Vector3 a, Vector3 b) => new(a.x + b.x, a.y + b.y, a.z + b.z);
    public static Vector3 operator *(Vector3 a, float d) => new(a.x * d, a.y * d, a.z * d);
    internal static Vector3 Cross(Vector3 a, Vector3 b) => new(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);

    public override string ToString() => $"({x:F2}, {y:F2}, {z:F2})";
}

public record struct Quaternion(float x, float y, float z, float w)
{
    public static Quaternion identity => new(0, 0, 0, 1);

    // Turns about Z, then X, then Y, in degrees, as the engine does.
    public static Quaternion Euler(float x, float y, float z) => Turn(y, new Vector3(0, 1, 0)) * Turn(x, new Vector3(1, 0, 0)) * Turn(z, new Vector3(0, 0, 1));

    static Quaternion Turn(float degrees, Vector3 axis)
    {
        Vector3 v = axis * MathF.Sin(degrees * MathF.PI / 360);
        return new(v.x, v.y, v.z, MathF.Cos(degrees * MathF.PI / 360));
    }

    public static Quaternion LookRotation(Vector3 forward)
    {
        float pitch = -MathF.Atan2(forward.y, MathF.Sqrt(forward.x * forward.x + forward.z * forward.z));
        return Euler(pitch * 180 / MathF.PI, MathF.Atan2(forward.x, forward.z) * 180 / MathF.PI, 0);
    }

    public static Quaternion Inverse(Quaternion q) => new(-q.x, -q.y, -q.z, q.w);

    public static Quaternion operator *(Quaternion a, Quaternion b) => new(
        a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
        a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
        a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
        a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);

    public static Vector3 operator *(Quaternion q, Vector3 v)
    {
        Vector3 u = new Vector3(q.x, q.y, q.z), t = Vector3.Cross(u, v) * 2;
        return v + t * q.w + Vector3.Cross(u, t);
    }
}

public record struct Color(float r, float g, float b, float a)
{
    public static Color green => new(0, 1, 0, 1);
}

public static class Mathf
{
    public static float Lerp(float a, float b, float t) => a + (b - a) * Math.Clamp(t, 0f, 1f);
    public static int RoundToInt(float f) => (int)MathF.Round(f);
}

public static class Random
{
    static readonly System.Random random = new System.Random();

    /// <summary>
    /// NextDouble never returns 1, so maxInclusive itself is never produced, though Unity's float
    /// Range includes it.
    /// </summary>
    public static float Range(float minInclusive, float maxInclusive) => minInclusive + (float)random.NextDouble() * (maxInclusive - minInclusive);
}

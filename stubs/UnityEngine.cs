// Stand-in for the Unity engine (UnityEngine), which can't be had here: only the members the game's
// scripts call, plus Engine, the frame loop that the example drives in place of the Unity player.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
  public enum KeyCode { UpArrow, Space, R }

  [AttributeUsage(AttributeTargets.Field)]
  public class SerializeField : Attribute { }

  public struct Vector3
  {
    public float x, y, z;
    public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
  }

  public struct Color
  {
    public float a;
    public static Color white => new Color { a = 1 };
  }

  public static class Time
  {
    // Game time is counted in frames of 1/60 s, not read from the clock, so runs repeat exactly.
    public const float deltaTime = 1f / 60;
  }

  public static class Input
  {
    // The example fills these: held in every frame a key is down, pressed in the frame it goes down.
    public static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), pressed = new HashSet<KeyCode>();
    public static bool GetKey(KeyCode key) => held.Contains(key);
    public static bool GetKeyDown(KeyCode key) => pressed.Contains(key);
  }

  public static class Random
  {
    static readonly System.Random random = new System.Random(1);
    public static float Range(float min, float max) => min + (float)random.NextDouble() * (max - min);
  }

  public static class Debug
  {
    public static void Log(object message) => Console.WriteLine(message);
    public static void LogError(object message) => Console.WriteLine(message);
  }

  public static class PlayerPrefs
  {
    // Kept in a file in the working directory, written on each set and read back at the next start.
    const string FileName = "PlayerPrefs.json";
    static Dictionary<string, string> prefs = File.Exists(FileName)
      ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FileName)) : new Dictionary<string, string>();

    public static string GetString(string key) => prefs.TryGetValue(key, out string value) ? value : "";

    public static void SetString(string key, string value)
    {
      prefs[key] = value;
      File.WriteAllText(FileName, JsonSerializer.Serialize(prefs));
    }
  }

  public static class JsonUtility
  {
    static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };
    public static string ToJson(object obj) => JsonSerializer.Serialize(obj, obj.GetType(), options);
    public static T FromJson<T>(string json) => json == "" ? default : JsonSerializer.Deserialize<T>(json, options);
  }

  public class Component
  {
    internal GameObject owner;
    public GameObject gameObject => owner;
    public Transform transform => owner.transform;
    public T GetComponent<T>() => owner.GetComponent<T>();
    public static GameObject Instantiate(GameObject original, Transform parent) => Engine.Copy(original, parent);
    public static void Destroy(GameObject obj, float t = 0) => Engine.Later(t, obj.Kill);
  }

  public class MonoBehaviour : Component
  {
    public bool enabled = true;
    internal bool started;
    public static void print(object message) => Debug.Log(message);
    public void Invoke(string methodName, float time) => Engine.Later(time, () => { if (owner.alive) Engine.Call(this, methodName); });
  }

  public class Transform : Component, IEnumerable
  {
    public Vector3 localPosition;
    public Vector3 localScale = new Vector3(1, 1, 1);
    Transform parentTransform;
    readonly List<Transform> children = new List<Transform>();

    public Transform parent
    {
      get => parentTransform;
      set { parentTransform?.children.Remove(this); parentTransform = value; value?.children.Add(this); }
    }

    public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();
  }

  public class GameObject
  {
    public string name;
    public readonly Transform transform;
    internal readonly List<Component> components = new List<Component>();
    internal bool alive = true;
    bool active = true;

    public GameObject(string name)
    {
      this.name = name;
      transform = new Transform { owner = this };
      Engine.objects.Add(this);
    }

    public bool activeSelf => active;
    public bool activeInHierarchy => alive && active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
    public void SetActive(bool value) => active = value;
    public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
    public T AddComponent<T>() where T : Component, new() => (T)Add(new T());
    public static GameObject Find(string name) => Engine.objects.FirstOrDefault(o => o.name == name && o.activeInHierarchy);

    internal Component Add(Component component)
    {
      component.owner = this;
      components.Add(component);
      if (component is MonoBehaviour behaviour) Engine.behaviours.Add(behaviour);
      return component;
    }

    internal void Kill()
    {
      alive = false;
      transform.parent = null;
      foreach (Transform child in transform) child.gameObject.Kill();
    }
  }

  /// <summary>
  /// The stand-in's own frame loop, in place of the Unity player: the example calls Frame once per frame.
  /// </summary>
  public static class Engine
  {
    internal static readonly List<GameObject> objects = new List<GameObject>();
    internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
    static readonly List<(double due, Action action)> pending = new List<(double, Action)>();
    static int frames, steps;
    const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

    static double Now => frames / 60.0;

    internal static void Later(float seconds, Action action) => pending.Add((Now + seconds, action));

    internal static void Call(object target, string method, params object[] args) =>
      target.GetType().GetMethod(method, Members)?.Invoke(target, args);

    public static void Frame()
    {
      frames++;
      // Starts run in the order the components were made, those made by a Start included.
      for (int i = 0; i < behaviours.Count; i++)
      {
        MonoBehaviour b = behaviours[i];
        if (!b.started && b.enabled && b.gameObject.activeInHierarchy) { b.started = true; Call(b, "Start"); }
      }
      // One physics step per whole 0.02 s, the first at time 0: frames of 5/300 s, steps of 6/300 s.
      for (; steps * 6 <= (frames - 1) * 5; steps++) Run("FixedUpdate");
      Run("Update");
      List<(double due, Action action)> due = pending.FindAll(p => p.due <= Now + 1e-9);
      pending.RemoveAll(p => p.due <= Now + 1e-9);
      foreach ((double _, Action action) in due) action();
      objects.RemoveAll(o => !o.alive);
      behaviours.RemoveAll(b => !b.gameObject.alive || !b.enabled);
    }

    static void Run(string method)
    {
      foreach (MonoBehaviour b in behaviours.ToList())
        if (b.started && b.enabled && b.gameObject.activeInHierarchy) Call(b, method);
    }

    // Copies the object and its children: each component is made fresh, then its public and
    // [SerializeField] fields are copied, with references into the copied tree pointed at the copies.
    internal static GameObject Copy(GameObject original, Transform parent)
    {
      Dictionary<object, object> copies = new Dictionary<object, object>();
      GameObject copy = Clone(original, copies);
      copy.transform.parent = parent;
      foreach (KeyValuePair<object, object> pair in copies)
      {
        if (!(pair.Key is Component)) continue;
        foreach (FieldInfo field in pair.Key.GetType().GetFields(Members))
        {
          if (!field.IsPublic && !field.IsDefined(typeof(SerializeField))) continue;
          object value = field.GetValue(pair.Key);
          field.SetValue(pair.Value, value != null && copies.TryGetValue(value, out object mapped) ? mapped : value);
        }
      }
      return copy;
    }

    static GameObject Clone(GameObject original, Dictionary<object, object> copies)
    {
      GameObject copy = new GameObject(original.name);
      copy.SetActive(original.activeSelf);
      copies[original] = copy;
      copies[original.transform] = copy.transform;
      foreach (Component c in original.components) copies[c] = copy.Add((Component)Activator.CreateInstance(c.GetType()));
      foreach (Transform child in original.transform) Clone(child.gameObject, copies).transform.parent = copy.transform;
      return copy;
    }
  }
}

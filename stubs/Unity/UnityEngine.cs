// Stand-in for the Unity engine: only the types and members that the project's scripts use, and a
// frame loop (Engine) that runs their scripts as the engine does. It renders nothing: Engine.Screen
// describes what the GUI drew. Transforms have no rotation.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Text;

namespace UnityEngine
{
  public class Component
  {
    public GameObject gameObject { get; internal set; }
    public Transform transform { get { return gameObject.transform; } }
  }

  public class MonoBehaviour : Component
  {
    internal bool started;
    internal readonly List<Routine> routines = new List<Routine>();

    public Camera camera { get { return gameObject.GetComponent<Camera>(); } }

    public static void print(object message) { Debug.Log(message); }

    public static GameObject Instantiate(GameObject original)
    {
      // Only the name and position are copied here; Unity's Instantiate also clones every
      // component and child of the original.
      GameObject copy = new GameObject(original.name + "(Clone)");
      copy.transform.position = original.transform.position;
      Engine.instances.Add(copy);
      return copy;
    }

    public void StartCoroutine(IEnumerator routine)
    {
      Routine r = new Routine { steps = routine };
      routines.Add(r);
      Engine.Step(this, r);
    }

    public void StopAllCoroutines() { routines.Clear(); }
  }

  class Routine
  {
    public IEnumerator steps;
    public double wake;
  }

  public class GameObject
  {
    public string name;
    public Transform transform = new Transform();
    readonly List<Component> components = new List<Component>();

    public GameObject(string name) { this.name = name; }

    public T AddComponent<T>() where T : Component, new() { return (T)AddComponent(typeof(T)); }

    /// <summary>load sets the serialized fields before Awake, as a scene load does.</summary>
    public Component AddComponent(Type type, Action<Component> load = null)
    {
      Component component = (Component)Activator.CreateInstance(type);
      component.gameObject = this;
      components.Add(component);
      if (load != null) load(component);
      MonoBehaviour behaviour = component as MonoBehaviour;
      if (behaviour != null)
      {
        Engine.behaviours.Add(behaviour);
        Engine.Call(behaviour, "Awake");
      }
      return component;
    }

    public T GetComponent<T>() where T : Component { return components.OfType<T>().FirstOrDefault(); }
  }

  public class Transform
  {
    public Vector3 position;

    /// <summary>
    /// relativeTo is ignored and the translation is always added along the world axes, while Unity
    /// applies the rotation of relativeTo.
    /// </summary>
    public void Translate(Vector3 translation, Transform relativeTo)
    {
      position = new Vector3(position.x + translation.x, position.y + translation.y, position.z + translation.z);
    }
  }

  public class Camera : Component
  {
    static Camera first;
    public Color backgroundColor;

    public Camera() { if (first == null) first = this; }

    /// <summary>
    /// This is the first Camera ever constructed; Unity's Camera.main is the first enabled camera
    /// tagged MainCamera.
    /// </summary>
    public static Camera main { get { return first; } }
  }

  public struct Color
  {
    /// <summary>
    /// Here a colour is only a name, compared and printed by that name; Unity's Color holds four
    /// float channels and prints them as RGBA values.
    /// </summary>
    readonly string name;

    Color(string name) { this.name = name; }

    public static Color red { get { return new Color("red"); } }
    public static Color yellow { get { return new Color("yellow"); } }
    public static Color cyan { get { return new Color("cyan"); } }
    public static Color magenta { get { return new Color("magenta"); } }
    public static Color green { get { return new Color("green"); } }
    public static Color blue { get { return new Color("blue"); } }
    public static Color gray { get { return new Color("gray"); } }
    public static Color black { get { return new Color("black"); } }

    public override string ToString() { return name ?? "none"; }
  }

  public struct Vector3
  {
    public float x, y, z;

    public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }

    public static Vector3 right { get { return new Vector3(1, 0, 0); } }
    public static Vector3 up { get { return new Vector3(0, 1, 0); } }
    public static Vector3 forward { get { return new Vector3(0, 0, 1); } }

    public static Vector3 operator *(Vector3 v, float d) { return new Vector3(v.x * d, v.y * d, v.z * d); }
    public static Vector3 operator /(Vector3 v, float d) { return new Vector3(v.x / d, v.y / d, v.z / d); }

    public override string ToString() { return FormattableString.Invariant($"({x:F1}, {y:F1}, {z:F1})"); }
  }

  public struct Rect
  {
    /// <summary>
    /// The arguments are dropped, so this Rect keeps no position or size, unlike Unity's Rect,
    /// which stores all four values.
    /// </summary>
    public Rect(float x, float y, float width, float height) { }
  }

  public class GUISkin { }

  public static class GUI
  {
    public static GUISkin skin;
    public static Color backgroundColor;
    internal static readonly List<string> drawn = new List<string>();
    internal static string click;

    public static void Box(Rect position, string text) { Draw("box", text); }

    /// <summary>True once, for the button whose label the user clicked.</summary>
    public static bool Button(Rect position, string text)
    {
      Draw("button", text);
      if (click != text) return false;
      click = null;
      return true;
    }

    static void Draw(string kind, string text)
    {
      string colour = backgroundColor.Equals(default(Color)) ? "" : " [" + backgroundColor + "]";
      drawn.Add(kind + ": " + text.Replace("\n", "\\n") + colour);
    }
  }

  public static class Screen
  {
    /// <summary>
    /// These are fixed values in this stub; in Unity they are the real size of the screen or
    /// window.
    /// </summary>
    public static int width = 1024;
    public static int height = 768;
    public static bool showCursor = true;
  }

  public class Gyroscope
  {
    public bool enabled;
    public Vector3 rotationRate;
  }

  public static class Input
  {
    /// <summary>
    /// Here acceleration is a writable field, set by the host; in Unity it is a read-only property
    /// that reads the device.
    /// </summary>
    public static Vector3 acceleration;
    public static Gyroscope gyro = new Gyroscope();
  }

  public static class Application
  {
    public static int targetFrameRate;
    public static string dataPath;
    public static string loadedLevelName;
    internal static bool quitting;

    /// <summary>Scenes are not part of the stand-in: the level is recorded and logged.</summary>
    public static void LoadLevel(string name)
    {
      loadedLevelName = name;
      Debug.Log("LoadLevel: " + name);
    }

    /// <summary>Opening another app is the OS's part: the URL is logged.</summary>
    public static void OpenURL(string url) { Debug.Log("OpenURL: " + url); }

    public static void Quit() { quitting = true; }
  }

  public static class Debug
  {
    public static void Log(object message) { Console.WriteLine("log: " + message); }
    public static void LogError(object message) { Console.WriteLine("error: " + message); }
  }

  public enum KeyCode { None, A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z, Space, Return, Escape }

  public class Event
  {
    public KeyCode keyCode;

    /// <summary>Reads a key name such as "a" or "space"; an unknown name gives KeyCode.None.</summary>
    public static Event KeyboardEvent(string key)
    {
      Event keyEvent = new Event();
      Enum.TryParse(key, true, out keyEvent.keyCode);
      return keyEvent;
    }
  }

  public class WaitForSeconds
  {
    internal readonly float seconds;

    public WaitForSeconds(float seconds) { this.seconds = seconds; }
  }

  /// <summary>
  /// The frame loop: Start before a script's first Update, then Update, the coroutines that are due
  /// and OnGUI every frame; OnApplicationQuit and OnDestroy when the app quits.
  /// </summary>
  public static class Engine
  {
    internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
    internal static readonly List<GameObject> instances = new List<GameObject>();
    static readonly Stopwatch clock = Stopwatch.StartNew();

    /// <summary>Runs one frame; false once the app has asked to quit.</summary>
    public static bool Frame()
    {
      foreach (MonoBehaviour behaviour in behaviours.ToArray())
      {
        if (!behaviour.started)
        {
          behaviour.started = true;
          Call(behaviour, "Start");
        }
        Call(behaviour, "Update");
      }
      foreach (MonoBehaviour behaviour in behaviours.ToArray())
        foreach (Routine routine in behaviour.routines.ToArray())
          if (routine.wake <= clock.Elapsed.TotalSeconds && behaviour.routines.Contains(routine)) Step(behaviour, routine);
      GUI.drawn.Clear();
      GUI.backgroundColor = default(Color);
      // OnGUI runs once per frame here; Unity may call it several times a frame, once for each GUI
      // event.
      foreach (MonoBehaviour behaviour in behaviours.ToArray()) Call(behaviour, "OnGUI");
      GUI.click = null;
      return !Application.quitting;
    }

    public static void Quit()
    {
      foreach (MonoBehaviour behaviour in behaviours.ToArray()) Call(behaviour, "OnApplicationQuit");
      foreach (MonoBehaviour behaviour in behaviours.ToArray()) Call(behaviour, "OnDestroy");
    }

    /// <summary>The user clicks the button with this label in the next frame.</summary>
    public static void Click(string label) { GUI.click = label; }

    /// <summary>What the last frame showed: the background, each box and button, each instance.</summary>
    public static string Screen()
    {
      StringBuilder screen = new StringBuilder("background: " + Camera.main.backgroundColor);
      foreach (string element in GUI.drawn) screen.Append("\n").Append(element);
      foreach (GameObject instance in instances) screen.Append("\nobject: ").Append(instance.name).Append(" ").Append(instance.transform.position);
      return screen.ToString();
    }

    internal static void Step(MonoBehaviour behaviour, Routine routine)
    {
      if (!routine.steps.MoveNext())
      {
        behaviour.routines.Remove(routine);
        return;
      }
      WaitForSeconds wait = routine.steps.Current as WaitForSeconds;
      routine.wake = clock.Elapsed.TotalSeconds + (wait == null ? 0 : wait.seconds);
    }

    /// <summary>Calls a script's message method if it has one; an exception is logged, as the engine does.</summary>
    internal static void Call(MonoBehaviour behaviour, string message)
    {
      MethodInfo method = behaviour.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
      if (method == null) return;
      try
      {
        method.Invoke(behaviour, null);
      }
      catch (TargetInvocationException e)
      {
        Debug.LogError(e.InnerException);
      }
    }
  }
}

// Stand-in for the Unity engine, not the engine: the player loop that a host (the example, the tests) drives frame by frame,
// and the engine services the scripts call (time, input, scenes, logging, PlayerPrefs, Resources, WWW).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine {
  public static class PlayerLoop {
    /// <summary>The plain text file that keeps PlayerPrefs, one key=value a line.</summary>
    public static string prefsFile = "PlayerPrefs.txt";
    public static string resourcesPath = Path.Combine(AppContext.BaseDirectory, "Resources");
    /// <summary>False once Application.Quit was called.</summary>
    public static bool running = true;
    /// <summary>What the last frame's OnGUI pass drew, one line a call.</summary>
    public static readonly List<string> screen = new List<string>();
    public static readonly List<GameObject> objects = new List<GameObject>();

    static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
    static readonly List<Routine> routines = new List<Routine>();
    static readonly Stopwatch clock = Stopwatch.StartNew();
    static double nextFrame;
    internal static string pendingScene;
    internal static Vector2? click, guiClick;
    internal static KeyCode? pressed, held;

    class Routine {
      public MonoBehaviour owner;
      public IEnumerator steps;
      public float wait;
    }

    /// <summary>Registers what the scene file would hold: Application.LoadLevel(name) runs build.</summary>
    public static void Scene(string name, Action build) { scenes[name] = build; }

    /// <summary>Destroys every object, kept ones too, and forgets coroutines, input and the loaded PlayerPrefs.</summary>
    public static void Reset() {
      foreach (var o in objects) o.destroy();
      objects.Clear(); routines.Clear(); screen.Clear();
      pendingScene = null; running = true;
      PlayerPrefs.prefs = null;
    }

    /// <summary>
    /// One frame of 1/60 s, paced to real time: Start then Update on each enabled behaviour,
    /// coroutines, velocities, one OnGUI pass with the click, then a pending scene load.
    /// </summary>
    public static void Frame(Vector2? click = null, KeyCode? pressed = null, KeyCode? held = null) {
      var wait = nextFrame - clock.Elapsed.TotalSeconds;
      if (wait > 0) Thread.Sleep(TimeSpan.FromSeconds(wait));
      nextFrame = Math.Max(nextFrame, clock.Elapsed.TotalSeconds) + Time.deltaTime;
      PlayerLoop.click = click; PlayerLoop.pressed = pressed; PlayerLoop.held = held;

      foreach (var b in behaviours()) {
        if (!b || !b.enabled) continue;
        if (!b.started) { b.started = true; b.call("Start"); }
        if (b) b.call("Update");
      }
      foreach (var r in routines.ToList()) {
        if (!r.owner) routines.Remove(r);
        else if (r.steps.Current is WWW www && !www.isDone) continue;
        else if ((r.wait -= Time.deltaTime) <= 0 && !advance(r)) routines.Remove(r);
      }
      foreach (var body in objects.Where(o => o).SelectMany(o => o.components.OfType<Rigidbody>()).ToList())
        body.transform.position += body.velocity * Time.deltaTime;
      screen.Clear();
      guiClick = click;
      foreach (var b in behaviours()) if (b && b.enabled) b.call("OnGUI");

      objects.RemoveAll(o => o.destroyed);
      if (pendingScene != null) {
        var name = pendingScene;
        pendingScene = null;
        foreach (var o in objects.Where(o => !o.keep)) o.destroy();
        objects.RemoveAll(o => o.destroyed);
        Console.WriteLine("Scene: " + name);
        scenes[name]();
      }
    }

    static List<MonoBehaviour> behaviours() { return objects.SelectMany(o => o.components.OfType<MonoBehaviour>()).ToList(); }

    internal static Coroutine start(MonoBehaviour owner, IEnumerator steps) {
      var r = new Routine { owner = owner, steps = steps };
      if (advance(r)) routines.Add(r);
      return new Coroutine();
    }

    /// <summary>Runs the routine to its next yield; false once it has ended or thrown.</summary>
    static bool advance(Routine r) {
      try {
        if (!r.steps.MoveNext()) return false;
      } catch (Exception e) {
        print(e);
        return false;
      }
      r.wait = r.steps.Current is WaitForSeconds w ? w.seconds : 0;
      return true;
    }

    internal static void draw(string kind, object content, Rect position, string extra = "") {
      screen.Add(kind + " \"" + content + "\" at " + position + extra);
    }

    internal static void print(Exception e) { Console.WriteLine("Exception: " + e.GetType().Name + ": " + e.Message); }

    internal static void quit() {
      foreach (var b in behaviours()) b.call("OnApplicationQuit");
      PlayerPrefs.Save();
      running = false;
    }
  }

  public static class Time {
    public static float deltaTime { get { return 1 / 60f; } }
  }

  public enum KeyCode { Escape, LeftArrow, RightArrow }

  public struct Touch {
    public Vector2 position;
  }

  public static class Input {
    public static bool GetKeyDown(KeyCode key) { return PlayerLoop.pressed == key; }
    public static bool GetKey(KeyCode key) { return PlayerLoop.pressed == key || PlayerLoop.held == key; }

    /// <summary>The frame's click is its one touch, measured from the bottom of the screen.</summary>
    public static Touch[] touches {
      get {
        var c = PlayerLoop.click;
        return c == null ? new Touch[0] : new[] { new Touch { position = new Vector2(c.Value.x, Screen.height - c.Value.y) } };
      }
    }
  }

  public static class Debug {
    public static void Log(object message) { Console.WriteLine("Log: " + message); }
    public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }
  }

  public static class Application {
    public static void OpenURL(string url) { Console.WriteLine("Open URL: " + url); }
    public static void Quit() { PlayerLoop.quit(); }
    /// <summary>The scene is replaced at the end of the frame.</summary>
    public static void LoadLevel(string name) { PlayerLoop.pendingScene = name; }
  }

  public static class PlayerPrefs {
    internal static Dictionary<string, string> prefs;

    static Dictionary<string, string> all {
      get {
        if (prefs == null) {
          prefs = File.Exists(PlayerLoop.prefsFile)
            ? File.ReadAllLines(PlayerLoop.prefsFile).Select(l => l.Split('=', 2)).ToDictionary(kv => kv[0], kv => kv[1])
            : new Dictionary<string, string>();
        }
        return prefs;
      }
    }

    public static int GetInt(string key, int defaultValue) { return all.TryGetValue(key, out var v) ? int.Parse(v) : defaultValue; }
    public static void SetInt(string key, int value) { all[key] = value.ToString(); }
    public static void Save() { File.WriteAllLines(PlayerLoop.prefsFile, all.Select(kv => kv.Key + "=" + kv.Value)); }
  }

  public static class Resources {
    /// <summary>
    /// A Texture where Resources/path.png exists, a GameObject where Resources/path.prefab does,
    /// else null. A prefab file has a line per component type name, optionally followed by the
    /// names of bool fields to set; "tag NAME" tags the object and "child NAME" starts a child
    /// that the lines after it describe.
    /// </summary>
    public static Object Load(string path) {
      var file = Path.Combine(PlayerLoop.resourcesPath, path);
      if (File.Exists(file + ".png")) return new Texture { name = path };
      if (!File.Exists(file + ".prefab")) return null;
      var root = new GameObject(path, false);
      var go = root;
      foreach (var words in File.ReadAllLines(file + ".prefab").Select(l => l.Split(' '))) {
        if (words[0] == "tag") go.tag = words[1];
        else if (words[0] == "child") (go = new GameObject(words[1], false)).transform.parent = root.transform;
        else {
          var type = AppDomain.CurrentDomain.GetAssemblies()
            .Select(a => a.GetType(words[0]) ?? a.GetType("UnityEngine." + words[0])).First(t => t != null);
          var c = go.AddComponent(type);
          foreach (var field in words.Skip(1)) type.GetField(field).SetValue(c, true);
        }
      }
      return root;
    }
  }

  /// <summary>Fetches an http(s) or file URL in the background; a file URL's query is ignored.</summary>
  public class WWW {
    static readonly HttpClient http = new HttpClient();
    readonly Task<string> fetch;

    public WWW(string url) {
      var uri = new Uri(url);
      fetch = uri.IsFile ? File.ReadAllTextAsync(uri.LocalPath) : http.GetStringAsync(uri);
    }

    public bool isDone { get { return fetch.IsCompleted; } }
    public string text { get { return fetch.IsCompletedSuccessfully ? fetch.Result : ""; } }
    public string error { get { return fetch.IsFaulted ? fetch.Exception.InnerException.Message : null; } }
  }
}

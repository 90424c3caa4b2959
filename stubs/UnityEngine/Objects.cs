// Stand-in for the Unity engine, not the engine: objects, components and the plain parts the scripts use.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
  public class Object {
    public string name;
    internal bool destroyed;

    static bool alive(Object o) { return !ReferenceEquals(o, null) && !o.destroyed; }
    public static implicit operator bool(Object o) { return alive(o); }
    /// <summary>
    /// Two distinct destroyed objects compare equal here, unlike Unity, which compares them by
    /// instance ID and finds them unequal.
    /// </summary>
    public static bool operator ==(Object a, Object b) { return ReferenceEquals(a, b) || (!alive(a) && !alive(b)); }
    public static bool operator !=(Object a, Object b) { return !(a == b); }
    public override bool Equals(object o) { return o is Object other && this == other; }
    public override int GetHashCode() { return base.GetHashCode(); }
    public override string ToString() { return name; }

    public static Object Instantiate(Object original) { return ((GameObject) original).clone(null); }

    /// <summary>
    /// The rotation is ignored here, unlike Unity, which gives the clone that rotation.
    /// </summary>
    public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) {
      var go = (GameObject) Instantiate(original);
      go.transform.position = position;
      return go;
    }

    /// <summary>
    /// Destruction takes effect at once here, unlike Unity, which waits until the end of the frame.
    /// A component passed in throws, because only a GameObject is accepted.
    /// </summary>
    public static void Destroy(Object o) { ((GameObject) o).destroy(); }
    public static void DontDestroyOnLoad(Object o) { ((GameObject) o).keep = true; }
  }

  public sealed class GameObject : Object {
    public string tag = "Untagged";
    public readonly Transform transform;
    internal readonly List<Component> components = new List<Component>();
    internal bool keep;

    public GameObject(string name) : this(name, true) {}

    /// <summary>A prefab loaded by Resources stays out of the scene; only its clones play.</summary>
    internal GameObject(string name, bool inScene) {
      this.name = name;
      transform = AddComponent<Transform>();
      if (inScene) PlayerLoop.objects.Add(this);
    }

    public T AddComponent<T>() where T : Component { return (T) AddComponent(typeof(T)); }

    public Component AddComponent(Type type) {
      var c = (Component) Activator.CreateInstance(type);
      c.gameObject = this;
      components.Add(c);
      return c;
    }

    public T GetComponent<T>() where T : Component { return components.OfType<T>().FirstOrDefault(); }

    /// <summary>Calls the named method, public or private, on each of this object's behaviours.</summary>
    public void SendMessage(string methodName, object value) {
      // A method that no behaviour has is skipped in silence here, unlike Unity, which by default
      // logs an error when there is no receiver.
      foreach (var b in components.OfType<MonoBehaviour>().ToList()) b.call(methodName, value);
    }

    internal GameObject clone(Transform parent) {
      var go = new GameObject(parent == null ? name + "(Clone)" : name) { tag = tag };
      go.transform.parent = parent;
      go.transform.localPosition = transform.localPosition;
      go.transform.localEulerAngles = transform.localEulerAngles;
      go.transform.localScale = transform.localScale;
      foreach (var c in components.Where(c => !(c is Transform))) {
        var copy = c.copy();
        copy.gameObject = go;
        go.components.Add(copy);
      }
      foreach (var child in transform.children.ToList()) child.gameObject.clone(go.transform);
      return go;
    }

    internal void destroy() {
      destroyed = true;
      foreach (var c in components) c.destroyed = true;
      foreach (var child in transform.children) child.gameObject.destroy();
    }
  }

  public class Component : Object {
    public GameObject gameObject { get; internal set; }
    public Transform transform { get { return gameObject.transform; } }
    public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
    public Collider collider { get { return GetComponent<Collider>(); } }
    public Renderer renderer { get { return GetComponent<Renderer>(); } }
    public AudioSource audio { get { return GetComponent<AudioSource>(); } }

    public bool CompareTag(string tag) { return gameObject.tag == tag; }
    public T GetComponent<T>() where T : Component { return gameObject.GetComponent<T>(); }

    public T[] GetComponentsInChildren<T>() where T : Component {
      return gameObject.components.OfType<T>()
        .Concat(transform.children.SelectMany(c => c.GetComponentsInChildren<T>())).ToArray();
    }

    internal virtual Component copy() { return (Component) MemberwiseClone(); }
  }

  public class Transform : Component {
    internal readonly List<Transform> children = new List<Transform>();
    Transform _parent;
    Vector3 euler;
    public Vector3 localPosition;
    public Vector3 localScale = Vector3.one;

    public Vector3 position {
      // World position is the parent's position plus the local offset here, unlike Unity, which
      // also applies the parent's rotation and scale.
      get { return _parent == null ? localPosition : _parent.position + localPosition; }
      set { localPosition = _parent == null ? value : value - _parent.position; }
    }

    /// <summary>Angles are kept in 0..360, as Unity reports them.</summary>
    public Vector3 localEulerAngles {
      get { return euler; }
      set { euler = new Vector3(wrap(value.x), wrap(value.y), wrap(value.z)); }
    }

    static float wrap(float angle) { return (angle % 360 + 360) % 360; }

    /// <summary>Keeps the world position, as Unity does.</summary>
    public Transform parent {
      get { return _parent; }
      set {
        var p = position;
        if (_parent != null) _parent.children.Remove(this);
        _parent = value;
        if (value != null) value.children.Add(this);
        position = p;
      }
    }

    public Transform FindChild(string name) { return children.FirstOrDefault(c => c.gameObject.name == name); }
    /// <summary>
    /// The angles are added to the Euler angles here, unlike Unity, which rotates in local space by
    /// quaternion. The two agree only while every turn is about the same single axis.
    /// </summary>
    public void Rotate(Vector3 axis, float angle) { localEulerAngles = euler + axis * angle; }
  }

  public class Behaviour : Component {
    public bool enabled = true;
  }

  public class MonoBehaviour : Behaviour {
    public bool useGUILayout = true;
    internal bool started;

    public Coroutine StartCoroutine(System.Collections.IEnumerator routine) { return PlayerLoop.start(this, routine); }

    internal override Component copy() {
      var c = (MonoBehaviour) base.copy();
      c.started = false;
      return c;
    }

    /// <summary>Calls a message method as Unity finds it; an exception is printed and play goes on.</summary>
    internal void call(string method, params object[] args) {
      var m = GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
      if (m == null) return;
      try { m.Invoke(this, m.GetParameters().Length == 0 ? null : args); }
      catch (TargetInvocationException e) { PlayerLoop.print(e.InnerException); }
    }
  }

  public class Camera : Behaviour {
    public static Camera main {
      get { return PlayerLoop.objects.Where(o => o && o.tag == "MainCamera").Select(o => o.GetComponent<Camera>()).FirstOrDefault(c => c != null); }
    }
  }

  /// <summary>Moved by its velocity each frame; no gravity, collisions or rotation.</summary>
  public class Rigidbody : Component {
    public Vector3 velocity, angularVelocity;
    public float mass = 1;

    public void AddForce(Vector3 force) { velocity += force * (Time.deltaTime / mass); }
  }

  public class Collider : Component {
    public bool isTrigger;
  }

  public class MeshCollider : Collider {
    public Mesh sharedMesh;
  }

  public class Mesh : Object {
    public Vector3[] vertices = new Vector3[0];
    public int[] triangles = new int[0];
  }

  public class MeshFilter : Component {
    public Mesh mesh = new Mesh();
  }

  public class Renderer : Component {
    public bool enabled = true;
  }

  public class AudioSource : Component {
    public float pitch = 1;
  }

  public class Texture : Object {}

  public class Coroutine {}

  public class WaitForSeconds {
    internal readonly float seconds;
    public WaitForSeconds(float seconds) { this.seconds = seconds; }
  }
}

// Stand-in for UnityEngine's object model (Object, GameObject, Component, Transform), the script
// lifecycle and coroutines, and the host controls that play the engine's part (frames, input,
// screen, platform), for running the scripts outside Unity. Plain: no rendering, no physics step.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine;

/// <summary>
/// Plays the engine's part for the scripts. Each Host.Step advances Time and hands over the input
/// queued since the last step. It then calls Start, Update, coroutine resumes, OnGUI and
/// end-of-frame resumes in that order, and carries out any Destroy calls that are due. Lifecycle
/// messages are found by reflection and cached by type, name and parameter count. An exception
/// thrown by a script is logged through Debug.LogError into Host.Errors, and the frame goes on.
/// Instantiate rebuilds a hierarchy inactive, copies the fields across, then wakes the whole copy
/// at once.
/// </summary>
public enum HideFlags { None = 0, HideAndDontSave = 61 }
public enum Space { World, Self }

[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
public class RequireComponent : Attribute
{
    public Type m_Type0;
    public RequireComponent(Type type) { m_Type0 = type; }
}
[AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
[AttributeUsage(AttributeTargets.Class)] public class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } }

public class Object
{
    string objectName;
    public virtual string name { get => objectName; set => objectName = value; }
    public HideFlags hideFlags { get; set; }
    internal bool destroyed;

    static bool IsNull(Object o) => (object)o == null || o.destroyed;
    public static implicit operator bool(Object o) => !IsNull(o);
    public static bool operator ==(Object a, Object b) => IsNull(a) || IsNull(b) ? IsNull(a) && IsNull(b) : ReferenceEquals(a, b);
    public static bool operator !=(Object a, Object b) => !(a == b);
    public override bool Equals(object o) => o is Object other ? this == other : o == null && IsNull(this);
    public override int GetHashCode() => System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);
    public override string ToString() => name + " (" + GetType().FullName + ")";

    public static void Destroy(Object obj) => Destroy(obj, 0f);
    public static void Destroy(Object obj, float t)
    {
        if (obj) Host.pendingDestroys.Add((obj, Time.time + t));
    }

    public static Object Instantiate(Object original) => Host.Clone(original, null);
    public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) => Host.Clone(original, (position, rotation));

    public static Object FindObjectOfType(Type type) => FindObjectsOfType(type).Cast<Object>().FirstOrDefault();
    public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));
    public static T[] FindObjectsOfType<T>() where T : Object => (T[])FindObjectsOfType(typeof(T));
    public static Object[] FindObjectsOfType(Type type)
    {
        var live = Host.scene.Where(g => g && g.activeInHierarchy);
        var found = type.IsAssignableFrom(typeof(GameObject)) ? live.Cast<Object>().ToList()
            : live.SelectMany(g => g.components).Where(c => c && type.IsInstanceOfType(c)).Cast<Object>().ToList();
        var array = Array.CreateInstance(type, found.Count);
        for (int i = 0; i < found.Count; i++) array.SetValue(found[i], i);
        return (Object[])array;
    }
}

public sealed class GameObject : Object
{
    internal readonly List<Component> components = new List<Component>();
    internal bool activeSelfValue = true;
    internal bool inScene = true;

    public GameObject() : this("New Game Object") { }
    public GameObject(string name, params Type[] components)
    {
        this.name = name;
        var t = components.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform();
        t.gameObject = this;
        this.components.Add(t);
        Host.scene.Add(this);
        foreach (var c in components) if (c != typeof(RectTransform)) AddComponent(c);
    }

    public Transform transform => (Transform)components[0];
    public GameObject gameObject => this;
    public bool activeSelf => activeSelfValue;
    public bool activeInHierarchy => activeSelfValue && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
    [Obsolete] public bool active { get => activeInHierarchy; set => SetActive(value); }

    public void SetActive(bool value)
    {
        if (activeSelfValue == value) return;
        bool was = activeInHierarchy;
        activeSelfValue = value;
        if (was != activeInHierarchy) Host.ActiveChanged(this, !was);
    }

    public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
    public Component AddComponent(Type type)
    {
        foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
            if (GetComponent(r.m_Type0) == null) AddComponent(r.m_Type0);
        var c = (Component)Activator.CreateInstance(type, true);
        c.gameObject = this;
        components.Add(c);
        if (inScene && activeInHierarchy) Host.Wake(c);
        return c;
    }

    public Component GetComponent(Type type) => components.FirstOrDefault(c => c && type.IsInstanceOfType(c));
    public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
    public T[] GetComponents<T>() => components.Where(c => c).OfType<T>().ToArray();
    public T GetComponentInChildren<T>() => GetComponentsInChildren<T>(false).FirstOrDefault();
    public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
    public T[] GetComponentsInChildren<T>(bool includeInactive)
    {
        var list = new List<T>();
        void Walk(GameObject g, bool top)
        {
            if (!includeInactive && !top && !g.activeSelfValue) return;
            list.AddRange(g.GetComponents<T>());
            foreach (var child in g.transform.children) Walk(child.gameObject, false);
        }
        Walk(this, true);
        return list.ToArray();
    }

    public void SendMessage(string methodName) => Host.Send(this, methodName, null, false);
    public void SendMessage(string methodName, object value) => Host.Send(this, methodName, value, true);

    public static GameObject Find(string name) =>
        Host.scene.FirstOrDefault(g => g && g.activeInHierarchy && (g.name == name || Host.PathOf(g).EndsWith("/" + name.TrimStart('/'))));
}

public class Component : Object
{
    GameObject go;
    public GameObject gameObject { get => go; internal set => go = value; }
    public override string name { get => go.name; set => go.name = value; }
    public Transform transform => gameObject.transform;
    public T GetComponent<T>() => gameObject.GetComponent<T>();
    public Component GetComponent(Type type) => gameObject.GetComponent(type);
    public T[] GetComponents<T>() => gameObject.GetComponents<T>();
    public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();
    public T[] GetComponentsInChildren<T>() => gameObject.GetComponentsInChildren<T>(false);
    public T[] GetComponentsInChildren<T>(bool includeInactive) => gameObject.GetComponentsInChildren<T>(includeInactive);
    public void SendMessage(string methodName) => gameObject.SendMessage(methodName);
    public void SendMessage(string methodName, object value) => gameObject.SendMessage(methodName, value);
}

public class Behaviour : Component
{
    bool isEnabled = true;
    internal bool awoken, started;
    public bool enabled
    {
        get => isEnabled;
        set
        {
            if (isEnabled == value) return;
            isEnabled = value;
            if (awoken && gameObject.activeInHierarchy) Host.Call(this, value ? "OnEnable" : "OnDisable");
        }
    }
}

public class MonoBehaviour : Behaviour
{
    public Coroutine StartCoroutine(IEnumerator routine) => Host.StartRoutine(this, routine);
    public Coroutine StartCoroutine(string methodName)
    {
        var m = Host.FindMethod(GetType(), methodName, 0);
        return m == null ? null : StartCoroutine((IEnumerator)m.Invoke(this, null));
    }
    // A routine is stopped by the enumerator it was started with, or by its Coroutine.
    public void StopCoroutine(IEnumerator routine) => Host.routines.RemoveAll(r => r.owner == this && r.stack.Contains(routine));
    public void StopCoroutine(Coroutine routine) => Host.routines.Remove(routine);
    public void StopAllCoroutines() => Host.routines.RemoveAll(r => r.owner == this);
}

public class Transform : Component, IEnumerable
{
    internal readonly List<Transform> children = new List<Transform>();
    Transform parentValue;
    public Vector3 localPosition { get; set; }
    public Quaternion localRotation { get; set; } = Quaternion.identity;
    public Vector3 localScale { get; set; } = new Vector3(1, 1, 1);

    public Transform parent { get => parentValue; set => SetParent(value, true); }
    public void SetParent(Transform p) => SetParent(p, true);
    public void SetParent(Transform p, bool worldPositionStays)
    {
        Vector3 pos = position, scale = lossyScale; Quaternion rot = rotation;
        bool was = gameObject.activeInHierarchy;
        parentValue?.children.Remove(this);
        parentValue = p;
        p?.children.Add(this);
        if (worldPositionStays)
        {
            position = pos; rotation = rot;
            var ps = p ? p.lossyScale : new Vector3(1, 1, 1);
            localScale = new Vector3(scale.x / ps.x, scale.y / ps.y, scale.z / ps.z);
        }
        if (was != gameObject.activeInHierarchy) Host.ActiveChanged(gameObject, !was);
    }
    public int childCount => children.Count;
    public Transform GetChild(int index) => children[index];
    public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();
    public Transform Find(string n)
    {
        Transform t = this;
        foreach (var part in n.Split('/'))
            if ((t = t.children.FirstOrDefault(c => c.gameObject.name == part)) == null) return null;
        return t;
    }

    public Vector3 lossyScale
    {
        get { var s = localScale; var p = parentValue ? parentValue.lossyScale : new Vector3(1, 1, 1); return new Vector3(p.x * s.x, p.y * s.y, p.z * s.z); }
    }
    public Vector3 position
    {
        get => parentValue ? parentValue.TransformPoint(localPosition) : localPosition;
        set => localPosition = parentValue ? parentValue.InverseTransformPoint(value) : value;
    }
    public Quaternion rotation
    {
        get => parentValue ? parentValue.rotation * localRotation : localRotation;
        set => localRotation = parentValue ? Quaternion.Inverse(parentValue.rotation) * value : value;
    }
    public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
    public Vector3 forward { get => rotation * new Vector3(0, 0, 1); set => rotation = Quaternion.LookRotation(value); }

    public Vector3 TransformPoint(Vector3 p)
    {
        var s = lossyScale;
        return position + rotation * new Vector3(p.x * s.x, p.y * s.y, p.z * s.z);
    }
    public Vector3 InverseTransformPoint(Vector3 p)
    {
        var s = lossyScale;
        var v = Quaternion.Inverse(rotation) * (p - position);
        return new Vector3(v.x / s.x, v.y / s.y, v.z / s.z);
    }
    public Vector3 TransformDirection(Vector3 d) => rotation * d;

    public void Translate(Vector3 translation) => Translate(translation, Space.Self);
    public void Translate(Vector3 translation, Space relativeTo) =>
        position = position + (relativeTo == Space.Self ? TransformDirection(translation) : translation);
    public void Rotate(Vector3 eulers) => Rotate(eulers, Space.Self);
    public void Rotate(Vector3 eulers, Space relativeTo)
    {
        var q = Quaternion.Euler(eulers);
        if (relativeTo == Space.Self) localRotation = localRotation * q;
        else rotation = q * rotation;
    }
    public void LookAt(Vector3 worldPosition) => rotation = Quaternion.LookRotation(worldPosition - position, new Vector3(0, 1, 0));
}

public class RectTransform : Transform
{
    /// <summary>
    /// anchoredPosition here is simply the x and y of localPosition, with no anchors or pivot taken
    /// into account, unlike Unity, where it is the pivot's offset from the anchor reference point.
    /// </summary>
    public Vector2 anchoredPosition { get => localPosition; set => localPosition = new Vector3(value.x, value.y, localPosition.z); }
}

// ---- Coroutines ----
public class YieldInstruction { }
public sealed class WaitForSeconds : YieldInstruction
{
    internal readonly float seconds;
    public WaitForSeconds(float seconds) { this.seconds = seconds; }
}
public sealed class WaitForEndOfFrame : YieldInstruction { }
public abstract class CustomYieldInstruction : IEnumerator
{
    public abstract bool keepWaiting { get; }
    public object Current => null;
    public bool MoveNext() => keepWaiting;
    public virtual void Reset() { }
}
public sealed class Coroutine : YieldInstruction
{
    internal MonoBehaviour owner;
    internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
    internal Func<bool> waitUntil;     // resume when true (checked in the frame's coroutine pass)
    internal bool atEndOfFrame;        // resume in the end-of-frame pass
    internal bool done;
}

// ---- Time, screen, input, application, debug ----
public static class Time
{
    public static float deltaTime { get; internal set; }
    public static float time { get; internal set; }
    public static int frameCount { get; internal set; }
}

public enum ScreenOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, AutoRotation }
public static class Screen
{
    /// <summary>
    /// The screen stays a fixed 1080 × 1920 at 440 dpi in portrait until Host.SetScreen changes it,
    /// unlike Unity, which reports the device's real screen.
    /// </summary>
    public static int width { get; internal set; } = 1080;
    public static int height { get; internal set; } = 1920;
    public static float dpi { get; internal set; } = 440;
    public static ScreenOrientation orientation { get; internal set; } = ScreenOrientation.Portrait;
}

public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
public struct Touch
{
    public Vector2 position { get; set; }
    public Vector2 deltaPosition { get; set; }
    public TouchPhase phase { get; set; }
}
public enum KeyCode { None = 0, Escape = 27, Space = 32, Return = 13 }

public static class Input
{
    internal static Touch[] touchList = new Touch[0];
    internal static Vector3 mouse;
    internal static bool[] down = new bool[3], held = new bool[3], up = new bool[3];
    internal static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
    internal static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();

    public static int touchCount => touchList.Length;
    public static Touch[] touches => (Touch[])touchList.Clone();
    public static Touch GetTouch(int index) => touchList[index];
    public static Vector3 mousePosition => mouse;
    public static bool GetMouseButtonDown(int button) => down[button];
    public static bool GetMouseButton(int button) => held[button];
    public static bool GetMouseButtonUp(int button) => up[button];
    /// <summary>
    /// An axis that was never set gives 0 in this stub, unlike Unity, which throws an
    /// ArgumentException for an axis that is not set up in the Input Manager.
    /// </summary>
    public static float GetAxis(string axisName) => axes.TryGetValue(axisName, out var v) ? v : 0f;
    public static bool GetKeyDown(KeyCode key) => keysDown.Contains(key);
}

public enum RuntimePlatform { OSXEditor = 0, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }
public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }
public static class Application
{
    public static RuntimePlatform platform => Host.Platform;
    public static string dataPath => Host.DataPath;
    public static string persistentDataPath => Host.PersistentDataPath;
    public static NetworkReachability internetReachability => Host.Reachability;
    /// <summary>
    /// Only records and logs the URL, unlike Unity, which hands it to the system to open.
    /// </summary>
    public static void OpenURL(string url) { Host.OpenedUrls.Add(url); Debug.Log("[Application] OpenURL " + url); }
    /// <summary>
    /// Only sets Host.Quitted and logs; frames keep running afterwards, unlike a Unity player,
    /// which shuts down.
    /// </summary>
    public static void Quit() { Host.Quitted = true; Debug.Log("[Application] Quit"); }
}

public static class Debug
{
    public static void Log(object message) => Host.Write("", message);
    public static void LogWarning(object message) => Host.Write("Warning: ", message);
    public static void LogError(object message) { Host.Errors.Add(message?.ToString()); Host.Write("Error: ", message); }
}

// ---- Camera and ray casts against box colliders ----
public class Camera : Behaviour
{
    public float fieldOfView { get; set; } = 60f;
    public float nearClipPlane { get; set; } = 0.3f;
    public float farClipPlane { get; set; } = 1000f;
    public Matrix4x4 projectionMatrix { get; set; }
    /// <summary>
    /// Gives Host.MainCamera, or else the first camera on an active object, with no tag or enabled
    /// check, unlike Unity, which gives the first enabled camera tagged MainCamera.
    /// </summary>
    public static Camera main => Host.MainCamera ? Host.MainCamera : (Camera)FindObjectOfType(typeof(Camera));

    public Ray ScreenPointToRay(Vector3 pos)
    {
        float tan = Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
        float aspect = (float)Screen.width / Screen.height;
        var local = new Vector3((2f * pos.x / Screen.width - 1f) * tan * aspect, (2f * pos.y / Screen.height - 1f) * tan, 1f);
        var dir = transform.rotation * local;
        return new Ray(transform.position + dir * nearClipPlane, dir);
    }
}

public struct RaycastHit
{
    public Vector3 point { get; set; }
    public Vector3 normal { get; set; }
    public float distance { get; set; }
    public Collider collider { get; set; }
    public Transform transform => collider ? collider.transform : null;
}

public class Collider : Component
{
    public bool enabled { get; set; } = true;
    /// <summary>
    /// Any collider other than BoxCollider never reports a hit in this stub, unlike Unity, where
    /// sphere, capsule and mesh colliders are hit too.
    /// </summary>
    public virtual bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance) { hitInfo = new RaycastHit(); return false; }
}

public class BoxCollider : Collider
{
    public Vector3 center { get; set; }
    public Vector3 size { get; set; } = new Vector3(1, 1, 1);

    // Slab test in the collider's local space; the hit is carried back to world space.
    public override bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
    {
        hitInfo = new RaycastHit();
        var o = transform.InverseTransformPoint(ray.origin);
        var d = transform.InverseTransformPoint(ray.origin + ray.direction) - o;
        float[] oc = { o.x, o.y, o.z }, dc = { d.x, d.y, d.z };
        float[] min = { center.x - size.x / 2, center.y - size.y / 2, center.z - size.z / 2 };
        float[] max = { center.x + size.x / 2, center.y + size.y / 2, center.z + size.z / 2 };
        float tNear = float.NegativeInfinity, tFar = float.PositiveInfinity; int axis = 0; float sign = 0;
        for (int i = 0; i < 3; i++)
        {
            if (Math.Abs(dc[i]) < 1e-9f) { if (oc[i] < min[i] || oc[i] > max[i]) return false; continue; }
            float t1 = (min[i] - oc[i]) / dc[i], t2 = (max[i] - oc[i]) / dc[i];
            float s = -1;
            if (t1 > t2) { (t1, t2) = (t2, t1); s = 1; }
            if (t1 > tNear) { tNear = t1; axis = i; sign = s; }
            tFar = Math.Min(tFar, t2);
        }
        if (tNear > tFar || tFar < 0) return false;
        float t = Math.Max(tNear, 0);
        var localHit = o + d * t;
        var world = transform.TransformPoint(localHit);
        float dist = Vector3.Distance(ray.origin, world);
        if (dist > maxDistance) return false;
        var n = new Vector3(axis == 0 ? sign : 0, axis == 1 ? sign : 0, axis == 2 ? sign : 0);
        hitInfo = new RaycastHit { point = world, normal = (transform.rotation * n).normalized, distance = dist, collider = this };
        return true;
    }
}

public static class Physics
{
    public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
    {
        hitInfo = new RaycastHit();
        bool any = false;
        foreach (Collider c in Object.FindObjectsOfType(typeof(Collider)))
            if (c.enabled && c.Raycast(ray, out var h, maxDistance) && (!any || h.distance < hitInfo.distance)) { hitInfo = h; any = true; }
        return any;
    }
}

// ---- The host: plays the engine's part for the example program and the tests ----
public static partial class Host
{
    internal static readonly List<GameObject> scene = new List<GameObject>();
    internal static readonly List<(Object obj, float at)> pendingDestroys = new List<(Object, float)>();
    internal static readonly List<Coroutine> routines = new List<Coroutine>();
    static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
    static Touch[] nextTouches = new Touch[0];
    static Vector3? nextMouse;
    static bool nextDown, nextHeld, nextUp;
    static readonly Dictionary<string, float> nextAxes = new Dictionary<string, float>();
    static readonly HashSet<KeyCode> nextKeys = new HashSet<KeyCode>();
    static Vector2? nextClick;

    public static RuntimePlatform Platform = RuntimePlatform.Android;
    public static string DataPath = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "unity-host", "data");
    public static string PersistentDataPath = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "unity-host", "persistent");
    public static NetworkReachability Reachability = NetworkReachability.ReachableViaLocalAreaNetwork;
    public static readonly List<string> OpenedUrls = new List<string>();
    public static bool Quitted;
    public static readonly List<string> Logs = new List<string>();
    public static readonly List<string> Errors = new List<string>();
    public static bool Quiet;   // keeps Debug lines off the console (they are still kept in Logs)
    public static Camera MainCamera;
    public static Vector2? ClickPoint { get; private set; }

    internal static void Write(string prefix, object message)
    {
        var line = prefix + message;
        Logs.Add(line);
        if (!Quiet) Console.WriteLine(line);
    }

    /// <summary>Empties the scene and the host state, as a fresh start of the app.</summary>
    public static void Reset()
    {
        foreach (var g in scene.Concat(prefabs.Values).ToList())
            foreach (var t in g.GetComponentsInChildren<Transform>(true)) { t.gameObject.destroyed = true; t.gameObject.components.ForEach(c => c.destroyed = true); }
        scene.Clear(); pendingDestroys.Clear(); routines.Clear(); prefabs.Clear();
        OpenedUrls.Clear(); Logs.Clear(); Errors.Clear(); SharedRequests.Clear(); RefreshedAlbumPaths.Clear(); RefusedRegistrations.Clear(); Quitted = false; MainCamera = null;
        Time.time = 0; Time.deltaTime = 0; Time.frameCount = 0;
        nextTouches = new Touch[0]; nextMouse = null; nextDown = nextHeld = nextUp = false; nextAxes.Clear(); nextKeys.Clear(); nextClick = null;
        ClearInput();
    }

    public static void SetScreen(int width, int height, float dpi = 440, ScreenOrientation orientation = ScreenOrientation.Portrait)
    {
        Screen.width = width; Screen.height = height; Screen.dpi = dpi; Screen.orientation = orientation;
    }

    /// <summary>Takes a hierarchy out of the scene and keeps it under a Resources path. Build it
    /// inactive so that nothing wakes; it is set active here, as a prefab asset is.</summary>
    public static GameObject RegisterPrefab(string path, GameObject prefab)
    {
        AsPrefab(prefab);
        prefabs[path] = prefab;
        return prefab;
    }
    public static GameObject AsPrefab(GameObject prefab)
    {
        foreach (var t in prefab.GetComponentsInChildren<Transform>(true)) { t.gameObject.inScene = false; scene.Remove(t.gameObject); }
        prefab.activeSelfValue = true;
        return prefab;
    }
    public static GameObject GetPrefab(string path) => prefabs.TryGetValue(path, out var p) ? p : null;

    // ---- Input for the next frame (it lasts that one frame) ----
    /// <summary>Touches for the next frame. As on a phone, the first touch also drives the
    /// mouse: Began presses, Moved holds and gives the "Mouse X"/"Mouse Y" axes (delta × 0.1),
    /// Ended releases.</summary>
    public static void SetTouches(params Touch[] touches)
    {
        nextTouches = touches;
        if (touches.Length == 0) return;
        var t = touches[0];
        nextMouse = t.position;
        nextDown = t.phase == TouchPhase.Began;
        nextHeld = t.phase != TouchPhase.Ended && t.phase != TouchPhase.Canceled;
        nextUp = t.phase == TouchPhase.Ended;
        nextAxes["Mouse X"] = t.deltaPosition.x * 0.1f;
        nextAxes["Mouse Y"] = t.deltaPosition.y * 0.1f;
    }
    public static void SetMouse(Vector3 position, bool down, bool held, bool up) { nextMouse = position; nextDown = down; nextHeld = held; nextUp = up; }
    public static void SetAxis(string axisName, float value) => nextAxes[axisName] = value;
    public static void PressKey(KeyCode key) => nextKeys.Add(key);
    /// <summary>A mouse click (press and release) at a screen point, bottom-left origin, in the next frame.</summary>
    public static void Click(float x, float y) { SetMouse(new Vector3(x, y, 0), true, true, true); nextClick = new Vector2(x, y); }

    static void ClearInput()
    {
        Input.touchList = new Touch[0];
        Array.Clear(Input.down, 0, 3); Array.Clear(Input.held, 0, 3); Array.Clear(Input.up, 0, 3);
        Input.axes.Clear(); Input.keysDown.Clear(); ClickPoint = null;
    }

    // ---- Frames ----
    /// <summary>Runs one frame: Start, Update, coroutines, OnGUI, end of frame, destroys.</summary>
    public static void Step(float dt = 1f / 30f)
    {
        Time.deltaTime = dt; Time.time += dt; Time.frameCount++;
        Input.touchList = nextTouches; nextTouches = new Touch[0];
        if (nextMouse.HasValue) Input.mouse = nextMouse.Value;
        Input.down[0] = nextDown; Input.held[0] = nextHeld; Input.up[0] = nextUp;
        nextMouse = null; nextDown = nextHeld = nextUp = false;
        foreach (var a in nextAxes) Input.axes[a.Key] = a.Value;
        nextAxes.Clear();
        Input.keysDown.UnionWith(nextKeys); nextKeys.Clear();
        ClickPoint = nextClick; nextClick = null;

        var live = LiveBehaviours();
        foreach (var b in live) if (!b.started && IsLive(b)) { b.started = true; Call(b, "Start"); }
        // No FixedUpdate or LateUpdate pass runs, unlike Unity, which calls LateUpdate each frame
        // after every Update and the coroutine resumes.
        foreach (var b in live) if (b.started && IsLive(b)) Call(b, "Update");
        foreach (var r in routines.ToList()) if (!r.atEndOfFrame && r.waitUntil != null && r.waitUntil()) Resume(r);
        BeginGuiFrame();
        // OnGUI runs once per frame here, unlike Unity, which calls it at least twice per frame
        // (for a layout and a repaint event) and again for each input event.
        foreach (var b in LiveBehaviours()) if (b.started && IsLive(b)) Call(b, "OnGUI");
        foreach (var r in routines.ToList()) if (r.atEndOfFrame) Resume(r);
        foreach (var d in pendingDestroys.Where(d => d.at <= Time.time + 1e-4f).ToList()) { pendingDestroys.Remove(d); DestroyNow(d.obj); }
        ClearInput();
    }

    /// <summary>Runs frames for the given game time.</summary>
    public static void Run(float seconds, float dt = 1f / 30f)
    {
        for (float t = 0; t < seconds - 1e-4f; t += dt) Step(dt);
    }

    static List<Behaviour> LiveBehaviours() =>
        scene.Where(g => g && g.activeInHierarchy).SelectMany(g => g.components).OfType<Behaviour>().Where(b => b).ToList();
    static bool IsLive(Behaviour b) => b && b.enabled && b.awoken && b.gameObject.activeInHierarchy;

    // ---- Lifecycle ----
    static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();
    internal static MethodInfo FindMethod(Type type, string name, int parameters)
    {
        var key = (type, name, parameters);
        if (methods.TryGetValue(key, out var m)) return m;
        for (var t = type; t != null && m == null; t = t.BaseType)
            m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                .FirstOrDefault(x => x.Name == name && x.GetParameters().Length == parameters);
        return methods[key] = m;
    }

    internal static object Call(Component c, string message, params object[] args)
    {
        var m = FindMethod(c.GetType(), message, args.Length);
        if (m == null) return null;
        try { return m.Invoke(c, args); }
        catch (TargetInvocationException e) { LogException(c.GetType().Name + "." + message, e.InnerException); return null; }
    }

    internal static void Wake(Component c)
    {
        if (c is not Behaviour b || b.awoken) return;
        b.awoken = true;
        Call(b, "Awake");
        if (b && b.enabled && b.gameObject.activeInHierarchy) Call(b, "OnEnable");
    }

    // A hierarchy became active (wake, or OnEnable) or inactive (OnDisable, its coroutines end).
    internal static void ActiveChanged(GameObject go, bool nowActive)
    {
        if (!go.inScene) return;
        var objects = new List<GameObject>();
        void Walk(GameObject g) { objects.Add(g); foreach (var c in g.transform.children) if (c.gameObject.activeSelfValue) Walk(c.gameObject); }
        Walk(go);
        foreach (var g in objects)
            foreach (var b in g.components.OfType<Behaviour>().ToList())
            {
                if (!b) continue;
                if (!nowActive)
                {
                    routines.RemoveAll(r => r.owner == b);
                    if (b.enabled && b.awoken) Call(b, "OnDisable");
                }
                else if (!b.awoken) Wake(b);
                else if (b.enabled) Call(b, "OnEnable");
            }
    }

    static void DestroyNow(Object obj)
    {
        if (!obj) return;
        if (obj is GameObject go)
        {
            foreach (var t in go.GetComponentsInChildren<Transform>(true).Reverse())
            {
                foreach (var c in t.gameObject.components.ToList()) DestroyComponent(c);
                t.gameObject.destroyed = true;
                scene.Remove(t.gameObject);
            }
            go.transform.parent?.children.Remove(go.transform);
        }
        else if (obj is Component c)
        {
            if (c is Transform) { DestroyNow(c.gameObject); return; }
            DestroyComponent(c);
            c.gameObject.components.Remove(c);
        }
        else obj.destroyed = true;
    }

    static void DestroyComponent(Component c)
    {
        if (!c) return;
        if (c is Behaviour b && b.awoken && c.gameObject.inScene)
        {
            if (b.enabled && c.gameObject.activeInHierarchy) Call(b, "OnDisable");
            Call(b, "OnDestroy");
        }
        routines.RemoveAll(r => r.owner == c);
        c.destroyed = true;
    }

    internal static void Send(GameObject go, string name, object value, bool hasValue)
    {
        if (!go.activeInHierarchy) return;
        bool received = false;
        foreach (var c in go.components.OfType<MonoBehaviour>().ToList())
        {
            var m = (hasValue ? FindMethod(c.GetType(), name, 1) : null) ?? FindMethod(c.GetType(), name, 0);
            if (m == null) continue;
            received = true;
            try { m.Invoke(c, m.GetParameters().Length == 1 ? new[] { value } : null); }
            catch (TargetInvocationException e) { LogException(c.GetType().Name + "." + name, e.InnerException); }
        }
        if (!received) Debug.LogError("SendMessage " + name + " has no receiver!");
    }

    // As Unity does, a script's exception is logged and the frame goes on.
    static void LogException(string where, Exception e) =>
        Debug.LogError(where + ": " + e.GetType().Name + ": " + e.Message + " " + e.StackTrace?.Split('\n')[0].Trim());

    internal static string PathOf(GameObject g) => (g.transform.parent ? PathOf(g.transform.parent.gameObject) : "") + "/" + g.name;

    // ---- Coroutines ----
    internal static Coroutine StartRoutine(MonoBehaviour owner, IEnumerator routine)
    {
        if (routine == null) return null;
        if (!owner.gameObject.activeInHierarchy)
        {
            Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
            return null;
        }
        var c = new Coroutine { owner = owner };
        c.stack.Push(routine);
        routines.Add(c);
        Resume(c);
        return c;
    }

    static void Resume(Coroutine c)
    {
        if (!routines.Contains(c)) return;   // stopped earlier this frame
        c.waitUntil = null; c.atEndOfFrame = false;
        while (c.stack.Count > 0)
        {
            var top = c.stack.Peek();
            bool more;
            try { more = top.MoveNext(); }
            catch (Exception e) { LogException(c.owner.GetType().Name + " coroutine", e); c.stack.Clear(); break; }
            if (!routines.Contains(c)) return;   // stopped from inside
            if (!more) { c.stack.Pop(); continue; }
            var y = top.Current;
            switch (y)
            {
                case WaitForSeconds w:
                    float until = Time.time + w.seconds;
                    c.waitUntil = () => Time.time >= until - 1e-4f; break;
                case WaitForEndOfFrame _:
                    c.atEndOfFrame = true; break;
                case Coroutine other:
                    c.waitUntil = () => other.done || !routines.Contains(other); break;
                case CustomYieldInstruction cy:
                    c.waitUntil = () => !cy.keepWaiting; break;
                case IEnumerator nested:
                    c.stack.Push(nested); continue;
                default:
                    int frame = Time.frameCount + 1;
                    c.waitUntil = () => Time.frameCount >= frame; break;
            }
            return;
        }
        c.done = true;
        routines.Remove(c);
    }

    // ---- Instantiate: a hierarchy copied with Unity's serialisation rules ----
    internal static Object Clone(Object original, (Vector3 pos, Quaternion rot)? place)
    {
        if (original is Component comp)
        {
            var copyGo = (GameObject)Clone(comp.gameObject, place);
            int index = comp.gameObject.components.IndexOf(comp);
            return copyGo.components[index];
        }
        if (original is not GameObject source)
        {
            var copy = (Object)typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(original, null);
            copy.name = original.name + "(Clone)";
            return copy;
        }
        var map = new Dictionary<object, object>();
        var copies = new List<(Component from, Component to)>();
        GameObject CopyTree(GameObject g, Transform parent)
        {
            var n = new GameObject(g.name, g.transform is RectTransform ? new[] { typeof(RectTransform) } : new Type[0]) { inScene = true, activeSelfValue = false };
            map[g] = n;
            map[g.transform] = n.transform;
            if (parent) n.transform.SetParent(parent, false);
            n.transform.localPosition = g.transform.localPosition;
            n.transform.localRotation = g.transform.localRotation;
            n.transform.localScale = g.transform.localScale;
            foreach (var c in g.components.Skip(1).Where(c => c))
            {
                var nc = (Component)Activator.CreateInstance(c.GetType(), true);
                nc.gameObject = n;
                n.components.Add(nc);
                map[c] = nc;
                copies.Add((c, nc));
            }
            foreach (var child in g.transform.children) CopyTree(child.gameObject, n.transform);
            return n;
        }
        var root = CopyTree(source, null);
        root.name = source.name + "(Clone)";
        foreach (var (from, to) in copies)
        {
            // Every public field is copied, including one marked [NonSerialized], which Unity
            // leaves as the new instance made it on Instantiate.
            for (var t = from.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (Serialized(f, t)) f.SetValue(to, CopyValue(f.GetValue(from), map));
            if (from is Behaviour fb) ((Behaviour)to).enabled = fb.enabled;   // not awake yet: no message
        }
        if (place.HasValue) { root.transform.position = place.Value.pos; root.transform.rotation = place.Value.rot; }
        // Activate the copies as they were, then wake the whole tree at once, like a loaded prefab.
        foreach (var pair in map) if (pair.Key is GameObject from && pair.Value is GameObject to) to.activeSelfValue = from.activeSelfValue;
        if (root.activeInHierarchy) { root.activeSelfValue = false; root.SetActive(true); }
        return root;
    }

    // Unity copies a script's public and [SerializeField] fields; the engine's and plug-ins'
    // own components (the stand-ins) are copied whole.
    static bool Serialized(FieldInfo f, Type declaring) =>
        !f.IsInitOnly && !f.IsLiteral && (f.IsPublic || f.IsDefined(typeof(SerializeField)) || declaring.Assembly.GetName().Name != "Assembly-CSharp");

    static object CopyValue(object v, Dictionary<object, object> map)
    {
        switch (v)
        {
            case null: return null;
            case Object o: return map.TryGetValue(o, out var m) ? m : o;
            case string _: return v;
            case Array a:
                var na = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) na.SetValue(CopyValue(a.GetValue(i), map), i);
                return na;
            case IList l when v.GetType().IsGenericType:
                var nl = (IList)Activator.CreateInstance(v.GetType());
                foreach (var x in l) nl.Add(CopyValue(x, map));
                return nl;
        }
        var type = v.GetType();
        if (type.IsPrimitive || type.IsEnum || !type.IsDefined(typeof(SerializableAttribute), false) || type.IsSubclassOf(typeof(Delegate))) return v;
        var copy = type.IsValueType ? v : Activator.CreateInstance(type, true);
        foreach (var f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            if (!f.IsInitOnly) f.SetValue(copy, CopyValue(f.GetValue(v), map));
        return copy;
    }
}

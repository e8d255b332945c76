// Stand-in for the Unity engine (UnityEngine): the frame loop that calls the scripts' messages,
// coroutines, time, keyboard and mouse input, raycasts, logging and the application. The host
// (the example or a test) builds the scene and calls PlayerLoop.RunFrame once a frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;

        internal override Component Clone()
        {
            MonoBehaviour m = (MonoBehaviour)base.Clone();
            m.awoken = m.started = false;
            return m;
        }

        /// <summary>
        /// Returns nothing here, unlike Unity's StartCoroutine, which returns a Coroutine that
        /// StopCoroutine can take.
        /// </summary>
        public void StartCoroutine(IEnumerator routine) => PlayerLoop.Start(this, routine);

        public static void print(object message) => Debug.Log(message);
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    public abstract class CustomYieldInstruction
    {
        public abstract bool keepWaiting { get; }
    }

    public static class PlayerLoop
    {
        /// <summary>The length of a frame and of a fixed step, in seconds of game time.</summary>
        public const float Step = 0.02f;

        class Routine
        {
            public MonoBehaviour owner;
            public IEnumerator body;
            public double until;
            public int frame;
            public CustomYieldInstruction waitFor;
        }

        static readonly List<Routine> routines = new List<Routine>();
        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
        static GameObject pressed;
        static bool wasPressed;
        internal static double now;

        /// <summary>Host side: empties the scene and sets time and input back to their start.</summary>
        public static void Reset()
        {
            foreach (GameObject go in GameObject.scene.ToList()) Object.Destroy(go);
            routines.Clear();
            now = 0;
            Time.frameCount = 0;
            Time.timeScale = 1;
            Input.Reset();
            TiltFive.Input.Reset();
            TiltFive.Glasses.glassesAvailable = true;
            Application.quitRequested = false;
            pressed = null;
            wasPressed = false;
        }

        /// <summary>One frame: Start, FixedUpdate (unless time stands), mouse messages, Update, coroutines, OnGUI.</summary>
        public static void RunFrame()
        {
            Time.frameCount++;
            // Every frame lasts exactly Step scaled by timeScale; Unity measures deltaTime from
            // the real time the frame took.
            Time.deltaTime = Step * Time.timeScale;
            now += Time.deltaTime;

            List<MonoBehaviour> started;
            while ((started = Behaviours().Where(b => !b.started).ToList()).Count > 0)
                foreach (MonoBehaviour b in started)
                {
                    b.started = true;
                    Send(b, "Start");
                }
            // Runs one FixedUpdate per frame and skips it entirely at timeScale 0; Unity runs it
            // zero or more times a frame to keep pace with Time.fixedDeltaTime.
            if (Time.timeScale > 0) Broadcast("FixedUpdate");
            MouseMessages();
            Broadcast("Update");
            RunRoutines();
            Broadcast("OnGUI");
            Input.EndFrame();
            TiltFive.Input.EndFrame();
        }

        static IEnumerable<MonoBehaviour> Behaviours() =>
            GameObject.scene.Where(g => g.activeInHierarchy).SelectMany(g => g.GetComponents<MonoBehaviour>())
                .Where(b => b.enabled).ToList();

        static void Broadcast(string message)
        {
            foreach (MonoBehaviour b in Behaviours())
                if (b && b.enabled && b.gameObject.activeInHierarchy) Send(b, message);
        }

        static void MouseMessages()
        {
            // The object under the pointer comes from the host, not from a raycast from the camera
            // as in Unity.
            GameObject over = Input.pointedObject;
            Collider collider = over ? over.GetComponent<Collider>() : null;
            if (!collider || !collider.enabled || !over.activeInHierarchy) over = null;
            if (Input.mousePressed && !wasPressed && over)
            {
                pressed = over;
                SendAll(over, "OnMouseDown");
            }
            if (over) SendAll(over, "OnMouseOver");
            if (!Input.mousePressed && wasPressed && pressed)
            {
                Collider c = pressed.GetComponent<Collider>();
                if (c && c.enabled) SendAll(pressed, "OnMouseUp");
                pressed = null;
            }
            wasPressed = Input.mousePressed;
        }

        static void SendAll(GameObject go, string message)
        {
            foreach (MonoBehaviour b in go.GetComponents<MonoBehaviour>()) Send(b, message);
        }

        /// <summary>Awake for every component of the object's tree that is now in the scene and active.</summary>
        internal static void Awake(GameObject root)
        {
            foreach (GameObject go in root.Tree().ToList())
                if (go.activeInHierarchy)
                    foreach (MonoBehaviour b in go.GetComponents<MonoBehaviour>().Where(b => !b.awoken))
                    {
                        b.awoken = true;
                        Send(b, "Awake");
                    }
        }

        static void Send(MonoBehaviour target, string message)
        {
            Type type = target.GetType();
            if (!messages.TryGetValue((type, message), out MethodInfo method))
            {
                for (Type t = type; method == null && t != typeof(MonoBehaviour); t = t.BaseType)
                    method = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic
                        | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                messages[(type, message)] = method;
            }
            if (method == null) return;
            try
            {
                method.Invoke(target, null);
            }
            catch (TargetInvocationException e)
            {
                LogException(e.InnerException);
            }
        }

        static void LogException(Exception e) =>
            Debug.Log("Exception: " + e.GetType().Name + ": " + e.Message + " " + new StackTrace(e).GetFrame(0)?.GetMethod());

        internal static void Start(MonoBehaviour owner, IEnumerator body)
        {
            Routine r = new Routine { owner = owner, body = body };
            routines.Add(r);
            Advance(r);
        }

        static void Advance(Routine r)
        {
            bool more;
            try
            {
                more = r.body.MoveNext();
            }
            catch (Exception e)
            {
                LogException(e);
                more = false;
            }
            if (!more)
            {
                routines.Remove(r);
                return;
            }
            r.frame = Time.frameCount;
            r.waitFor = r.body.Current as CustomYieldInstruction;
            r.until = r.body.Current is WaitForSeconds w ? now + w.seconds - 1e-6 : now;
        }

        static void RunRoutines()
        {
            foreach (Routine r in routines.ToList())
            {
                // Coroutines of an inactive object only wait here and resume when it is active
                // again; in Unity, deactivating the GameObject stops them for good.
                if (!r.owner)
                    routines.Remove(r);
                else if (r.owner.gameObject.activeInHierarchy && Time.frameCount > r.frame && now >= r.until && (r.waitFor == null || !r.waitFor.keepWaiting))
                    Advance(r);
            }
        }
    }

    public static class Time
    {
        static readonly Stopwatch clock = Stopwatch.StartNew();
        public static float time => (float)PlayerLoop.now;
        public static float deltaTime { get; internal set; }
        public static float timeScale { get; set; } = 1;
        public static int frameCount { get; internal set; }
        public static float realtimeSinceStartup => (float)clock.Elapsed.TotalSeconds;
    }

    public enum KeyCode { A, B, D, S, W, X, Y, Escape, Alpha1, Alpha2 }

    public static class Input
    {
        static readonly Presses<KeyCode> keys = new Presses<KeyCode>();

        /// <summary>Host side: where the pointer is, the object under it and whether its button is held.</summary>
        public static Vector3 mousePosition { get; set; }
        public static GameObject pointedObject { get; set; }
        public static bool mousePressed { get; set; }

        public static bool GetKey(KeyCode key) => keys.held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => keys.down.Contains(key);

        /// <summary>Host side: a key goes down or up; GetKeyDown is true in the frame it went down.</summary>
        public static void SetKey(KeyCode key, bool pressed) => keys.Set(key, pressed);

        internal static void EndFrame() => keys.down.Clear();

        internal static void Reset()
        {
            keys.Clear();
            mousePosition = Vector3.zero;
            pointedObject = null;
            mousePressed = false;
        }
    }

    /// <summary>Keys or buttons held, and those that went down in this frame.</summary>
    internal class Presses<T>
    {
        internal readonly HashSet<T> held = new HashSet<T>(), down = new HashSet<T>();

        internal void Set(T key, bool pressed)
        {
            if (pressed && held.Add(key)) down.Add(key);
            if (!pressed) held.Remove(key);
        }

        internal void Clear()
        {
            held.Clear();
            down.Clear();
        }
    }

    public struct LayerMask
    {
        public int value;
        public static implicit operator int(LayerMask mask) => mask.value;
        public static implicit operator LayerMask(int value) => new LayerMask { value = value };
    }

    public struct RaycastHit
    {
        public Collider collider;
        public Vector3 point;
        public float distance;
    }

    public static class Physics
    {
        /// <summary>The nearest enabled collider box on the mask's layers that the ray meets within maxDistance.</summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = default;
            Vector3 d = direction.normalized;
            bool found = false;
            foreach (GameObject go in GameObject.scene.Where(g => g.activeInHierarchy && (layerMask & (1 << g.layer)) != 0))
                foreach (Collider c in go.GetComponents<Collider>().Where(c => c.enabled))
                {
                    // Every collider is treated as an axis-aligned box of its size around the
                    // object's position, ignoring rotation, scale and shape. near starts at 0, so
                    // a ray that starts inside a box hits it at distance 0, which Unity's Raycast
                    // does not report.
                    Vector3 min = go.transform.position - c.size * 0.5f, max = go.transform.position + c.size * 0.5f;
                    float near = 0, far = maxDistance;
                    for (int i = 0; i < 3 && near <= far; i++)
                    {
                        if (Math.Abs(d[i]) < 1e-9f)
                        {
                            if (origin[i] < min[i] || origin[i] > max[i]) far = -1;
                            continue;
                        }
                        float t1 = (min[i] - origin[i]) / d[i], t2 = (max[i] - origin[i]) / d[i];
                        near = Math.Max(near, Math.Min(t1, t2));
                        far = Math.Min(far, Math.Max(t1, t2));
                    }
                    if (near <= far && (!found || near < hitInfo.distance))
                    {
                        found = true;
                        hitInfo = new RaycastHit { collider = c, point = origin + d * near, distance = near };
                    }
                }
            return found;
        }
    }

    public static class Debug
    {
        /// <summary>Host side: where log lines go.</summary>
        public static Action<string> logHandler = Console.WriteLine;

        public static void Log(object message) => logHandler(message == null ? "Null" : message.ToString());
    }

    public enum RuntimePlatform { OSXPlayer, WindowsPlayer, IPhonePlayer, Android, LinuxPlayer, WP8Player }

    public static class Application
    {
        /// <summary>Host side: set by Quit; the host ends the run.</summary>
        public static bool quitRequested;

        /// <summary>
        /// Only raises the flag; Unity's Application.Quit closes the player.
        /// </summary>
        public static void Quit() => quitRequested = true;

        public static RuntimePlatform platform =>
            OperatingSystem.IsWindows() ? RuntimePlatform.WindowsPlayer
            : OperatingSystem.IsMacOS() ? RuntimePlatform.OSXPlayer : RuntimePlatform.LinuxPlayer;
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
    }

    public static class Screen
    {
        public static int sleepTimeout;
    }
}

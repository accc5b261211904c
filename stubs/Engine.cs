// Stand-in for the Unity player (UnityEngine): the player loop, input, physics raycasts against box
// colliders, cameras, logging and JSON. Only the members this project and its example call; the
// Engine class is the host's side, which the example drives.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<GameObject> doomed = new List<GameObject>();
        private static readonly List<Coroutine> routines = new List<Coroutine>();
        private static bool loaded;

        /// <summary>Set by Application.Quit: the player loop ends.</summary>
        public static bool quit;

        public static void Reset()
        {
            objects.Clear();
            doomed.Clear();
            routines.Clear();
            loaded = quit = false;
            Input.mousePosition = Vector3.zero;
            Input.NextFrame();
            XR.Management.XRGeneralSettings.Instance.Manager = new XR.Management.XRManagerSettings();
        }

        /// <summary>Takes a built object out of the scene, as a prefab asset: no messages, not found.</summary>
        public static void Asset(GameObject prefab)
        {
            foreach (Transform t in prefab.transform.Tree()) objects.Remove(t.gameObject);
        }

        /// <summary>Starts the scene: Awake and OnEnable for every active script.</summary>
        public static void Load()
        {
            loaded = true;
            foreach (GameObject g in objects.ToList()) Wake(g, false);
        }

        /// <summary>
        /// One frame with these keys held: Start, Update, then coroutines. Objects destroyed since the
        /// last frame, by scripts or by the host's clicks between frames, are removed first.
        /// </summary>
        public static void Frame(params KeyCode[] held)
        {
            foreach (Transform t in doomed.Distinct().SelectMany(g => g.transform.Tree()).ToList())
            {
                foreach (var b in t.gameObject.components.OfType<MonoBehaviour>().Where(b => b.awoken)) Send(b, "OnDestroy");
                objects.Remove(t.gameObject);
            }
            foreach (GameObject g in doomed) g.transform.parent = null;
            doomed.Clear();
            Input.NextFrame(held);
            var live = objects.Where(g => g.activeInHierarchy)
                .SelectMany(g => g.components.OfType<MonoBehaviour>()).Where(b => b.awoken).ToList();
            foreach (MonoBehaviour b in live.Where(b => !b.started && b.gameObject.activeInHierarchy))
            {
                b.started = true;
                Send(b, "Start");
            }
            foreach (MonoBehaviour b in live.Where(b => b.gameObject.activeInHierarchy)) Send(b, "Update");
            foreach (Coroutine c in routines.ToList()) c.Step();
            routines.RemoveAll(c => c.done);
        }

        internal static void Wake(GameObject g, bool enableAwoken)
        {
            if (!loaded || !objects.Contains(g)) return;
            foreach (MonoBehaviour b in g.components.OfType<MonoBehaviour>().ToList())
            {
                if (!g.activeInHierarchy) return;
                if (b.awoken && !enableAwoken) continue;
                if (!b.awoken)
                {
                    b.awoken = true;
                    Send(b, "Awake");
                }
                if (g.activeInHierarchy) Send(b, "OnEnable");
            }
        }

        internal static void Send(MonoBehaviour b, string message)
        {
            MethodInfo method = b.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes);
            try { method?.Invoke(b, null); }
            catch (TargetInvocationException e) { Debug.LogError(e.InnerException); }
        }

        internal static Coroutine StartCoroutine(IEnumerator routine)
        {
            var c = new Coroutine(routine);
            c.Step();
            if (!c.done) routines.Add(c);
            return c;
        }
    }

    public enum KeyCode
    {
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        RightShift = 303, LeftShift, RightControl, LeftControl,
        Mouse0 = 323, Mouse1, Mouse2
    }

    public static class Input
    {
        private static HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>();
        private static Vector3 lastMouse, mouseDelta;

        /// <summary>The pointer in screen pixels; the host moves it, and the move shows on the next frame.</summary>
        public static Vector3 mousePosition { get; set; }

        internal static void NextFrame(params KeyCode[] keys)
        {
            down = new HashSet<KeyCode>(keys.Except(held));
            held = new HashSet<KeyCode>(keys);
            mouseDelta = mousePosition - lastMouse;
            lastMouse = mousePosition;
        }

        public static bool GetKey(KeyCode key) => held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
        public static bool GetMouseButton(int button) => GetKey(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonDown(int button) => GetKeyDown(KeyCode.Mouse0 + button);

        public static float GetAxis(string axisName) =>
            axisName == "Mouse X" ? mouseDelta.x * 0.1f : axisName == "Mouse Y" ? mouseDelta.y * 0.1f : GetAxisRaw(axisName);

        public static float GetAxisRaw(string axisName) =>
            axisName == "Horizontal" ? Pair(KeyCode.D, KeyCode.A) : axisName == "Vertical" ? Pair(KeyCode.W, KeyCode.S) : 0f;

        private static float Pair(KeyCode positive, KeyCode negative) => (GetKey(positive) ? 1f : 0f) - (GetKey(negative) ? 1f : 0f);

        public static void ResetInputAxes()
        {
            held.Clear();
            down.Clear();
            mouseDelta = Vector3.zero;
        }
    }

    public enum CursorLockMode { None, Locked, Confined }

    public static class Cursor
    {
        public static CursorLockMode lockState;
        public static bool visible = true;
    }

    public static class Time
    {
        /// <summary>
        /// A fixed 0.02 seconds per frame in this stub, unlike Unity, where it is the measured time
        /// of the last frame.
        /// </summary>
        public static float deltaTime => 0.02f;
    }

    public static class Application
    {
        /// <summary>
        /// The system temp folder in this stub, unlike Unity, which gives a folder kept per
        /// application.
        /// </summary>
        public static string persistentDataPath => Path.GetTempPath();
        /// <summary>
        /// Only sets Engine.quit in this stub, which ends Player.Run. Unity closes the player
        /// instead.
        /// </summary>
        public static void Quit() => Engine.quit = true;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);
        public static void LogError(object message) => Console.WriteLine("Error: " + message);
    }

    public static class JsonUtility
    {
        private static JsonSerializerOptions Options(bool pretty) =>
            new JsonSerializerOptions { IncludeFields = true, IgnoreReadOnlyProperties = true, WriteIndented = pretty };

        public static string ToJson(object obj, bool prettyPrint) => JsonSerializer.Serialize(obj, obj.GetType(), Options(prettyPrint));
        public static T FromJson<T>(string json) => JsonSerializer.Deserialize<T>(json, Options(false));
    }

    public struct LayerMask
    {
        public int value;
        public static implicit operator int(LayerMask mask) => mask.value;
        public static implicit operator LayerMask(int value) => new LayerMask { value = value };
    }

    public struct Ray
    {
        public Vector3 origin, direction;
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
        public Vector3 GetPoint(float distance) => origin + direction * distance;
    }

    public struct RaycastHit
    {
        public Vector3 point;
        public float distance;
        public Collider collider;
    }

    public static class Physics
    {
        public static bool queriesHitBackfaces;

        /// <summary>The nearest active collider on the mask along the ray, within maxDistance.</summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = default;
            foreach (Collider c in Object.FindObjectsOfType<Collider>(false).Where(c => (layerMask & (1 << c.gameObject.layer)) != 0))
            {
                // Slab test on axis-aligned bounds. A ray starting inside a box hits it at
                // distance 0 here, unlike Unity, whose raycasts miss colliders they start inside.
                float near = 0, far = maxDistance;
                Bounds b = c.bounds;
                for (int i = 0; i < 3 && near <= far; i++)
                {
                    float t1 = (b.min[i] - ray.origin[i]) / ray.direction[i], t2 = (b.max[i] - ray.origin[i]) / ray.direction[i];
                    if (float.IsNaN(t1) || float.IsNaN(t2)) continue;
                    near = Math.Max(near, Math.Min(t1, t2));
                    far = Math.Min(far, Math.Max(t1, t2));
                }
                if (near <= far && (hitInfo.collider == null || near < hitInfo.distance))
                    hitInfo = new RaycastHit { point = ray.GetPoint(near), distance = near, collider = c };
            }
            return hitInfo.collider != null;
        }
    }

    public class Collider : Component
    {
        public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;
        /// <summary>
        /// Ignores the transform's rotation and scale in this stub, unlike Unity, where a
        /// BoxCollider's world bounds include both.
        /// </summary>
        public override Bounds bounds => new Bounds(transform.position + center, size);
    }

    public class Renderer : Component
    {
        /// <summary>
        /// A plain field that stays zero in this stub, unlike Unity, which computes renderer bounds
        /// from the mesh and transform.
        /// </summary>
        public Bounds bounds;
    }

    public class Canvas : Component { }

    public class Camera : Component
    {
        public float fieldOfView = 60f;
        public int pixelWidth = 1280, pixelHeight = 720;

        /// <summary>A perspective ray from the camera through a screen pixel (origin bottom left).</summary>
        public Ray ScreenPointToRay(Vector3 pos)
        {
            float tan = (float)Math.Tan(fieldOfView * Math.PI / 360);
            var dir = new Vector3((2 * pos.x / pixelWidth - 1) * tan * pixelWidth / pixelHeight, (2 * pos.y / pixelHeight - 1) * tan, 1);
            // Starts at the camera position with a fixed 1280 x 720 screen in this stub. Unity's
            // perspective ray starts on the near clip plane and uses the real screen size.
            return new Ray(transform.position, transform.rotation * dir);
        }
    }
}

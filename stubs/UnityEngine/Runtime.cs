// Stand-in for the Unity player loop, which the host drives: the scenes and prefabs that the host
// registers, the frames (Awake, Start, Update, coroutines) and the box-collider physics events.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Runtime
    {
        /// <summary>The PlayerPrefs file.</summary>
        public static string PrefsFile = "prefs.txt";

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<(string name, Action build)> scenes = new List<(string, Action)>();
        internal static int activeScene = -1, pendingScene = -1;
        private static readonly Dictionary<string, Func<GameObject>> recipes = new Dictionary<string, Func<GameObject>>();
        private static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
        private static readonly List<Routine> routines = new List<Routine>();
        private static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        private static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();
        private static Dictionary<Collider, Vector3> lastPositions = new Dictionary<Collider, Vector3>();
        private static int frameCount;

        private class Routine
        {
            public IEnumerator body;
            public float resumeAt;
            public int resumeFrame;
        }

        public static int FrameRate => Application.targetFrameRate > 0 ? Application.targetFrameRate : 60;

        /// <summary>Registers the next scene index under a name; build makes its objects.</summary>
        public static void AddScene(string name, Action build) => scenes.Add((name, build));

        /// <summary>Registers a prefab for Resources.Load; build makes it once, outside any scene.</summary>
        public static void AddPrefab(string path, Func<GameObject> build) => recipes[path] = build;

        internal static Object LoadPrefab(string path)
        {
            if (!prefabs.TryGetValue(path, out var prefab) && recipes.TryGetValue(path, out var build))
            {
                int count = objects.Count;
                prefabs[path] = prefab = build();
                objects.RemoveRange(count, objects.Count - count);
            }
            return prefab;
        }

        /// <summary>
        /// One frame: a scene asked for is loaded first, then every newly active behaviour gets Awake
        /// and Start, every active one Update, the coroutines that are due go on, and the colliders
        /// that started to overlap get their events.
        /// </summary>
        public static void Frame()
        {
            if (pendingScene >= 0)
            {
                objects.Clear();
                routines.Clear();
                touching.Clear();
                lastPositions.Clear();
                activeScene = pendingScene;
                pendingScene = -1;
                scenes[activeScene].build();
            }
            frameCount++;
            // deltaTime here is a fixed timeScale / FrameRate, 1/60 s at the default rate, whereas
            // Unity measures each frame's real duration.
            Time.deltaTime = Time.timeScale / FrameRate;
            Time.time += Time.deltaTime;
            // Unity calls Awake as an object is created or its scene loads, but here Awake waits
            // for the next Frame, just before Start. The loop repeats, so objects made during
            // Awake or Start also start in this frame.
            while (Behaviours().Where(b => !b.started).ToList() is var fresh && fresh.Count > 0)
            {
                foreach (var behaviour in fresh.Where(b => !b.awoken))
                {
                    behaviour.awoken = true;
                    Call(behaviour, "Awake");
                }
                foreach (var behaviour in fresh)
                {
                    behaviour.started = true;
                    Call(behaviour, "Start");
                }
            }
            foreach (var behaviour in Behaviours().ToList())
            {
                Call(behaviour, "Update");
            }
            foreach (var routine in routines.ToList())
            {
                if (routines.Contains(routine) && frameCount >= routine.resumeFrame && Time.time >= routine.resumeAt && !Step(routine))
                {
                    routines.Remove(routine);
                }
            }
            // Collision and trigger events are sent after Update and coroutines, whereas Unity
            // runs its physics step and these callbacks before Update.
            Physics();
        }

        private static IEnumerable<MonoBehaviour> Behaviours() =>
            objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<MonoBehaviour>());

        internal static void StartCoroutine(IEnumerator body)
        {
            var routine = new Routine { body = body };
            if (Step(routine))
            {
                routines.Add(routine);
            }
        }

        /// <summary>Runs a coroutine to its next yield; false once it has ended.</summary>
        private static bool Step(Routine routine)
        {
            try
            {
                if (!routine.body.MoveNext())
                {
                    return false;
                }
            }
            catch (Exception exception)
            {
                Debug.Log(exception);
                return false;
            }
            routine.resumeFrame = frameCount + 1;
            routine.resumeAt = Time.time + (routine.body.Current is WaitForSeconds wait ? wait.seconds : 0f);
            return true;
        }

        private static void Call(MonoBehaviour behaviour, string name, params object[] args)
        {
            var key = (behaviour.GetType(), name);
            if (!methods.TryGetValue(key, out var method))
            {
                methods[key] = method = key.Item1.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            }
            try
            {
                method?.Invoke(behaviour, args);
            }
            catch (TargetInvocationException exception)
            {
                Debug.Log(exception.InnerException);
            }
        }

        /// <summary>
        /// Colliders of different cars that start to overlap: OnTriggerEnter where either is a
        /// trigger, else OnCollisionEnter with the velocities from their last frame's movement.
        /// </summary>
        private static void Physics()
        {
            var colliders = objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<Collider>()).ToList();
            var positions = colliders.ToDictionary(c => c, c => c.transform.position);
            Vector3 Velocity(Collider c) => lastPositions.TryGetValue(c, out var last) && Time.deltaTime > 0f ? (positions[c] - last) / Time.deltaTime : Vector3.zero;
            var now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < colliders.Count; i++)
            {
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Collider a = colliders[i], b = colliders[j];
                    if (Root(a.transform) == Root(b.transform) || !Overlap(a, b))
                    {
                        continue;
                    }
                    now.Add((a, b));
                    if (touching.Contains((a, b)))
                    {
                        continue;
                    }
                    // Only the Enter events are sent, and no Rigidbody is required. Unity also
                    // sends Stay and Exit events and needs a Rigidbody on one side.
                    if (a.isTrigger || b.isTrigger)
                    {
                        Send(a.gameObject, "OnTriggerEnter", b);
                        Send(b.gameObject, "OnTriggerEnter", a);
                    }
                    else
                    {
                        Send(a.gameObject, "OnCollisionEnter", new Collision { relativeVelocity = Velocity(a) - Velocity(b) });
                        Send(b.gameObject, "OnCollisionEnter", new Collision { relativeVelocity = Velocity(b) - Velocity(a) });
                    }
                }
            }
            touching = now;
            lastPositions = positions;
        }

        private static Transform Root(Transform transform) => transform.parent == null ? transform : Root(transform.parent);

        /// <summary>
        /// Each collider is treated as an unrotated box the size of its localScale, centred on its
        /// position, unlike Unity colliders, which have their own shape and size.
        /// </summary>
        private static bool Overlap(Collider a, Collider b)
        {
            Vector3 pa = a.transform.position, pb = b.transform.position, sa = a.transform.localScale, sb = b.transform.localScale;
            return Mathf.Abs(pa.x - pb.x) * 2f < sa.x + sb.x && Mathf.Abs(pa.y - pb.y) * 2f < sa.y + sb.y && Mathf.Abs(pa.z - pb.z) * 2f < sa.z + sb.z;
        }

        private static void Send(GameObject target, string name, object arg)
        {
            foreach (var behaviour in target.components.OfType<MonoBehaviour>().ToList())
            {
                Call(behaviour, name, arg);
            }
        }
    }
}

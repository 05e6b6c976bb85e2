/*
 * The engine stand-in's own frame loop and host calls (not Unity API): the start program and the
 * tests use it to register scene builders, load scenes, step frames on a simulated clock, touch a
 * world point, click a button by path, and pause or resume the app. Per frame, as in Unity: pending
 * Start calls, Update, coroutines, tweens, then deferred Destroy (OnDestroy) and a requested scene load.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class StandIn
    {
        public static float FrameTime = 1f / 60f;

        static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        static readonly List<GameObject> roots = new List<GameObject>();
        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<Object> destroyQueue = new List<Object>();
        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
        static int building;
        static string sceneToLoad;

        internal static double time;
        internal static int frameCount;
        internal static bool mouseHeld;
        internal static Vector3 mousePosition;

        public static string ActiveScene { get; private set; }

        public static void RegisterScene(string name, Action builder)
        {
            builders[name] = builder;
        }

        /// <summary> Destroys every object and clears the clock, coroutines and tweens. </summary>
        public static void Reset()
        {
            foreach (GameObject go in roots.ToList())
            {
                DestroyNow(go);
            }
            roots.Clear();
            behaviours.Clear();
            coroutines.Clear();
            destroyQueue.Clear();
            DG.Tweening.DOTween.KillAll();
            SRDebugger.Settings.Reset();
            sceneToLoad = null;
            ActiveScene = null;
            time = 0;
            frameCount = 0;
            mouseHeld = false;
            building = 0;
        }

        /// <summary> Loads a scene at once, as the player does for the first scene. </summary>
        public static void LoadScene(string name)
        {
            if (!builders.TryGetValue(name, out Action builder))
            {
                throw new ArgumentException("Scene '" + name + "' couldn't be loaded because it has not been registered");
            }
            foreach (GameObject go in roots.Where(g => !g.dontDestroyOnLoad).ToList())
            {
                DestroyNow(go);
            }
            ActiveScene = name;
            var before = new HashSet<GameObject>(roots);
            building++;
            try
            {
                builder();
            }
            finally
            {
                building--;
            }
            foreach (GameObject go in roots.Where(g => !before.Contains(g)).ToList())
            {
                AwakeTree(go);
            }
            RunStarts();
        }

        internal static void RequestScene(string name)
        {
            sceneToLoad = name;
        }

        public static void Step()
        {
            frameCount++;
            time += FrameTime;
            RunStarts();
            // Only Update is sent each frame, while Unity also sends FixedUpdate and LateUpdate.
            foreach (MonoBehaviour b in behaviours.ToList())
            {
                if (b.started && !b.destroyed && b.isActiveAndEnabled)
                {
                    Send(b, "Update");
                }
            }
            foreach (Coroutine c in coroutines.ToList())
            {
                if (!c.done && c.ready())
                {
                    Advance(c);
                }
            }
            coroutines.RemoveAll(c => c.done);
            DG.Tweening.DOTween.Tick(FrameTime);
            foreach (Object o in destroyQueue.ToList())
            {
                if (o is GameObject go)
                {
                    DestroyNow(go);
                }
                else if (o is Component c && !c.destroyed)
                {
                    // A destroyed component gets no OnDisable or OnDestroy here, while Unity calls
                    // OnDestroy on a behaviour that has awoken.
                    c.destroyed = true;
                    c.gameObject.components.Remove(c);
                    StopCoroutines(r => r.owner == c);
                }
            }
            destroyQueue.Clear();
            if (sceneToLoad != null)
            {
                string name = sceneToLoad;
                sceneToLoad = null;
                LoadScene(name);
            }
        }

        /// <summary> Steps frames until the simulated clock has moved on by the given seconds. </summary>
        public static void Run(float seconds)
        {
            double end = time + seconds - FrameTime / 2.0;
            while (time < end)
            {
                Step();
            }
        }

        /// <summary> A touch held for one frame: OnMouseDown to the nearest collider hit, the button down for Update. </summary>
        public static void Touch(Vector3 worldPoint)
        {
            mousePosition = worldPoint;
            mouseHeld = true;
            RaycastHit hit = Physics.RaycastAll(worldPoint, Vector3.forward).FirstOrDefault();
            // Only OnMouseDown is sent, so OnMouseUp, OnMouseDrag and OnMouseUpAsButton never
            // arrive, unlike in Unity.
            if (hit.collider != null)
            {
                foreach (MonoBehaviour b in hit.collider.gameObject.components.OfType<MonoBehaviour>().ToList())
                {
                    if (b.isActiveAndEnabled)
                    {
                        Send(b, "OnMouseDown");
                    }
                }
            }
            try
            {
                Step();
            }
            finally
            {
                mouseHeld = false;
            }
        }

        /// <summary> Presses the button of the active object at the path; false when there is none. </summary>
        public static bool Click(string path)
        {
            GameObject go = Find(path);
            var button = go == null ? null : go.GetComponent<UI.Button>();
            if (button == null || !button.isActiveAndEnabled)
            {
                return false;
            }
            button.onClick.Invoke();
            return true;
        }

        /// <summary>
        /// An object by path from a root, "Canvas/Shop/Button"; "Name#2" takes the third child of
        /// that name. Inactive objects are found too.
        /// </summary>
        public static GameObject Find(string path)
        {
            IEnumerable<Transform> level = roots.Select(r => r.transform);
            Transform found = null;
            foreach (string part in path.Split('/'))
            {
                string n = part;
                int index = 0;
                int hash = part.LastIndexOf('#');
                if (hash > 0 && int.TryParse(part.Substring(hash + 1), out index))
                {
                    n = part.Substring(0, hash);
                }
                found = level.Where(t => t.name == n).Skip(index).FirstOrDefault();
                if (found == null)
                {
                    return null;
                }
                level = found.children;
            }
            return found.gameObject;
        }

        /// <summary> The app goes to the background (true) or comes back (false). </summary>
        public static void SetPaused(bool paused)
        {
            foreach (MonoBehaviour b in behaviours.ToList())
            {
                if (!b.destroyed && b.isActiveAndEnabled)
                {
                    Send(b, "OnApplicationPause", paused);
                }
            }
        }

        /// <summary> Makes an object a prefab: an asset outside the scene that Instantiate copies. </summary>
        public static GameObject Prefab(GameObject go)
        {
            if (go.transform.parent != null)
            {
                go.transform.SetParent(null, false);
            }
            RemoveRoot(go);
            MarkAsset(go);
            return go;
        }

        public static IEnumerable<GameObject> Roots
        {
            get { return roots.ToList(); }
        }

        internal static IEnumerable<GameObject> AllGameObjects()
        {
            return roots.ToList().SelectMany(r => r.Descendants()).Where(g => !g.destroyed);
        }

        internal static void AddRoot(GameObject go)
        {
            if (!roots.Contains(go))
            {
                roots.Add(go);
            }
        }

        internal static void RemoveRoot(GameObject go)
        {
            roots.Remove(go);
        }

        internal static void MarkAsset(GameObject go)
        {
            foreach (GameObject g in go.Descendants())
            {
                g.isAsset = true;
                RemoveRoot(g);
                behaviours.RemoveAll(b => b.gameObject == g);
            }
        }

        internal static void OnComponentAdded(Component c)
        {
            if (c.gameObject.isAsset || !(c is MonoBehaviour b))
            {
                return;
            }
            behaviours.Add(b);
            if (building == 0 && c.gameObject.activeInHierarchy)
            {
                Awake(b);
            }
        }

        internal static void OnActivated(GameObject go)
        {
            if (building == 0 && !go.isAsset)
            {
                AwakeTree(go);
            }
        }

        internal static void OnDeactivated(GameObject go)
        {
            var tree = new HashSet<GameObject>(go.Descendants());
            // Deactivation here only stops coroutines, while Unity also sends OnDisable to each
            // enabled behaviour in the tree.
            StopCoroutines(c => tree.Contains(c.owner.gameObject));
        }

        static void AwakeTree(GameObject go)
        {
            foreach (GameObject g in go.Descendants().Where(g => g.activeInHierarchy))
            {
                foreach (MonoBehaviour b in g.components.OfType<MonoBehaviour>().ToList())
                {
                    if (!b.awoken)
                    {
                        Awake(b);
                    }
                }
            }
        }

        static void Awake(MonoBehaviour b)
        {
            // No OnEnable follows Awake here, also when an object is activated later, while Unity
            // sends OnEnable after Awake to enabled behaviours.
            b.awoken = true;
            Send(b, "Awake");
        }

        static void RunStarts()
        {
            foreach (MonoBehaviour b in behaviours.ToList())
            {
                if (b.awoken && !b.started && !b.destroyed && b.isActiveAndEnabled)
                {
                    b.started = true;
                    if (Send(b, "Start") is IEnumerator routine)
                    {
                        b.StartCoroutine(routine);
                    }
                }
            }
        }

        internal static void QueueDestroy(Object o)
        {
            if (!destroyQueue.Contains(o))
            {
                destroyQueue.Add(o);
            }
        }

        static void DestroyNow(GameObject go)
        {
            if (go.destroyed)
            {
                return;
            }
            var tree = go.Descendants().ToList();
            if (go.transform.parent != null)
            {
                go.transform.parent.children.Remove(go.transform);
            }
            RemoveRoot(go);
            foreach (MonoBehaviour b in tree.SelectMany(g => g.components).OfType<MonoBehaviour>().Where(b => b.awoken).ToList())
            {
                // OnDestroy is sent without OnDisable first, while Unity calls OnDisable on
                // active, enabled behaviours before their OnDestroy.
                Send(b, "OnDestroy");
            }
            foreach (GameObject g in tree)
            {
                g.destroyed = true;
                foreach (Component c in g.components)
                {
                    c.destroyed = true;
                }
            }
            behaviours.RemoveAll(b => b.destroyed);
            StopCoroutines(c => c.owner.destroyed);
        }

        internal static void StopCoroutines(Func<Coroutine, bool> which)
        {
            foreach (Coroutine c in coroutines.Where(which))
            {
                c.done = true;
            }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var c = new Coroutine { owner = owner };
            c.stack.Push(routine);
            Advance(c);
            if (!c.done)
            {
                coroutines.Add(c);
            }
            return c;
        }

        // Runs a coroutine to its next yield; an exception ends only this coroutine and is logged.
        static void Advance(Coroutine c)
        {
            while (!c.done)
            {
                IEnumerator top = c.stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    c.done = true;
                    return;
                }
                if (!moved)
                {
                    c.stack.Pop();
                    c.done = c.stack.Count == 0;
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator nested)
                {
                    c.stack.Push(nested);
                    continue;
                }
                c.ready = Until(y);
                return;
            }
        }

        static Func<bool> Until(object y)
        {
            int frame = frameCount;
            switch (y)
            {
                case WaitForSeconds w:
                    double due = time + w.seconds;
                    return () => time >= due - 1e-6;
                case WaitForSecondsRealtime r:
                    // The simulated clock is the only clock: real time runs as game time does.
                    return Until(new WaitForSeconds(r.seconds));
                case Coroutine other:
                    return () => other.done;
                case AsyncOperation op:
                    return () => op.isDone && frameCount > frame;
                default:
                    return () => frameCount > frame;
            }
        }

        // Calls a Unity message method (private or public) if the behaviour's class has one.
        internal static object Send(MonoBehaviour b, string message, params object[] args)
        {
            Type type = b.GetType();
            if (!messages.TryGetValue((type, message), out MethodInfo m))
            {
                for (Type t = type; m == null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(x => x.Name == message && x.GetParameters().Length == args.Length);
                }
                messages[(type, message)] = m;
            }
            if (m == null)
            {
                return null;
            }
            try
            {
                return m.Invoke(b, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
                return null;
            }
        }
    }
}

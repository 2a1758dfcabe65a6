// Stand-in for the engine's player: it keeps the live objects, runs the frame loop (Start,
// Update, coroutines, OnGUI, end of frame, destroys and scene loads) in real time, and is the
// console host that reads a person's or a script's commands between frames (Console.cs).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

namespace UnityEngine
{
    public static partial class Player
    {
        private static readonly List<GameObject> roots = new List<GameObject>();
        private static readonly List<Coroutine> coroutines = new List<Coroutine>();
        private static readonly List<Object> destroyQueue = new List<Object>();
        private static readonly Dictionary<string, Func<GameObject>> scenes = new Dictionary<string, Func<GameObject>>();
        internal static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>(StringComparer.OrdinalIgnoreCase);
        private static List<GameObject> building;
        private static string pendingScene;
        internal static string activeScene = string.Empty;
        internal static long frame;
        internal static readonly Stopwatch clock = Stopwatch.StartNew();
        internal static float lastFrameTime;
        internal static bool quitRequested;

        /// <summary>What the stand-ins recorded of the outside calls, as "source: text".</summary>
        public static readonly List<string> Events = new List<string>();
        /// <summary>Exceptions thrown by the game's scripts, which the engine logs and survives.</summary>
        public static readonly List<Exception> Errors = new List<Exception>();
        /// <summary>Where Report prints; the console player points it at its output.</summary>
        public static TextWriter Out = TextWriter.Null;

        public static void Report(string source, string text)
        {
            lock (Events)
            {
                Events.Add(source + ": " + text);
                Out.WriteLine("[" + source + "] " + text);
                Out.Flush();
            }
        }

        internal static void Exception(Exception e, string where)
        {
            lock (Events)
            {
                Errors.Add(e);
            }
            Console.Error.WriteLine("[exception in " + where + "] " + e);
        }

        public static void RegisterScene(string name, Func<GameObject> builder)
        {
            scenes[name] = builder;
        }

        /// <summary>A prefab template under a Resources path, which Resources.Load returns.</summary>
        public static GameObject RegisterPrefab(string path, Func<GameObject> builder)
        {
            GameObject prefab = GameObject.CreatePrefab(path.Substring(path.LastIndexOf('/') + 1), builder);
            prefabs[path] = prefab;
            return prefab;
        }

        public static string ActiveScene { get { return activeScene; } }

        internal static void Register(GameObject go)
        {
            go.live = true;
            roots.Add(go);
            building?.Add(go);
        }

        internal static void ParentChanged(GameObject go)
        {
            if (!go.live)
            {
                return;
            }
            roots.Remove(go);
            if (go.transform.parent == null)
            {
                roots.Add(go);
            }
        }

        /// <summary>Every live object, parents before children, in sibling order.</summary>
        public static List<GameObject> AllObjects()
        {
            List<GameObject> result = new List<GameObject>();
            foreach (GameObject root in roots.ToArray())
            {
                Walk(root.transform, result);
            }
            return result;
        }

        private static void Walk(Transform t, List<GameObject> result)
        {
            if (t.gameObject.destroyed)
            {
                return;
            }
            result.Add(t.gameObject);
            foreach (Transform child in t.children.ToArray())
            {
                Walk(child, result);
            }
        }

        /// <summary>Runs a scene or prefab builder: Awake and OnEnable wait until it has set every
        /// field, then run for what is active, as when the engine loads a scene file.</summary>
        internal static GameObject Build(Func<GameObject> builder, string name)
        {
            List<GameObject> outer = building;
            List<GameObject> created = new List<GameObject>();
            building = created;
            GameObject root;
            try
            {
                root = builder();
                if (name != null)
                {
                    root.name = name;
                }
            }
            finally
            {
                building = outer;
            }
            outer?.AddRange(created);
            if (outer == null)
            {
                foreach (GameObject go in created)
                {
                    if (go.transform.parent == null)
                    {
                        ActiveChanged(go, true);
                    }
                }
            }
            return root;
        }

        internal static void ComponentAdded(Component component)
        {
            if (building == null && component is MonoBehaviour mono && component.gameObject.live && component.gameObject.activeInHierarchy)
            {
                mono.awoken = true;
                mono.Call("Awake");
                if (mono.enabled && !mono.destroyed)
                {
                    mono.Call("OnEnable");
                }
            }
        }

        /// <summary>Awake on first activation, then OnEnable or OnDisable down the hierarchy.</summary>
        internal static void ActiveChanged(GameObject go, bool active)
        {
            if (building != null || !go.live)
            {
                return;
            }
            foreach (GameObject each in Subtree(go))
            {
                if (active && !each.activeInHierarchy)
                {
                    continue;
                }
                foreach (Component c in each.components.ToArray())
                {
                    if (!(c is MonoBehaviour mono) || !mono.enabled)
                    {
                        continue;
                    }
                    if (active)
                    {
                        if (!mono.awoken)
                        {
                            mono.awoken = true;
                            mono.Call("Awake");
                        }
                        if (mono.enabled && each.activeInHierarchy)
                        {
                            mono.Call("OnEnable");
                        }
                    }
                    else if (mono.awoken)
                    {
                        mono.Call("OnDisable");
                        coroutines.RemoveAll(co => co.owner == mono);
                    }
                }
            }
        }

        private static List<GameObject> Subtree(GameObject go)
        {
            List<GameObject> result = new List<GameObject>();
            Walk(go.transform, result);
            return result;
        }

        internal static void StartCoroutine(Coroutine coroutine)
        {
            coroutines.Add(coroutine);
            Step(coroutine);
        }

        /// <summary>Runs a coroutine until it yields something that has to wait.</summary>
        private static void Step(Coroutine co)
        {
            while (co.stack.Count > 0)
            {
                IEnumerator top = co.stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Exception(e, co.owner.GetType().Name + " coroutine");
                    co.stack.Clear();
                    break;
                }
                if (!more)
                {
                    co.stack.Pop();
                    continue;
                }
                object yielded = top.Current;
                if (yielded is IEnumerator nested)
                {
                    co.stack.Push(nested);
                    continue;
                }
                co.waitingOn = yielded;
                co.resumeFrame = frame + 1;
                if (yielded is WaitForSeconds wait)
                {
                    wait.resumeAt = Time.time + wait.seconds;
                }
                return;
            }
            co.done = true;
            coroutines.Remove(co);
        }

        private static bool Ready(Coroutine co, bool endOfFrame)
        {
            object waiting = co.waitingOn;
            if (waiting is WaitForEndOfFrame)
            {
                return endOfFrame;
            }
            if (endOfFrame || frame < co.resumeFrame)
            {
                return false;
            }
            if (waiting is WaitForSeconds wait)
            {
                return Time.time >= wait.resumeAt;
            }
            if (waiting is Coroutine other)
            {
                return other.done;
            }
            if (waiting is CustomYieldInstruction custom)
            {
                return !custom.keepWaiting;
            }
            return true;
        }

        private static void RunCoroutines(bool endOfFrame)
        {
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (co.owner.destroyed || !co.owner.gameObject.activeInHierarchy)
                {
                    coroutines.Remove(co);
                }
                else if (!co.done && Ready(co, endOfFrame))
                {
                    Step(co);
                }
            }
        }

        internal static void QueueDestroy(Object obj)
        {
            if (!destroyQueue.Contains(obj))
            {
                destroyQueue.Add(obj);
            }
        }

        private static void DestroyNow(Object obj)
        {
            if (obj.destroyed)
            {
                return;
            }
            if (obj is GameObject go)
            {
                List<GameObject> all = Subtree(go);
                if (go.activeInHierarchy)
                {
                    ActiveChanged(go, false);
                }
                foreach (GameObject each in all)
                {
                    foreach (Component c in each.components)
                    {
                        if (c is MonoBehaviour mono && mono.awoken)
                        {
                            mono.Call("OnDestroy");
                        }
                        c.destroyed = true;
                    }
                    each.destroyed = true;
                }
                go.transform.parent?.children.Remove(go.transform);
                roots.Remove(go);
            }
            else if (obj is Component component)
            {
                if (component is MonoBehaviour mono && mono.awoken)
                {
                    if (mono.enabled && component.gameObject.activeInHierarchy)
                    {
                        mono.Call("OnDisable");
                    }
                    mono.Call("OnDestroy");
                }
                component.gameObject.components.Remove(component);
                component.destroyed = true;
            }
            else
            {
                obj.destroyed = true;
            }
        }

        internal static void LoadScene(string name)
        {
            // Unity logs an error for a scene missing from the build and carries on; this stub
            // throws ArgumentException at the call, and the current scene stays.
            if (!scenes.ContainsKey(name))
            {
                throw new ArgumentException("Scene '" + name + "' is not registered in the build.");
            }
            pendingScene = name;
        }

        private static void OpenScene(string name)
        {
            foreach (GameObject root in roots.ToArray())
            {
                if (!root.keepOnLoad && (root.hideFlags & HideFlags.DontSave) != HideFlags.DontSave)
                {
                    DestroyNow(root);
                }
            }
            activeScene = name;
            Build(scenes[name], null);
            Report("scene", name);
        }

        /// <summary>Opens the first scene; the frame loop then runs it.</summary>
        public static void Start(string scene)
        {
            quitRequested = false;
            OpenScene(scene);
        }

        /// <summary>Destroys every object, kept ones included, as a fresh start of the program.</summary>
        public static void Reset()
        {
            foreach (GameObject root in roots.ToArray())
            {
                DestroyNow(root);
            }
            destroyQueue.Clear();
            coroutines.Clear();
            pendingScene = null;
            Input.Clear();
        }

        /// <summary>One frame: Start, Update, coroutines, OnGUI, end of frame, destroys, scene load.</summary>
        public static void Frame()
        {
            frame++;
            Time.deltaTime = Time.time - lastFrameTime;
            lastFrameTime = Time.time;
            List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
            foreach (GameObject go in AllObjects())
            {
                if (go.activeInHierarchy)
                {
                    foreach (Component c in go.components.ToArray())
                    {
                        if (c is MonoBehaviour mono && mono.awoken)
                        {
                            behaviours.Add(mono);
                        }
                    }
                }
            }
            foreach (MonoBehaviour mono in behaviours)
            {
                if (!mono.started && mono.isActiveAndEnabled && !mono.destroyed)
                {
                    mono.started = true;
                    mono.Call("Start");
                }
            }
            // Unity calls OnGUI several times a frame, once for each GUI event such as layout and
            // repaint; this loop calls it once, after Update and after the coroutines that resume
            // after Update.
            foreach (string method in new[] { "Update", "OnGUI" })
            {
                foreach (MonoBehaviour mono in behaviours)
                {
                    if (mono.started && mono.isActiveAndEnabled && !mono.destroyed)
                    {
                        mono.Call(method);
                    }
                }
                if (method == "Update")
                {
                    RunCoroutines(false);
                }
            }
            RunCoroutines(true);
            Input.Clear();
            while (destroyQueue.Count > 0)
            {
                Object obj = destroyQueue[0];
                destroyQueue.RemoveAt(0);
                DestroyNow(obj);
            }
            if (pendingScene != null)
            {
                string scene = pendingScene;
                pendingScene = null;
                OpenScene(scene);
            }
        }

        /// <summary>Runs frames in real time, about sixty a second, for the given seconds.</summary>
        public static void Wait(float seconds)
        {
            float end = Time.time + seconds;
            do
            {
                Frame();
                System.Threading.Thread.Sleep(15);
            }
            while (Time.time < end && !quitRequested);
        }
    }
}

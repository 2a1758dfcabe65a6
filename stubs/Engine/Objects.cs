// Stand-in for the engine's object model (UnityEngine): objects, game objects, components,
// transforms and behaviours, with the lifecycle the game's scripts rely on. The frame loop that
// drives it is in Player.cs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public enum HideFlags { None = 0, HideInHierarchy = 1, DontSave = 52, HideAndDontSave = 61 }

    public class Object
    {
        private static int nextId;
        private readonly int instanceId = System.Threading.Interlocked.Increment(ref nextId);
        internal bool destroyed;

        public virtual string name { get; set; }
        public HideFlags hideFlags { get; set; }

        public int GetInstanceID()
        {
            return instanceId;
        }

        /// <summary>As in the engine, a destroyed object compares equal to null.</summary>
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = (object)a == null || a.destroyed;
            bool bNull = (object)b == null || b.destroyed;
            if (aNull || bNull)
            {
                return aNull && bNull;
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public static implicit operator bool(Object o)
        {
            return o != null;
        }

        public override bool Equals(object other)
        {
            return other is Object && this == (Object)other;
        }

        public override int GetHashCode()
        {
            return instanceId;
        }

        public override string ToString()
        {
            // Unity's ToString gives the name followed by the type in parentheses; this stub
            // returns the name alone.
            return name;
        }

        /// <summary>Takes effect at the end of the frame.</summary>
        public static void Destroy(Object obj)
        {
            if ((object)obj != null)
            {
                Player.QueueDestroy(obj);
            }
        }

        public static void DontDestroyOnLoad(Object obj)
        {
            GameObject go = obj as GameObject ?? (obj as Component)?.gameObject;
            if (go != null)
            {
                // Unity applies DontDestroyOnLoad only to a root object and warns on a child,
                // which it leaves to be unloaded; this stub instead marks the root of whatever
                // hierarchy the object is in, so that whole tree survives scene loads.
                go.transform.root.gameObject.keepOnLoad = true;
            }
        }

        /// <summary>Prefabs are templates: their builder makes a fresh copy, then Awake runs.</summary>
        public static Object Instantiate(Object original)
        {
            GameObject prefab = original as GameObject;
            if (prefab == null || prefab.prefabBuilder == null)
            {
                // Unity can clone any object, a game object already in the scene included; this
                // stub copies only templates made by GameObject.CreatePrefab and throws
                // ArgumentException for anything else.
                throw new ArgumentException("Only registered prefabs can be instantiated here: " + original);
            }
            return Player.Build(prefab.prefabBuilder, prefab.name + "(Clone)");
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            GameObject copy = (GameObject)Instantiate(original);
            // Unity places the clone before its Awake and OnEnable run; here Build has already run
            // them, so they see the clone where its builder left it, and it is moved only
            // afterwards.
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            return copy;
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Instantiate((Object)original);
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            foreach (GameObject go in Player.AllObjects())
            {
                if (go.activeInHierarchy)
                {
                    foreach (Component c in go.components)
                    {
                        if (c is T found && !(c is Behaviour b && !b.enabled))
                        {
                            return found;
                        }
                    }
                }
            }
            return null;
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal Func<GameObject> prefabBuilder;
        internal bool keepOnLoad;
        internal bool live;
        private bool activeSelfValue = true;
        private readonly RectTransform rectTransform;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name)
        {
            this.name = name;
            // Unity gives a new game object a plain Transform; this stub always attaches a
            // RectTransform, so GetComponent<RectTransform> finds one on every object.
            rectTransform = new RectTransform();
            Attach(rectTransform);
            Player.Register(this);
        }

        /// <summary>A template that is never in a scene; Instantiate runs its builder.</summary>
        private GameObject(string name, Func<GameObject> builder)
        {
            this.name = name;
            rectTransform = new RectTransform();
            Attach(rectTransform);
            prefabBuilder = builder;
        }

        public static GameObject CreatePrefab(string name, Func<GameObject> builder)
        {
            return new GameObject(name, builder);
        }

        public Transform transform { get { return rectTransform; } }
        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return activeSelfValue; } }

        public bool activeInHierarchy
        {
            get
            {
                Transform parent = rectTransform.parent;
                return activeSelfValue && !destroyed && (parent == null || parent.gameObject.activeInHierarchy);
            }
        }

        public void SetActive(bool value)
        {
            if (activeSelfValue == value)
            {
                return;
            }
            bool wasActive = activeInHierarchy;
            activeSelfValue = value;
            if (wasActive != activeInHierarchy)
            {
                Player.ActiveChanged(this, value);
            }
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T();
            Attach(component);
            Player.ComponentAdded(component);
            return component;
        }

        private void Attach(Component component)
        {
            component.owner = this;
            components.Add(component);
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
            {
                if (c is T found)
                {
                    return found;
                }
            }
            return default(T);
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            foreach (T found in GetComponentsInChildren<T>(includeInactive))
            {
                return found;
            }
            return default(T);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            List<T> result = new List<T>();
            Collect(this, includeInactive, result);
            return result.ToArray();
        }

        private static void Collect<T>(GameObject go, bool includeInactive, List<T> result)
        {
            if (!includeInactive && !go.activeInHierarchy)
            {
                return;
            }
            foreach (Component c in go.components)
            {
                if (c is T found)
                {
                    result.Add(found);
                }
            }
            foreach (Transform child in go.transform.children)
            {
                Collect(child.gameObject, includeInactive, result);
            }
        }
    }

    public class Component : Object
    {
        internal GameObject owner;

        public GameObject gameObject { get { return owner; } }
        public Transform transform { get { return owner.transform; } }

        public override string name
        {
            get { return owner != null ? owner.name : base.name; }
            set { if (owner != null) { owner.name = value; } else { base.name = value; } }
        }

        public T GetComponent<T>() { return owner.GetComponent<T>(); }
        public T GetComponentInChildren<T>(bool includeInactive = false) { return owner.GetComponentInChildren<T>(includeInactive); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return owner.GetComponentsInChildren<T>(includeInactive); }
    }

    public class Behaviour : Component
    {
        private bool enabledValue = true;

        public bool enabled
        {
            get { return enabledValue; }
            set
            {
                if (enabledValue == value)
                {
                    return;
                }
                enabledValue = value;
                if (this is MonoBehaviour mono && mono.awoken && owner.activeInHierarchy)
                {
                    mono.Call(value ? "OnEnable" : "OnDisable");
                }
            }
        }

        public bool isActiveAndEnabled { get { return enabledValue && owner != null && owner.activeInHierarchy; } }
    }

    public class Coroutine
    {
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal MonoBehaviour owner;
        internal object waitingOn;
        internal long resumeFrame;
        internal bool done;
    }

    public class MonoBehaviour : Behaviour
    {
        private static readonly Dictionary<(Type, string), MethodInfo> lifecycle = new Dictionary<(Type, string), MethodInfo>();
        internal bool awoken;
        internal bool started;

        /// <summary>Finds the lifecycle method the engine would call, private ones included,
        /// on the most derived class that declares it.</summary>
        internal static MethodInfo Find(Type type, string method)
        {
            lock (lifecycle)
            {
                if (!lifecycle.TryGetValue((type, method), out MethodInfo info))
                {
                    for (Type t = type; info == null && t != typeof(MonoBehaviour); t = t.BaseType)
                    {
                        info = t.GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                    }
                    lifecycle[(type, method)] = info;
                }
                return info;
            }
        }

        internal void Call(string method)
        {
            MethodInfo info = Find(GetType(), method);
            if (info == null)
            {
                return;
            }
            try
            {
                object result = info.Invoke(this, null);
                if (result is IEnumerator routine)
                {
                    StartCoroutine(routine);
                }
            }
            catch (TargetInvocationException e)
            {
                Player.Exception(e.InnerException, GetType().Name + "." + method);
            }
        }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            Coroutine coroutine = new Coroutine { owner = this };
            coroutine.stack.Push(routine);
            // Unity refuses to start a coroutine on an inactive game object and logs an error;
            // this stub starts it and steps it to its first yield regardless, and only
            // RunCoroutines drops it later.
            Player.StartCoroutine(coroutine);
            return coroutine;
        }
    }

    public class Transform : Component, IEnumerable
    {
        internal readonly List<Transform> children = new List<Transform>();
        private Transform parentValue;
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        public Transform parent
        {
            get { return parentValue; }
            set { SetParent(value); }
        }

        public Transform root { get { return parentValue == null ? this : parentValue.root; } }
        public int childCount { get { return children.Count; } }

        public Transform GetChild(int index)
        {
            return children[index];
        }

        public IEnumerator GetEnumerator()
        {
            return new List<Transform>(children).GetEnumerator();
        }

        /// <summary>A child by name, or a path of names separated by '/'.</summary>
        public Transform Find(string path)
        {
            Transform current = this;
            foreach (string part in path.Split('/'))
            {
                current = current.children.Find(c => c.gameObject.name == part);
                if (current == null)
                {
                    return null;
                }
            }
            return current;
        }

        public Vector3 position
        {
            get { return parentValue == null ? localPosition : parentValue.TransformPoint(localPosition); }
            set { localPosition = parentValue == null ? value : parentValue.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return parentValue == null ? localRotation : parentValue.rotation * localRotation; }
            set { localRotation = parentValue == null ? value : Quaternion.Inverse(parentValue.rotation) * value; }
        }

        public Vector3 lossyScale
        {
            get { return parentValue == null ? localScale : Vector3.Scale(parentValue.lossyScale, localScale); }
        }

        public Vector3 TransformPoint(Vector3 point)
        {
            Vector3 inParent = localRotation * Vector3.Scale(localScale, point) + localPosition;
            return parentValue == null ? inParent : parentValue.TransformPoint(inParent);
        }

        public Vector3 InverseTransformPoint(Vector3 point)
        {
            Vector3 inParent = parentValue == null ? point : parentValue.InverseTransformPoint(point);
            Vector3 unrotated = Quaternion.Inverse(localRotation) * (inParent - localPosition);
            return new Vector3(Divide(unrotated.x, localScale.x), Divide(unrotated.y, localScale.y), Divide(unrotated.z, localScale.z));
        }

        private static float Divide(float a, float b)
        {
            return b == 0 ? 0 : a / b;
        }

        public void Rotate(float x, float y, float z)
        {
            localRotation = localRotation * Quaternion.Euler(x, y, z);
        }

        /// <summary>Keeps the world position, rotation and scale, as the engine does by default.</summary>
        public void SetParent(Transform newParent, bool worldPositionStays = true)
        {
            Vector3 worldPosition = position;
            Quaternion worldRotation = rotation;
            Vector3 worldScale = lossyScale;
            bool wasActive = gameObject.activeInHierarchy;
            if (parentValue != null)
            {
                parentValue.children.Remove(this);
            }
            parentValue = newParent;
            if (newParent != null)
            {
                newParent.children.Add(this);
            }
            Player.ParentChanged(gameObject);
            if (worldPositionStays)
            {
                position = worldPosition;
                rotation = worldRotation;
                Vector3 parentScale = newParent == null ? Vector3.one : newParent.lossyScale;
                localScale = new Vector3(Divide(worldScale.x, parentScale.x), Divide(worldScale.y, parentScale.y), Divide(worldScale.z, parentScale.z));
            }
            if (wasActive != gameObject.activeInHierarchy)
            {
                Player.ActiveChanged(gameObject, !wasActive);
            }
        }

        public void SetAsLastSibling()
        {
            // For an object with no parent, Unity moves it to the end of the scene's root list;
            // this stub leaves it where it is.
            if (parentValue != null)
            {
                parentValue.children.Remove(this);
                parentValue.children.Add(this);
            }
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta;
        /// <summary>
        /// Unity derives offsetMin, offsetMax and sizeDelta from one another and from the anchors;
        /// here they are three independent fields, and only sizeDelta is read, by GetWorldCorners
        /// and Contains.
        /// </summary>
        public Vector2 offsetMin;
        public Vector2 offsetMax;

        /// <summary>Bottom left, top left, top right and bottom right, in world space.</summary>
        public void GetWorldCorners(Vector3[] corners)
        {
            // Unity takes the corners from the rectangle set by the anchors and pivot; this stub
            // always centres a sizeDelta-sized rectangle on the transform's origin, as if the
            // pivot were in the middle.
            float w = sizeDelta.x / 2;
            float h = sizeDelta.y / 2;
            corners[0] = TransformPoint(new Vector3(-w, -h, 0));
            corners[1] = TransformPoint(new Vector3(-w, h, 0));
            corners[2] = TransformPoint(new Vector3(w, h, 0));
            corners[3] = TransformPoint(new Vector3(w, -h, 0));
        }

        /// <summary>Whether a screen point falls inside the rectangle, rotation and scale included.</summary>
        public bool Contains(Vector2 screenPoint)
        {
            // Unity's RectTransform has no such method (RectTransformUtility offers
            // RectangleContainsScreenPoint); here the screen point is taken as a world point, with
            // no camera conversion.
            Vector3 local = InverseTransformPoint(screenPoint);
            return Math.Abs(local.x) <= sizeDelta.x / 2 && Math.Abs(local.y) <= sizeDelta.y / 2;
        }
    }
}

// Stand-in for the Unity engine's object model (UnityEngine): Object, GameObject, Component, Transform,
// MonoBehaviour with its life cycle and coroutines, and the frame loop that a host drives (Engine).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name;
        internal bool destroyed;

        public static bool operator ==(Object a, Object b)
        {
            bool an = (object)a == null || a.destroyed, bn = (object)b == null || b.destroyed;
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return o != null; }
        public override bool Equals(object o) { return ReferenceEquals(this, o); }
        public override int GetHashCode() { return base.GetHashCode(); }

        /// <summary>
        /// Only a GameObject can be cloned in this stub; a component fails the cast, while Unity
        /// clones the component's whole GameObject and returns the copy's component.
        /// </summary>
        public static Object Instantiate(Object original) { return Engine.Clone((GameObject)original); }
        public static void Destroy(Object o) { Destroy(o, 0f); }
        public static void Destroy(Object o, float t)
        {
            if (o == null) return;
            Engine.destroyQueue.Add(new KeyValuePair<Object, float>(o, Time.time + t));
        }
        public static void DestroyImmediate(Object o) { Engine.DestroyNow(o); }
    }

    public class GameObject : Object
    {
        internal List<Component> components = new List<Component>();
        internal bool active = true;
        internal bool isAsset;
        Transform tr;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, false) { }
        internal GameObject(string name, bool asset, bool rect = false)
        {
            this.name = name;
            isAsset = asset;
            tr = rect ? new RectTransform() : new Transform();
            tr.gameObject = this;
            components.Add(tr);
            if (!asset) Engine.objects.Add(this);
        }

        public Transform transform { get { return tr; } }
        public bool activeSelf { get { return active; } }
        public bool activeInHierarchy { get { return !isAsset && !destroyed && active && (tr.parent == null || tr.parent.gameObject.activeInHierarchy); } }
        public AudioSource audio { get { return GetComponent<AudioSource>(); } }
        public Renderer renderer { get { return GetComponent<Renderer>(); } }

        public T GetComponent<T>() where T : class
        {
            foreach (Component c in components) if (c is T) return c as T;
            return null;
        }
        internal IEnumerable<T> Behaviours<T>() { return components.OfType<T>().ToList(); }

        public T AddComponent<T>() where T : Component, new() { return (T)AddComponent(typeof(T)); }
        internal Component AddComponent(Type t, bool wake = true)
        {
            Component c = (Component)Activator.CreateInstance(t);
            c.gameObject = this;
            c.name = name;
            components.Add(c);
            if (wake) Engine.Wake(c as MonoBehaviour);
            return c;
        }

        public void SetActive(bool value)
        {
            if (active == value) return;
            bool was = activeInHierarchy;
            active = value;
            if (was && !activeInHierarchy) Engine.Each(this, b => Engine.Disable(b));
            else if (!was && activeInHierarchy) Engine.Each(this, b => Engine.Wake(b));
        }

        public static GameObject Find(string name)
        {
            foreach (GameObject go in Engine.objects.ToList())
            {
                if (go.destroyed || !go.activeInHierarchy) continue;
                if (go.name == name) return go;
                if (name.Contains("/") && go.transform.parent == null && name.StartsWith(go.name + "/"))
                {
                    Transform t = go.transform.Find(name.Substring(go.name.Length + 1));
                    if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
                }
            }
            return null;
        }

        public void SendMessage(string method, object value = null)
        {
            foreach (MonoBehaviour b in Behaviours<MonoBehaviour>())
            {
                MethodInfo m = b.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                // An object with no matching method is passed over silently here, whereas Unity's
                // SendMessage by default logs an error when no receiver is found.
                if (m != null) m.Invoke(b, m.GetParameters().Length == 0 ? null : new[] { value });
            }
        }
    }

    public class Component : Object
    {
        [NonSerialized] public GameObject gameObject;
        public Transform transform { get { return gameObject.transform; } }
        public Renderer renderer { get { return gameObject.GetComponent<Renderer>(); } }
        public AudioSource audio { get { return gameObject.GetComponent<AudioSource>(); } }
        public T GetComponent<T>() where T : class { return gameObject.GetComponent<T>(); }
    }

    public class Transform : Component
    {
        internal Vector3 lpos;
        internal Quaternion lrot = Quaternion.identity;
        internal Vector3 lscale = Vector3.one;
        internal Transform parentTr;
        internal List<Transform> children = new List<Transform>();

        public Vector3 localPosition { get { return lpos; } set { lpos = value; } }
        public Quaternion localRotation { get { return lrot; } set { lrot = value; } }
        public Vector3 localScale { get { return lscale; } set { lscale = value; } }
        public Vector3 localEulerAngles { get { return lrot.eulerAngles; } set { lrot = Quaternion.Euler(value); } }

        public Vector3 position
        {
            get { return parentTr == null ? lpos : parentTr.TransformPoint(lpos); }
            set { lpos = parentTr == null ? value : parentTr.InverseTransformPoint(value); }
        }
        public Quaternion rotation
        {
            get { return parentTr == null ? lrot : parentTr.rotation * lrot; }
            set { lrot = parentTr == null ? value : Quaternion.Inverse(parentTr.rotation) * value; }
        }
        public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
        public Vector3 lossyScale { get { return parentTr == null ? lscale : Vector3.Scale(parentTr.lossyScale, lscale); } }

        public Vector3 TransformPoint(Vector3 p)
        {
            Vector3 v = lpos + lrot * Vector3.Scale(lscale, p);
            return parentTr == null ? v : parentTr.TransformPoint(v);
        }
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 v = Quaternion.Inverse(lrot) * ((parentTr == null ? p : parentTr.InverseTransformPoint(p)) - lpos);
            return new Vector3(v.x / lscale.x, v.y / lscale.y, v.z / lscale.z);
        }

        public Transform parent { get { return parentTr; } set { SetParent(value); } }

        public void SetParent(Transform p) { SetParent(p, true); }
        public void SetParent(Transform p, bool worldPositionStays)
        {
            Vector3 pos = position, scale = lossyScale;
            Quaternion rot = rotation;
            bool was = gameObject.activeInHierarchy;
            if (parentTr != null) parentTr.children.Remove(this);
            parentTr = p;
            if (p != null) p.children.Add(this);
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
                Vector3 ps = p == null ? Vector3.one : p.lossyScale;
                lscale = new Vector3(scale.x / ps.x, scale.y / ps.y, scale.z / ps.z);
            }
            if (was && !gameObject.activeInHierarchy) Engine.Each(gameObject, b => Engine.Disable(b));
            else if (!was && gameObject.activeInHierarchy) Engine.Each(gameObject, b => Engine.Wake(b));
        }

        public int childCount { get { return children.Count; } }
        public Transform GetChild(int i) { return children[i]; }
        public Transform FindChild(string path) { return Find(path); }
        public Transform Find(string path)
        {
            Transform t = this;
            foreach (string n in path.Split('/'))
            {
                t = t.children.FirstOrDefault(c => c.gameObject.name == n && !c.destroyed);
                if (t == null) return null;
            }
            return t;
        }
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// A plain field in this stub: changing it calls no OnEnable or OnDisable, unlike Unity,
        /// where setting enabled does.
        /// </summary>
        public bool enabled = true;
    }

    public class Coroutine
    {
        internal MonoBehaviour owner;
        internal Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal int frame;
        internal float until = -1;
        internal bool done;
    }

    public class WaitForSeconds
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool awoken, started, enabledCalled;

        /// <summary>
        /// On an inactive object the routine is marked done at its first Step without running and
        /// without a message; Unity refuses such a call with an error.
        /// </summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            Coroutine c = new Coroutine { owner = this };
            c.stack.Push(routine);
            Engine.coroutines.Add(c);
            Engine.Step(c);
            return c;
        }

        public void StopAllCoroutines()
        {
            foreach (Coroutine c in Engine.coroutines) if (c.owner == (object)this) c.done = true;
        }
    }

    public class HideInInspector : Attribute { }

    // The frame loop: what the Unity player does each frame. The host and the tests drive it.
    public static class Engine
    {
        internal static List<GameObject> objects = new List<GameObject>();
        internal static List<Coroutine> coroutines = new List<Coroutine>();
        internal static List<KeyValuePair<Object, float>> destroyQueue = new List<KeyValuePair<Object, float>>();
        internal static List<Action> nextFrame = new List<Action>();
        public static int frameCount;

        static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
        static void Call(MonoBehaviour b, string name)
        {
            string key = b.GetType().FullName + "." + name;
            MethodInfo m;
            if (!methods.TryGetValue(key, out m))
            {
                for (Type t = b.GetType(); m == null && t != typeof(MonoBehaviour); t = t.BaseType)
                    m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                methods[key] = m;
            }
            if (m != null) Guard(() => m.Invoke(b, null));
        }

        // As in Unity, an exception in a script is printed and the frame goes on.
        internal static void Guard(Action a)
        {
            try { a(); }
            catch (Exception e)
            {
                while (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
                Console.WriteLine("error: " + e);
            }
        }

        internal static void Each(GameObject go, Action<MonoBehaviour> fn)
        {
            foreach (MonoBehaviour b in go.Behaviours<MonoBehaviour>()) fn(b);
            foreach (Transform c in go.transform.children.ToList()) Each(c.gameObject, fn);
        }

        internal static void Wake(MonoBehaviour b)
        {
            if (b == null || !b.gameObject.activeInHierarchy) return;
            if (!b.awoken) { b.awoken = true; Call(b, "Awake"); }
            if (b.enabled && !b.enabledCalled && !b.destroyed) { b.enabledCalled = true; Call(b, "OnEnable"); }
        }

        internal static void Disable(MonoBehaviour b)
        {
            b.StopAllCoroutines();
            if (b.enabledCalled) { b.enabledCalled = false; Call(b, "OnDisable"); }
        }

        internal static void DestroyNow(Object o)
        {
            if (o == null) return;
            GameObject go = o as GameObject;
            // A destroyed component is only flagged here; Unity also removes it from its
            // GameObject and calls OnDisable and OnDestroy on a script.
            if (go == null) { o.destroyed = true; return; }
            if (go.activeInHierarchy) Each(go, b => Disable(b));
            // OnDestroy is never called in this stub; Unity calls it on every script of a
            // destroyed object.
            Each(go, b => b.StopAllCoroutines());
            MarkDestroyed(go);
            if (go.transform.parentTr != null) go.transform.parentTr.children.Remove(go.transform);
        }

        static void MarkDestroyed(GameObject go)
        {
            go.destroyed = true;
            foreach (Component c in go.components) c.destroyed = true;
            objects.Remove(go);
            foreach (Transform c in go.transform.children) MarkDestroyed(c.gameObject);
        }

        internal static GameObject Clone(GameObject src)
        {
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            GameObject root = CloneTree(src, null, map);
            root.name = src.name + "(Clone)";
            foreach (KeyValuePair<Object, Object> kv in map.ToList())
                if (kv.Key is Component && !(kv.Key is Transform)) CopyFields(kv.Key, kv.Value, map);
            Each(root, b => Wake(b));
            return root;
        }

        static GameObject CloneTree(GameObject src, Transform parent, Dictionary<Object, Object> map)
        {
            GameObject go = new GameObject(src.name, false, src.transform is RectTransform);
            go.active = src.active;
            map[src] = go;
            Transform t = go.transform, s = src.transform;
            map[s] = t;
            t.lpos = s.lpos; t.lrot = s.lrot; t.lscale = s.lscale;
            if (s is RectTransform) ((RectTransform)t).sizeDelta = ((RectTransform)s).sizeDelta;
            t.parentTr = parent;
            if (parent != null) parent.children.Add(t);
            foreach (Component c in src.components.Where(c => !(c is Transform))) map[c] = go.AddComponent(c.GetType(), false);
            foreach (Transform c in s.children) CloneTree(c.gameObject, t, map);
            return go;
        }

        static void CopyFields(object src, object dst, Dictionary<Object, Object> map)
        {
            for (Type t = src.GetType(); t != typeof(Component); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsNotSerialized) f.SetValue(dst, Remap(f.GetValue(src), map));
        }

        static object Remap(object v, Dictionary<Object, Object> map)
        {
            Object o = v as Object;
            if (o != null) { Object r; return map.TryGetValue(o, out r) ? r : o; }
            Array a = v as Array;
            if (a != null && typeof(Object).IsAssignableFrom(a.GetType().GetElementType()))
            {
                Array n = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) n.SetValue(Remap(a.GetValue(i), map), i);
                return n;
            }
            if (v is Material) return new Material { color = ((Material)v).color };
            UI.Button.ButtonClickedEvent e = v as UI.Button.ButtonClickedEvent;
            if (e != null)
            {
                UI.Button.ButtonClickedEvent n = new UI.Button.ButtonClickedEvent();
                foreach (UI.Button.PersistentCall p in e.persistent)
                    n.persistent.Add(new UI.Button.PersistentCall { target = (Object)Remap(p.target, map), method = p.method, arg = p.arg });
                return n;
            }
            return v;
        }

        internal static void Step(Coroutine c)
        {
            if (c.done || c.owner == null || !c.owner.gameObject.activeInHierarchy) { c.done = true; return; }
            while (c.stack.Count > 0)
            {
                IEnumerator e = c.stack.Peek();
                bool more = false;
                Guard(() => more = e.MoveNext());
                if (!more) { c.stack.Pop(); continue; }
                object y = e.Current;
                if (y is IEnumerator) { c.stack.Push((IEnumerator)y); continue; }
                c.frame = frameCount;
                WaitForSeconds w = y as WaitForSeconds;
                c.until = w == null ? -1 : Time.time + w.seconds;
                return;
            }
            c.done = true;
        }

        // One frame of dt real seconds.
        public static void Frame(float dt)
        {
            frameCount++;
            Time.unscaledDeltaTime = dt;
            Time.deltaTime = dt * Time.timeScale;
            Time.time += Time.deltaTime;
            Time.realtimeSinceStartup += dt;
            List<Action> acts = nextFrame.ToList();
            nextFrame.Clear();
            foreach (Action a in acts) Guard(a);

            List<MonoBehaviour> all = objects.ToList().SelectMany(g => g.Behaviours<MonoBehaviour>()).ToList();
            foreach (MonoBehaviour b in all)
                if (!b.started && Live(b)) { b.started = true; Call(b, "Start"); }
            // Only Start and Update are called each frame here; the Unity player also calls
            // FixedUpdate and LateUpdate.
            foreach (MonoBehaviour b in all)
                if (b.started && Live(b)) Call(b, "Update");
            foreach (Coroutine c in coroutines.ToList())
                if (!c.done && c.frame < frameCount && (c.until < 0 || Time.time >= c.until)) Step(c);
            coroutines.RemoveAll(c => c.done);
            DG.Tweening.TweenManager.Update();

            List<KeyValuePair<Object, float>> due = destroyQueue.Where(d => d.Value <= Time.time).ToList();
            destroyQueue.RemoveAll(d => d.Value <= Time.time);
            foreach (KeyValuePair<Object, float> d in due) DestroyNow(d.Key);
            Input.EndFrame();
            if (Application.levelToLoad != null)
            {
                string level = Application.levelToLoad;
                Application.levelToLoad = null;
                Clear();
                if (Application.sceneBuilder != null) Application.sceneBuilder(level);
            }
        }

        static bool Live(MonoBehaviour b) { return !b.destroyed && b.enabled && b.gameObject.activeInHierarchy; }

        // Ends every object of the scene (a level load, or a fresh start).
        public static void Clear()
        {
            foreach (GameObject go in objects.Where(g => g.transform.parent == null).ToList()) DestroyNow(go);
            objects.Clear();
            coroutines.Clear();
            destroyQueue.Clear();
            nextFrame.Clear();
            DG.Tweening.TweenManager.Clear();
        }

        // Starts afresh: no scene, time at zero, normal time scale.
        public static void Reset()
        {
            Clear();
            Time.time = Time.realtimeSinceStartup = 0;
            Time.timeScale = 1;
            Application.quitting = false;
        }

        public static IEnumerable<GameObject> Roots { get { return objects.Where(g => g.transform.parent == null && !g.destroyed).ToList(); } }
    }
}

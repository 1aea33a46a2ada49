// Stand-in for the Unity 5 engine (UnityEngine): the object tree, components, MonoBehaviour messages and
// coroutines that the project's scripts call. Nothing is drawn; Engine.Frame runs one frame of the player.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        string mName;
        internal bool mDestroyed;

        public virtual string name { get { return mName; } set { mName = value; } }

        public static implicit operator bool(Object o) { return !ReferenceEquals(o, null) && !o.mDestroyed; }
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = !a, bNull = !b;
            return (aNull || bNull) ? aNull && bNull : ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }

        /// <summary>
        /// Only GameObjects are copied and anything else throws, where Unity also copies a
        /// component with its GameObject.
        /// </summary>
        public static Object Instantiate(Object original)
        {
            GameObject go = original as GameObject;
            if (go == null)
                throw new NotSupportedException("Instantiate: only GameObjects are copied");
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            GameObject copy = Engine.CloneTree(go, null, map);
            copy.name = go.name + "(Clone)";
            foreach (Object o in map.Values)
                if (o is Component c && !(c is Transform))
                    Engine.RemapFields(c, map);
            return copy;
        }

        public static void Destroy(Object obj) { Engine.mToDestroy.Add(obj); }

        public static void DestroyImmediate(Object obj) { Engine.DestroyNow(obj); }
    }

    public sealed class GameObject : Object
    {
        public Transform transform { get; internal set; }
        public int layer;
        internal readonly List<Component> mComponents = new List<Component>();
        internal bool mActive = true;
        internal bool mIsAsset;

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            transform = Array.IndexOf(components, typeof(RectTransform)) >= 0 ? new RectTransform() : new Transform();
            Engine.Attach(this, transform);
            Engine.mRoots.Add(this);
            foreach (Type t in components)
                if (t != typeof(RectTransform))
                    AddComponent(t);
        }

        public bool activeSelf { get { return mActive; } }

        public bool activeInHierarchy
        {
            get { return mActive && !mDestroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        /// <summary>
        /// Only sets the flag: no OnEnable or OnDisable runs, and the object's coroutines pause and
        /// later resume, where Unity stops them.
        /// </summary>
        public void SetActive(bool value) { mActive = value; }

        public Component AddComponent(Type t)
        {
            Component c = (Component)Activator.CreateInstance(t);
            Engine.Attach(this, c);
            return c;
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public T GetComponent<T>()
        {
            foreach (Component c in mComponents)
                if (c is T found && !c.mDestroyed)
                    return found;
            return default(T);
        }

        // Unity's SendMessage: calls the method of that name on every script of the object
        public void SendMessage(string methodName, object value)
        {
            // A missing method is silently skipped, where Unity's default options log an error.
            foreach (Component c in mComponents.ToArray())
                if (c is MonoBehaviour mb)
                    Engine.Call(mb, methodName, value);
        }

        /// <summary>
        /// Compares whole names only, so a path like "Parent/Child", which Unity resolves, is not
        /// followed.
        /// </summary>
        public static GameObject Find(string name)
        {
            foreach (GameObject root in Engine.mRoots)
                if (root.name == name && root.activeInHierarchy)
                    return root;
            foreach (GameObject root in Engine.mRoots)
            {
                Transform t = FindActive(root.transform, name);
                if (t != null)
                    return t.gameObject;
            }
            return null;
        }

        static Transform FindActive(Transform parent, string name)
        {
            if (!parent.gameObject.activeInHierarchy)
                return null;
            foreach (Transform child in parent.mChildren)
            {
                if (child.gameObject.activeInHierarchy && child.name == name)
                    return child;
                Transform t = FindActive(child, name);
                if (t != null)
                    return t;
            }
            return null;
        }
    }

    public class Component : Object
    {
        internal GameObject mGameObject;

        public GameObject gameObject { get { return mGameObject; } }
        public Transform transform { get { return mGameObject.transform; } }
        public override string name { get { return mGameObject.name; } set { mGameObject.name = value; } }

        public T GetComponent<T>() { return mGameObject.GetComponent<T>(); }

        /// <summary>
        /// Copies every field, non-serialized private ones included, where Unity's Instantiate
        /// copies only serialized fields; lists and other references stay shared unless remapped.
        /// </summary>
        internal Component CloneComponent() { return (Component)MemberwiseClone(); }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class Coroutine
    {
        internal MonoBehaviour mOwner;
        internal IEnumerator mRoutine;
        internal object mCurrent;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool mStarted;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            Coroutine co = new Coroutine { mOwner = this, mRoutine = routine };
            if (routine.MoveNext())
            {
                co.mCurrent = routine.Current;
                Engine.mCoroutines.Add(co);
            }
            return co;
        }
    }

    // The player's frame loop, run by the host (the example) in place of the engine
    public static class Engine
    {
        internal static readonly List<GameObject> mRoots = new List<GameObject>();
        internal static readonly List<Component> mComponents = new List<Component>();
        internal static readonly List<Object> mToDestroy = new List<Object>();
        internal static readonly List<Coroutine> mCoroutines = new List<Coroutine>();
        static readonly Dictionary<string, MethodInfo> mMethods = new Dictionary<string, MethodInfo>();

        public static IEnumerable<GameObject> Roots { get { return mRoots.ToArray(); } }

        public static int RunningCoroutines { get { return mCoroutines.Count; } }

        /// <summary>
        /// Only Start, Update and OnGUI are sent; Awake, OnEnable, FixedUpdate and LateUpdate never
        /// run, and physics steps once per frame, not at a fixed rate.
        /// </summary>
        public static void Frame()
        {
            Time.deltaTime = Time.Step;
            Time.time += Time.Step;

            List<Component> snapshot = new List<Component>(mComponents);
            foreach (Component c in snapshot)
                if (c is Rigidbody rb && IsAlive(rb))
                    rb.Step(Time.Step);
            foreach (Component c in snapshot)
                if (c is MonoBehaviour mb && !mb.mStarted && IsAlive(mb))
                    StartBehaviour(mb);
            foreach (Component c in snapshot)
                if (c is MonoBehaviour mb && IsAlive(mb))
                {
                    if (!mb.mStarted)
                        StartBehaviour(mb);
                    Call(mb, "Update", null);
                }

            foreach (Coroutine co in mCoroutines.ToArray())
            {
                // Only an unfinished WWW holds a coroutine back; any other yielded value, such as
                // a wait for seconds, resumes it next frame, unlike Unity.
                if (!IsAlive(co.mOwner) || (co.mCurrent is WWW www && !www.isDone))
                    continue;
                bool more;
                try { more = co.mRoutine.MoveNext(); }
                catch (Exception e) { Debug.LogError(e.ToString()); more = false; }
                if (more)
                    co.mCurrent = co.mRoutine.Current;
                else
                    mCoroutines.Remove(co);
            }

            foreach (Component c in snapshot)
                if (c is MonoBehaviour mb && mb.mStarted && IsAlive(mb))
                    Call(mb, "OnGUI", null);
            GUI.mPressed = null;


            foreach (Object o in mToDestroy.ToArray())
                DestroyNow(o);
            mToDestroy.Clear();
            mComponents.RemoveAll(c => c.mDestroyed);
            Input.EndFrame();
        }

        static void StartBehaviour(MonoBehaviour mb)
        {
            mb.mStarted = true;
            Call(mb, "Start", null);
        }

        internal static bool IsAlive(Component c)
        {
            return !c.mDestroyed && !c.gameObject.mIsAsset && c.gameObject.activeInHierarchy && (!(c is Behaviour b) || b.enabled);
        }

        internal static void Call(MonoBehaviour mb, string method, object arg)
        {
            Type type = mb.GetType();
            string key = type.FullName + "." + method;
            if (!mMethods.TryGetValue(key, out MethodInfo m))
            {
                for (Type t = type; m == null && t != typeof(MonoBehaviour); t = t.BaseType)
                    m = Array.Find(t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly),
                        x => x.Name == method && x.GetParameters().Length == (arg == null ? 0 : 1));
                mMethods[key] = m;
            }
            if (m == null)
                return;
            try { m.Invoke(mb, arg == null ? null : new object[] { arg }); }
            catch (TargetInvocationException e) { Debug.LogError(e.InnerException.ToString()); }
        }

        internal static void Attach(GameObject go, Component c)
        {
            c.mGameObject = go;
            go.mComponents.Add(c);
            mComponents.Add(c);
        }

        internal static void DestroyNow(Object obj)
        {
            GameObject go = obj as GameObject ?? (obj as Component)?.gameObject;
            if (go == null || go.mDestroyed)
                return;
            // A Transform falls through and destroys its whole GameObject, where Unity refuses to
            // destroy a Transform.
            if (obj is Component single && !(obj is Transform))
            {
                single.mDestroyed = true;
                go.mComponents.Remove(single);
                return;
            }
            go.transform.SetParent(null);
            mRoots.Remove(go);
            MarkDestroyed(go);
        }

        static void MarkDestroyed(GameObject go)
        {
            go.mDestroyed = true;
            foreach (Component c in go.mComponents)
                c.mDestroyed = true;
            foreach (Transform child in go.transform.mChildren)
                MarkDestroyed(child.gameObject);
        }

        internal static GameObject CloneTree(GameObject src, Transform parent, Dictionary<Object, Object> map)
        {
            GameObject go = new GameObject(src.name, src.transform is RectTransform ? new[] { typeof(RectTransform) } : new Type[0]);
            go.mActive = src.mActive;
            go.layer = src.layer;
            src.transform.CopyTo(go.transform);
            map[src] = go;
            map[src.transform] = go.transform;
            foreach (Component c in src.mComponents)
            {
                if (c is Transform)
                    continue;
                Component copy = c.CloneComponent();
                if (copy is MonoBehaviour mb)
                    mb.mStarted = false;
                Attach(go, copy);
                map[c] = copy;
            }
            if (parent != null)
                go.transform.SetParent(parent);
            foreach (Transform child in src.transform.mChildren)
                CloneTree(child.gameObject, go.transform, map);
            return go;
        }

        // The references inside a copied tree point into the copy; each event is the copy's own
        internal static void RemapFields(Component c, Dictionary<Object, Object> map)
        {
            for (Type t = c.GetType(); t != typeof(Component); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    // Events in the copy start empty, so editor listeners are lost, where Unity's
                    // copy keeps its persistent listeners.
                    object v = f.GetValue(c);
                    if (v is Object o && map.TryGetValue(o, out Object mapped))
                        f.SetValue(c, mapped);
                    else if (v is Events.UnityEventBase)
                        f.SetValue(c, Activator.CreateInstance(v.GetType()));
                }
        }
    }
}

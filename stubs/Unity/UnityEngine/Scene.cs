// Stand-in for the Unity engine's scene: objects, game objects, components, transforms and the
// MonoBehaviour lifecycle with coroutines. A plain stand-in: it keeps the state the game reads and
// runs the callbacks the engine would run, on the simulated player loop in PlayerLoop.cs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal bool m_destroyed;
        string m_name;

        protected Object()
        {
        }

        public virtual string name
        {
            get { return m_name; }
            set { m_name = value; }
        }

        static bool IsNull(Object o)
        {
            return (object)o == null || o.m_destroyed;
        }

        public static implicit operator bool(Object o)
        {
            return !IsNull(o);
        }

        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            if (an || bn)
            {
                return an && bn;
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public override bool Equals(object other)
        {
            Object o = other as Object;
            return (other == null || o != null) && this == o;
        }

        public override int GetHashCode()
        {
            return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);
        }

        public override string ToString()
        {
            return name + " (" + GetType().Name + ")";
        }

        public static void Destroy(Object obj)
        {
            PlayerLoop.Destroy(obj);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            // There is a single scene, so every object already lives as long as the run.
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent)
        {
            return Prefabs.Instantiate(original, parent, true, position, rotation);
        }
    }

    public sealed class GameObject : Object
    {
        internal Transform m_transform;
        internal readonly List<Component> m_components = new List<Component>();
        internal bool m_activeSelf = true;
        // A template loaded by Resources: it is not in the scene and runs no lifecycle.
        internal bool m_isAsset;
        string m_tag = "Untagged";

        /// <summary>
        /// This stub uses a plain field with no range check, while Unity rejects a layer outside 0
        /// to 31.
        /// </summary>
        public int layer;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name) : this(name, new Type[0])
        {
        }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            m_isAsset = Prefabs.s_buildingAsset;
            bool rect = Array.IndexOf(components, typeof(RectTransform)) >= 0;
            m_transform = rect ? new RectTransform() : new Transform();
            m_transform.m_gameObject = this;
            m_components.Add(m_transform);
            if (!m_isAsset)
            {
                PlayerLoop.Register(this);
            }
            foreach (Type t in components)
            {
                if (t != typeof(RectTransform) && t != typeof(Transform))
                {
                    AddComponent(t);
                }
            }
        }

        internal GameObject(string name, Transform transform, bool isAsset)
        {
            this.name = name;
            m_isAsset = isAsset;
            m_transform = transform;
            m_transform.m_gameObject = this;
            m_components.Add(m_transform);
        }

        public Transform transform
        {
            get { return m_transform; }
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        public string tag
        {
            get { return m_tag; }
            // This stub accepts any string as a tag, while Unity rejects a tag that is not defined
            // in the project's tag list.
            set { m_tag = value; }
        }

        public bool activeSelf
        {
            get { return m_activeSelf; }
        }

        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = m_transform; t != null; t = t.m_parent)
                {
                    if (!t.m_gameObject.m_activeSelf)
                    {
                        return false;
                    }
                }
                return !m_destroyed;
            }
        }

        public void SetActive(bool value)
        {
            if (m_activeSelf == value)
            {
                return;
            }
            List<GameObject> all = new List<GameObject>();
            Collect(all);
            List<bool> before = all.ConvertAll(g => g.activeInHierarchy);
            m_activeSelf = value;
            for (int i = 0; i < all.Count; i++)
            {
                bool now = all[i].activeInHierarchy;
                if (now != before[i])
                {
                    all[i].ActiveChanged(now);
                }
            }
        }

        internal void Collect(List<GameObject> all)
        {
            all.Add(this);
            foreach (Transform child in m_transform.m_children.ToArray())
            {
                child.m_gameObject.Collect(all);
            }
        }

        internal void ActiveChanged(bool now)
        {
            if (m_isAsset)
            {
                return;
            }
            foreach (Component c in m_components.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb == null || mb.m_destroyed)
                {
                    continue;
                }
                if (now)
                {
                    mb.Wake();
                }
                else if (mb.m_enabled && mb.m_awoken)
                {
                    mb.StopAllCoroutines();
                    mb.Call("OnDisable");
                }
            }
        }

        public T GetComponent<T>()
        {
            foreach (Component c in m_components)
            {
                if (c is T && !c.m_destroyed)
                {
                    return (T)(object)c;
                }
            }
            return default(T);
        }

        public T[] GetComponents<T>()
        {
            List<T> list = new List<T>();
            foreach (Component c in m_components)
            {
                if (c is T && !c.m_destroyed)
                {
                    list.Add((T)(object)c);
                }
            }
            return list.ToArray();
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type))
            {
                if (type == typeof(RectTransform) && !(m_transform is RectTransform))
                {
                    m_transform.ReplaceWith(new RectTransform());
                }
                return m_transform;
            }
            // A RequireComponent attribute on the type adds nothing here, unlike Unity, where
            // AddComponent also adds the components the type requires.
            Component c = (Component)Activator.CreateInstance(type, true);
            c.m_gameObject = this;
            m_components.Add(c);
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb != null && !m_isAsset)
            {
                PlayerLoop.Register(mb);
                if (activeInHierarchy)
                {
                    mb.Wake();
                }
            }
            return c;
        }
    }

    public class Component : Object
    {
        internal GameObject m_gameObject;

        public GameObject gameObject
        {
            get { return m_gameObject; }
        }

        public Transform transform
        {
            get { return m_gameObject.m_transform; }
        }

        public override string name
        {
            get { return m_gameObject.name; }
            set { m_gameObject.name = value; }
        }

        public string tag
        {
            get { return m_gameObject.tag; }
            set { m_gameObject.tag = value; }
        }

        public T GetComponent<T>()
        {
            return m_gameObject.GetComponent<T>();
        }

        internal Component CloneFor(GameObject owner)
        {
            Component c = (Component)MemberwiseClone();
            c.m_gameObject = owner;
            c.m_destroyed = false;
            c.ResetClone();
            return c;
        }

        internal virtual void ResetClone()
        {
        }
    }

    public class Behaviour : Component
    {
        internal bool m_enabled = true;

        public bool enabled
        {
            get { return m_enabled; }
            set
            {
                if (m_enabled == value)
                {
                    return;
                }
                m_enabled = value;
                MonoBehaviour mb = this as MonoBehaviour;
                if (mb != null && !m_gameObject.m_isAsset && m_gameObject.activeInHierarchy && mb.m_awoken)
                {
                    mb.Call(value ? "OnEnable" : "OnDisable");
                }
            }
        }

    }

    public class MonoBehaviour : Behaviour
    {
        internal bool m_awoken;
        internal bool m_started;
        internal int m_order;
        static readonly Dictionary<string, MethodInfo> s_methods = new Dictionary<string, MethodInfo>();

        internal override void ResetClone()
        {
            m_awoken = false;
            m_started = false;
        }

        internal MethodInfo Method(string methodName)
        {
            string key = GetType().FullName + ":" + methodName;
            MethodInfo m;
            if (!s_methods.TryGetValue(key, out m))
            {
                for (Type t = GetType(); m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    m = t.GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                }
                s_methods[key] = m;
            }
            return m;
        }

        internal bool Has(string methodName)
        {
            return Method(methodName) != null;
        }

        internal object Call(string methodName)
        {
            MethodInfo m = Method(methodName);
            if (m == null)
            {
                return null;
            }
            try
            {
                return m.Invoke(this, null);
            }
            catch (TargetInvocationException e)
            {
                PlayerLoop.Report(e.InnerException);
            }
            return null;
        }

        // Awake once, then OnEnable when enabled, as the engine does when an object becomes active.
        internal void Wake()
        {
            if (!m_awoken)
            {
                m_awoken = true;
                Call("Awake");
                if (m_destroyed)
                {
                    return;
                }
            }
            if (m_enabled && m_gameObject.activeInHierarchy)
            {
                Call("OnEnable");
            }
        }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            // This stub starts the coroutine even when the game object is inactive. Unity refuses
            // in that case: it logs an error and starts nothing.
            return PlayerLoop.StartCoroutine(this, routine, null);
        }

        public Coroutine StartCoroutine(string methodName)
        {
            IEnumerator routine = Call(methodName) as IEnumerator;
            return routine == null ? null : PlayerLoop.StartCoroutine(this, routine, methodName);
        }

        public void StopCoroutine(string methodName)
        {
            PlayerLoop.StopCoroutines(this, methodName);
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null)
            {
                routine.m_done = true;
            }
        }

        public void StopAllCoroutines()
        {
            PlayerLoop.StopCoroutines(this, null);
        }
    }

    public class Transform : Component, IEnumerable
    {
        internal Transform m_parent;
        internal List<Transform> m_children = new List<Transform>();
        internal Vector3 m_localPosition = Vector3.zero;
        internal Quaternion m_localRotation = Quaternion.identity;
        internal Vector3 m_localScale = Vector3.one;

        internal virtual void CopyFrom(Transform other)
        {
            m_localPosition = other.m_localPosition;
            m_localRotation = other.m_localRotation;
            m_localScale = other.m_localScale;
        }

        // Turns this transform into another kind (a RectTransform) in place, keeping the hierarchy.
        internal void ReplaceWith(Transform other)
        {
            GameObject go = m_gameObject;
            other.m_gameObject = go;
            other.CopyFrom(this);
            other.m_parent = m_parent;
            other.m_children = m_children;
            foreach (Transform child in m_children)
            {
                child.m_parent = other;
            }
            if (m_parent != null)
            {
                m_parent.m_children[m_parent.m_children.IndexOf(this)] = other;
            }
            go.m_components[go.m_components.IndexOf(this)] = other;
            go.m_transform = other;
        }

        public Transform parent
        {
            get { return m_parent; }
            set { SetParent(value); }
        }

        public Transform root
        {
            get { return m_parent == null ? this : m_parent.root; }
        }

        public int childCount
        {
            get { return m_children.Count; }
        }

        public Vector3 localPosition
        {
            get { return m_localPosition; }
            set { m_localPosition = value; }
        }

        public Quaternion localRotation
        {
            get { return m_localRotation; }
            set { m_localRotation = Quaternion.Normalized(value); }
        }

        public Vector3 localScale
        {
            get { return m_localScale; }
            set { m_localScale = value; }
        }

        public Vector3 localEulerAngles
        {
            get { return m_localRotation.eulerAngles; }
            set { m_localRotation = Quaternion.Euler(value); }
        }

        public Vector3 lossyScale
        {
            get { return m_parent == null ? m_localScale : Vector3.Scale(m_parent.lossyScale, m_localScale); }
        }

        public Vector3 position
        {
            get { return m_parent == null ? m_localPosition : m_parent.TransformPoint(m_localPosition); }
            set { m_localPosition = m_parent == null ? value : m_parent.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return m_parent == null ? m_localRotation : m_parent.rotation * m_localRotation; }
            set
            {
                Quaternion q = Quaternion.Normalized(value);
                m_localRotation = m_parent == null ? q : Quaternion.Inverse(m_parent.rotation) * q;
            }
        }

        public Vector3 eulerAngles
        {
            get { return rotation.eulerAngles; }
            set { rotation = Quaternion.Euler(value); }
        }

        public Vector3 TransformPoint(Vector3 p)
        {
            return position + rotation * Vector3.Scale(lossyScale, p);
        }

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 s = lossyScale;
            Vector3 local = Quaternion.Inverse(rotation) * (p - position);
            return new Vector3(Div(local.x, s.x), Div(local.y, s.y), Div(local.z, s.z));
        }

        static float Div(float a, float b)
        {
            return b == 0 ? 0 : a / b;
        }

        public void SetParent(Transform newParent)
        {
            SetParent(newParent, true);
        }

        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            if (newParent == m_parent)
            {
                return;
            }
            Vector3 pos = position;
            Quaternion rot = rotation;
            Vector3 scale = lossyScale;
            if (m_parent != null)
            {
                m_parent.m_children.Remove(this);
            }
            m_parent = newParent;
            if (newParent != null)
            {
                newParent.m_children.Add(this);
            }
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
                Vector3 ps = newParent == null ? Vector3.one : newParent.lossyScale;
                m_localScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
            }
        }

        public Transform Find(string path)
        {
            Transform t = this;
            foreach (string part in path.Split('/'))
            {
                Transform next = null;
                foreach (Transform child in t.m_children)
                {
                    if (child.m_gameObject.name == part && !child.m_destroyed)
                    {
                        next = child;
                        break;
                    }
                }
                if (next == null)
                {
                    return null;
                }
                t = next;
            }
            return t;
        }

        public Transform GetChild(int index)
        {
            // An index out of range throws the list's ArgumentOutOfRangeException in this stub,
            // while Unity throws a UnityException reporting that the child is out of bounds.
            return m_children[index];
        }

        public int GetSiblingIndex()
        {
            // A root transform always gives 0 in this stub, while Unity gives its index among the
            // scene's root objects.
            return m_parent == null ? 0 : m_parent.m_children.IndexOf(this);
        }

        public IEnumerator GetEnumerator()
        {
            return m_children.ToArray().GetEnumerator();
        }
    }

    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float m_seconds;

        public WaitForSeconds(float seconds)
        {
            m_seconds = seconds;
        }
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current
        {
            get { return null; }
        }

        public bool MoveNext()
        {
            return keepWaiting;
        }

        public virtual void Reset()
        {
        }
    }

    public class AsyncOperation : YieldInstruction
    {
        public virtual bool isDone
        {
            // This stub always gives true, so a plain AsyncOperation yielded from a coroutine
            // never holds it past one step. In Unity, isDone stays false until the operation has
            // finished.
            get { return true; }
        }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_owner;
        internal string m_methodName;
        internal readonly Stack<IEnumerator> m_stack = new Stack<IEnumerator>();
        internal object m_waitingOn;
        internal double m_waitUntil;
        internal bool m_done;
        internal int m_startFrame;
    }
}

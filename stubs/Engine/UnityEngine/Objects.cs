// Stand-in for UnityEngine's object model: Object (destroyed-equals-null), GameObject, Component,
// Transform and Behaviour; Instantiate clones a tree and points references inside it at the copy.
// Find/FindChild and GetComponent make what the missing scene held.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        string m_Name = "";
        internal bool destroyed;

        public virtual string name
        {
            get { return m_Name; }
            set { m_Name = value; }
        }

        static bool IsNull(Object o)
        {
            return (object)o == null || o.destroyed;
        }

        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a);
            bool bn = IsNull(b);
            return an || bn ? an && bn : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public static implicit operator bool(Object o)
        {
            return !IsNull(o);
        }

        public override bool Equals(object o)
        {
            return o is Object ? this == (Object)o : o == null && destroyed;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override string ToString()
        {
            return name + " (" + GetType().FullName + ")";
        }

        // At the end of the current frame (EngineHost.Frame).
        public static void Destroy(Object obj)
        {
            if (!IsNull(obj))
            {
                EngineHost.pendingDestroy.Add(obj);
            }
        }

        public static void DontDestroyOnLoad(Object obj)
        {
            // One scene only: nothing is ever unloaded.
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            foreach (GameObject root in EngineHost.Roots)
            {
                foreach (GameObject go in root.transform.Subtree(false))
                {
                    foreach (Component c in go.components)
                    {
                        if (c is T && !c.destroyed && go.activeInHierarchy)
                        {
                            return (T)(object)c;
                        }
                    }
                }
            }
            return null;
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return Cloner.Clone(original, null);
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return Cloner.Clone(original, parent);
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool m_Active = true;
        readonly Transform m_Transform;

        public string tag = "Untagged";
        public int layer;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name)
        {
            this.name = name;
            m_Transform = (Transform)Create(typeof(Transform));
            EngineHost.roots.Add(this);
        }

        public Transform transform { get { return m_Transform; } }
        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return m_Active; } }

        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = m_Transform; t != null; t = t.parent)
                {
                    if (!t.gameObject.m_Active)
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        [Obsolete("use activeSelf / activeInHierarchy")]
        public bool active { get { return activeInHierarchy; } }

        public void SetActive(bool value)
        {
            if (m_Active == value || destroyed)
            {
                return;
            }
            bool was = activeInHierarchy;
            m_Active = value;
            if (was != activeInHierarchy)
            {
                EngineHost.ActivationChanged(this, !was);
            }
        }

        // Makes the component object without any lifecycle call; gameObject is set before its
        // constructor body runs.
        internal Component Create(Type type)
        {
            GameObject outer = Component.pendingOwner;
            Component.pendingOwner = this;
            Component c;
            try
            {
                c = (Component)Activator.CreateInstance(type, true);
            }
            catch (TargetInvocationException e)
            {
                throw e.InnerException ?? e;
            }
            finally
            {
                Component.pendingOwner = outer;
            }
            c.gameObject = this;
            components.Add(c);
            if (c is MonoBehaviour)
            {
                EngineHost.behaviours.Add((MonoBehaviour)c);
            }
            return c;
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type type)
        {
            Component c = Create(type);
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb != null && activeInHierarchy)
            {
                EngineHost.Activate(mb);
            }
            return c;
        }

        // Adds one when the object has none: the scene is not in the repo.
        public T GetComponent<T>() where T : Component
        {
            // Unity returns null when no component matches. Here only a destroyed object gives
            // null, and any other object gets a new component of the type that Concrete picks for
            // T.
            foreach (Component c in components)
            {
                if (c is T && !c.destroyed)
                {
                    return (T)c;
                }
            }
            if (destroyed)
            {
                return null;
            }
            return (T)AddComponent(Concrete(typeof(T)));
        }

        static readonly Dictionary<Type, Type> concrete = new Dictionary<Type, Type>();

        // For an abstract type, the non-abstract subclass in its own assembly with the shortest
        // name, then alphabetical.
        internal static Type Concrete(Type t)
        {
            if (!t.IsAbstract)
            {
                return t;
            }
            lock (concrete)
            {
                Type c;
                if (!concrete.TryGetValue(t, out c))
                {
                    c = t.Assembly.GetTypes()
                        .Where(x => !x.IsAbstract && !x.ContainsGenericParameters && t.IsAssignableFrom(x))
                        .OrderBy(x => x.Name.Length).ThenBy(x => x.Name, StringComparer.Ordinal)
                        .FirstOrDefault();
                    if (c == null)
                    {
                        throw new ArgumentException("no concrete component for " + t.FullName);
                    }
                    concrete[t] = c;
                }
                return c;
            }
        }

        public T[] GetComponents<T>() where T : Component
        {
            return components.Where(c => c is T && !c.destroyed).Cast<T>().ToArray();
        }

        public T GetComponentInChildren<T>() where T : Component
        {
            return GetComponentInChildren<T>(false, true);
        }

        // Unity looks at active objects only; the scene stand-in adds one to this object when
        // nothing is found (addIfNone).
        internal T GetComponentInChildren<T>(bool includeInactive, bool addIfNone) where T : Component
        {
            if (includeInactive || activeInHierarchy)
            {
                foreach (GameObject go in m_Transform.Subtree(includeInactive))
                {
                    foreach (Component c in go.components)
                    {
                        if (c is T && !c.destroyed)
                        {
                            return (T)c;
                        }
                    }
                }
            }
            return addIfNone && !destroyed ? GetComponent<T>() : null;
        }

        public T[] GetComponentsInChildren<T>() where T : Component
        {
            return GetComponentsInChildren<T>(false);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive) where T : Component
        {
            List<T> list = new List<T>();
            if (includeInactive || activeInHierarchy)
            {
                foreach (GameObject go in m_Transform.Subtree(includeInactive))
                {
                    list.AddRange(go.components.Where(c => c is T && !c.destroyed).Cast<T>());
                }
            }
            return list.ToArray();
        }
    }

    public class Component : Object
    {
        [ThreadStatic]
        internal static GameObject pendingOwner;

        GameObject m_GameObject;

        public Component()
        {
            m_GameObject = pendingOwner;
        }

        public GameObject gameObject
        {
            get { return m_GameObject; }
            internal set { m_GameObject = value; }
        }

        public Transform transform { get { return m_GameObject == null ? null : m_GameObject.transform; } }

        public override string name
        {
            get { return m_GameObject == null ? base.name : m_GameObject.name; }
            set
            {
                if (m_GameObject == null)
                {
                    base.name = value;
                }
                else
                {
                    m_GameObject.name = value;
                }
            }
        }

        public string tag
        {
            get { return m_GameObject.tag; }
            set { m_GameObject.tag = value; }
        }

        public T GetComponent<T>() where T : Component { return m_GameObject.GetComponent<T>(); }
        public T[] GetComponents<T>() where T : Component { return m_GameObject.GetComponents<T>(); }
        public T GetComponentInChildren<T>() where T : Component { return m_GameObject.GetComponentInChildren<T>(); }
        public T[] GetComponentsInChildren<T>() where T : Component { return m_GameObject.GetComponentsInChildren<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) where T : Component { return m_GameObject.GetComponentsInChildren<T>(includeInactive); }
    }

    public class Behaviour : Component
    {
        [SerializeField]
        bool m_Enabled = true;

        public bool enabled
        {
            get { return m_Enabled; }
            set
            {
                if (m_Enabled == value)
                {
                    return;
                }
                m_Enabled = value;
                MonoBehaviour mb = this as MonoBehaviour;
                if (mb != null && gameObject != null && gameObject.activeInHierarchy && !destroyed)
                {
                    if (value)
                    {
                        EngineHost.Activate(mb);
                    }
                    else
                    {
                        EngineHost.Disable(mb, false);
                    }
                }
            }
        }

        public bool isActiveAndEnabled { get { return m_Enabled && gameObject != null && gameObject.activeInHierarchy; } }
    }

    public class Transform : Component, IEnumerable
    {
        Transform m_Parent;
        internal readonly List<Transform> children = new List<Transform>();

        public Vector3 localPosition;
        public Vector3 localScale = Vector3.one;
        Quaternion m_LocalRotation = Quaternion.identity;
        Vector3 m_LocalEuler;

        public Quaternion localRotation
        {
            get { return m_LocalRotation; }
            set { m_LocalRotation = value; }
        }

        public Vector3 localEulerAngles
        {
            // Gives the angles last set here, so a later assignment to localRotation or rotation
            // leaves them stale; Unity derives the angles from the current rotation.
            get { return m_LocalEuler; }
            set
            {
                m_LocalEuler = value;
                m_LocalRotation = Quaternion.Euler(value.x, value.y, value.z);
            }
        }

        // Plain values: the world position is the sum of the local positions up the chain.
        public Vector3 position
        {
            // Unity also applies each parent's rotation and scale. Here both are ignored, so a
            // rotated or scaled parent gives the same world position as a plain one.
            get { return m_Parent == null ? localPosition : m_Parent.position + localPosition; }
            set { localPosition = m_Parent == null ? value : value - m_Parent.position; }
        }

        public Quaternion rotation
        {
            // Reads and writes the local rotation; in Unity, rotation is the world rotation,
            // combined with every parent's rotation.
            get { return m_LocalRotation; }
            set { m_LocalRotation = value; }
        }

        public Transform parent
        {
            get { return m_Parent; }
            set { SetParent(value); }
        }

        // Keeps the world position, as Unity does.
        public void SetParent(Transform p)
        {
            if (p == m_Parent)
            {
                return;
            }
            for (Transform t = p; t != null; t = t.m_Parent)
            {
                if (t == this)
                {
                    return;
                }
            }
            GameObject go = gameObject;
            bool was = go.activeInHierarchy;
            Vector3 world = position;
            if (m_Parent == null)
            {
                EngineHost.roots.Remove(go);
            }
            else
            {
                m_Parent.children.Remove(this);
            }
            m_Parent = p;
            if (p == null)
            {
                EngineHost.roots.Add(go);
            }
            else
            {
                p.children.Add(this);
            }
            position = world;
            if (was != go.activeInHierarchy)
            {
                EngineHost.ActivationChanged(go, !was);
            }
        }

        // Puts a fresh object under p keeping its local values (clones, Find).
        internal void AttachLocal(Transform p)
        {
            Vector3 local = localPosition;
            SetParent(p);
            localPosition = local;
        }

        public int childCount { get { return children.Count; } }

        public Transform GetChild(int index)
        {
            // An index out of range throws List's ArgumentOutOfRangeException; Unity throws a
            // UnityException.
            return children[index];
        }

        public IEnumerator GetEnumerator()
        {
            return children.ToList().GetEnumerator();
        }

        // '/'-separated path below this; a missing part is created (active), since the scene
        // that held it is not in the repo.
        public Transform Find(string path)
        {
            Transform t = this;
            foreach (string part in path.Split('/'))
            {
                if (part.Length == 0)
                {
                    continue;
                }
                Transform next = t.children.FirstOrDefault(c => c.name == part && !c.destroyed);
                // Unity's Find returns null for a missing child. Here the part is made as a new
                // active object under the parent, given the parent's layer and left at the local
                // origin, so Find never returns null.
                if (next == null)
                {
                    GameObject go = new GameObject(part);
                    go.layer = t.gameObject.layer;
                    go.transform.AttachLocal(t);
                    next = go.transform;
                }
                t = next;
            }
            return t;
        }

        public Transform FindChild(string path)
        {
            return Find(path);
        }

        internal IEnumerable<GameObject> Subtree(bool includeInactive)
        {
            yield return gameObject;
            foreach (Transform c in children.ToList())
            {
                if (includeInactive || c.gameObject.m_Active)
                {
                    foreach (GameObject go in c.Subtree(includeInactive))
                    {
                        yield return go;
                    }
                }
            }
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Method)]
    public sealed class ContextMenu : Attribute
    {
        /// <summary>
        /// The item name is dropped; Unity's ContextMenu keeps it as the Inspector menu entry.
        /// </summary>
        public ContextMenu(string itemName)
        {
        }
    }

    // Instantiate: copies the tree, then the serialised fields, pointing references inside the
    // tree at their copies; then Awake/OnEnable for the active copies.
    static class Cloner
    {
        static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();

        internal static T Clone<T>(T original, Transform parent) where T : Object
        {
            GameObject src = original is GameObject ? (GameObject)(object)original : ((Component)(object)original).gameObject;
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            GameObject copy = CopyTree(src, map);
            copy.name = src.name + "(Clone)";
            foreach (KeyValuePair<Object, Object> pair in map)
            {
                if (pair.Key is Component && !(pair.Key is Transform))
                {
                    CopyFields(pair.Key, pair.Value, map);
                }
            }
            if (parent != null)
            {
                copy.transform.AttachLocal(parent);
            }
            else
            {
                copy.transform.localPosition = src.transform.position;
            }
            if (copy.activeInHierarchy)
            {
                EngineHost.ActivationChanged(copy, true);
            }
            return (T)map[original];
        }

        static GameObject CopyTree(GameObject src, Dictionary<Object, Object> map)
        {
            GameObject go = new GameObject(src.name);
            go.m_Active = false;
            map[src] = go;
            go.tag = src.tag;
            go.layer = src.layer;
            Transform st = src.transform;
            Transform t = go.transform;
            map[st] = t;
            t.localPosition = st.localPosition;
            t.localScale = st.localScale;
            t.localEulerAngles = st.localEulerAngles;
            t.localRotation = st.localRotation;
            foreach (Component c in src.components.ToList())
            {
                if (!(c is Transform) && !c.destroyed)
                {
                    map[c] = go.Create(c.GetType());
                }
            }
            foreach (Transform child in st.children.ToList())
            {
                if (!child.destroyed)
                {
                    CopyTree(child.gameObject, map).transform.AttachLocal(t);
                }
            }
            go.m_Active = src.m_Active;
            return go;
        }

        static void CopyFields(Object from, Object to, Dictionary<Object, Object> map)
        {
            foreach (FieldInfo f in Fields(from.GetType()))
            {
                f.SetValue(to, Map(f.GetValue(from), map));
            }
        }

        static FieldInfo[] Fields(Type type)
        {
            lock (fieldCache)
            {
                FieldInfo[] fields;
                if (!fieldCache.TryGetValue(type, out fields))
                {
                    List<FieldInfo> list = new List<FieldInfo>();
                    for (Type t = type; t != null && t != typeof(Component) && t != typeof(Object); t = t.BaseType)
                    {
                        foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        {
                            bool marked = f.IsDefined(typeof(SerializeField), false);
                            if ((f.IsPublic && !f.IsDefined(typeof(NonSerializedAttribute), false) || marked) && !f.IsInitOnly && Serialisable(f.FieldType))
                            {
                                list.Add(f);
                            }
                        }
                    }
                    fields = list.ToArray();
                    fieldCache[type] = fields;
                }
                return fields;
            }
        }

        static bool Serialisable(Type t)
        {
            if (t.IsArray)
            {
                return t.GetArrayRank() == 1 && Plain(t.GetElementType());
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                return Plain(t.GetGenericArguments()[0]);
            }
            return Plain(t);
        }

        static bool Plain(Type t)
        {
            // Unity also serialises fields of classes marked Serializable and copies them to the
            // clone. Here such fields are left out of Fields, so the clone keeps whatever its
            // constructor gave it.
            return t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t);
        }

        static object Map(object v, Dictionary<Object, Object> map)
        {
            Object o = v as Object;
            Object mapped;
            if ((object)o != null)
            {
                return map.TryGetValue(o, out mapped) ? mapped : o;
            }
            Array a = v as Array;
            if (a != null)
            {
                Array n = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++)
                {
                    n.SetValue(Map(a.GetValue(i), map), i);
                }
                return n;
            }
            IList l = v as IList;
            if (l != null)
            {
                IList n = (IList)Activator.CreateInstance(v.GetType());
                foreach (object x in l)
                {
                    n.Add(Map(x, map));
                }
                return n;
            }
            return v;
        }
    }
}

// Stand-in for Unity's object model: Object, GameObject, Component, Transform, Behaviour, MonoBehaviour and the inspector attributes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public class HideInInspector : Attribute { }

    public class PropertyAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class HeaderAttribute : PropertyAttribute
    {
        public HeaderAttribute(string header) { }
    }

    public class Object
    {
        internal bool destroyed;
        string objectName;

        public virtual string name
        {
            get { return objectName; }
            set { objectName = value; }
        }

        static bool IsNull(Object o)
        {
            return ReferenceEquals(o, null) || o.destroyed;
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

        public static implicit operator bool(Object o)
        {
            return !IsNull(o);
        }

        public override bool Equals(object other)
        {
            return ReferenceEquals(this, other) || (other == null && destroyed);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override string ToString()
        {
            return name + " (" + GetType().Name + ")";
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return Cloner.Instantiate(original, null);
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return Cloner.Instantiate(original, parent);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            T clone = Cloner.Instantiate(original, null);
            Transform t = clone is GameObject g ? g.transform : ((Component)(Object)clone).transform;
            t.position = position;
            t.rotation = rotation;
            return clone;
        }

        public static void Destroy(Object obj)
        {
            Player.ScheduleDestroy(obj, 0);
        }

        public static void Destroy(Object obj, float t)
        {
            Player.ScheduleDestroy(obj, t);
        }

        public static void DestroyImmediate(Object obj)
        {
            Player.DestroyNow(obj);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go != null)
            {
                go.transform.root.gameObject.dontDestroy = true;
            }
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            foreach (GameObject go in Player.LiveObjects())
            {
                if (!go.activeInHierarchy)
                {
                    continue;
                }
                if (go is T g)
                {
                    return g;
                }
                foreach (Component c in go.components)
                {
                    if (c is T t)
                    {
                        return t;
                    }
                }
            }
            return null;
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelf = true;
        internal bool asset;
        internal bool placeholder;
        internal bool dontDestroy;
        internal long serial;
        string objectTag = "Untagged";

        public GameObject() : this("New Game Object") { }

        public GameObject(string name)
        {
            this.name = name;
            serial = Player.NextSerial();
            // Every object gets a RectTransform here, whereas Unity's new GameObject gets a plain
            // Transform.
            var t = new RectTransform();
            t.Attach(this);
            components.Add(t);
            Player.Register(this);
        }

        internal GameObject(string name, bool isAsset) : this(name)
        {
            asset = isAsset;
        }

        public Transform transform { get { return (Transform)components[0]; } }
        public GameObject gameObject { get { return this; } }
        public bool activeInHierarchy { get { return !destroyed && activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }

        internal bool IsAsset { get { return transform.root.gameObject.asset; } }

        public string tag
        {
            get { return objectTag; }
            // Any string is accepted; Unity throws when the tag is not defined in the tag manager.
            set { objectTag = value; }
        }

        /// <summary>
        /// Any int is stored; Unity accepts only layers 0 to 31 and reports an error otherwise.
        /// </summary>
        public int layer { get; set; }

        /// <summary>
        /// Only compares strings; Unity also reports an error for a tag that is not defined.
        /// </summary>
        public bool CompareTag(string value)
        {
            return objectTag == value;
        }

        public void SetActive(bool value)
        {
            if (activeSelf == value)
            {
                return;
            }
            bool was = activeInHierarchy;
            activeSelf = value;
            bool now = activeInHierarchy;
            if (was != now)
            {
                Player.ActiveChanged(this, now);
            }
        }

        public T GetComponent<T>() where T : class
        {
            foreach (Component c in components)
            {
                if (c is T t && !c.destroyed)
                {
                    return t;
                }
            }
            // Placeholder objects create a missing concrete component on demand; Unity's
            // GetComponent returns null instead.
            if (placeholder && typeof(Component).IsAssignableFrom(typeof(T)) && !typeof(T).IsAbstract)
            {
                return (T)(object)AddComponent(typeof(T));
            }
            return null;
        }

        public bool TryGetComponent<T>(out T component) where T : class
        {
            component = components.FirstOrDefault(c => c is T && !c.destroyed) as T;
            return component != null;
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type type)
        {
            Component c = AddComponentUnawoken(type);
            Player.Awaken(c);
            return c;
        }

        internal Component AddComponentUnawoken(Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type))
            {
                return transform;
            }
            var c = (Component)Activator.CreateInstance(type, true);
            c.Attach(this);
            components.Add(c);
            return c;
        }

        /// <summary>
        /// A component without the method is skipped silently; Unity's SendMessage by default logs
        /// an error when no component receives it.
        /// </summary>
        public void SendMessage(string methodName, object value)
        {
            foreach (Component c in components.ToArray())
            {
                MethodInfo m = c.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                if (m != null)
                {
                    m.Invoke(c, m.GetParameters().Length == 0 ? null : new[] { value });
                }
            }
        }
    }

    public class Component : Object
    {
        GameObject owner;

        internal void Attach(GameObject go)
        {
            owner = go;
        }

        public GameObject gameObject { get { return owner; } }
        public Transform transform { get { return owner == null ? null : owner.transform; } }

        public override string name
        {
            get { return owner == null ? base.name : owner.name; }
            set { if (owner != null) owner.name = value; }
        }

        public string tag
        {
            get { return owner.tag; }
            set { owner.tag = value; }
        }

        public T GetComponent<T>() where T : class
        {
            return owner.GetComponent<T>();
        }

        public bool CompareTag(string value)
        {
            return owner.CompareTag(value);
        }

        public void SendMessage(string methodName, object value)
        {
            owner.SendMessage(methodName, value);
        }
    }

    public class Behaviour : Component
    {
        [SerializeField]
        bool isEnabled = true;

        public bool enabled
        {
            get { return isEnabled; }
            set
            {
                if (isEnabled == value)
                {
                    return;
                }
                isEnabled = value;
                Player.EnabledChanged(this, value);
            }
        }

        public bool isActiveAndEnabled { get { return isEnabled && gameObject != null && gameObject.activeInHierarchy; } }
    }

    public class MonoBehaviour : Behaviour
    {
        internal readonly List<Coroutine> coroutines = new List<Coroutine>();

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return Coroutine.Start(this, routine, null);
        }

        public Coroutine StartCoroutine(string methodName)
        {
            MethodInfo m = null;
            for (Type t = GetType(); t != null && m == null; t = t.BaseType)
            {
                m = t.GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
            }
            if (m == null)
            {
                Debug.Log("Coroutine '" + methodName + "' couldn't be started");
                return null;
            }
            return Coroutine.Start(this, (IEnumerator)m.Invoke(this, null), methodName);
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null)
            {
                routine.Stop();
            }
        }

        public void StopCoroutine(IEnumerator routine)
        {
            foreach (Coroutine c in coroutines.ToArray())
            {
                if (c.Root == routine)
                {
                    c.Stop();
                }
            }
        }

        public void StopCoroutine(string methodName)
        {
            foreach (Coroutine c in coroutines.ToArray())
            {
                if (c.MethodName == methodName)
                {
                    c.Stop();
                }
            }
        }

        public void StopAllCoroutines()
        {
            foreach (Coroutine c in coroutines.ToArray())
            {
                c.Stop();
            }
        }

        public static void print(object message)
        {
            Debug.Log(message);
        }
    }

    public class Transform : Component, IEnumerable
    {
        Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();
        Vector3 local;
        Vector3 scale = Vector3.one;
        Quaternion localRot = Quaternion.identity;

        public Transform parent
        {
            get { return parentTransform; }
            set { SetParent(value); }
        }

        public Transform root { get { return parentTransform == null ? this : parentTransform.root; } }
        /// <summary>
        /// Placeholders report at least one child, which GetChild then creates; Unity counts only
        /// real children.
        /// </summary>
        public int childCount { get { return gameObject.placeholder ? Math.Max(children.Count, 1) : children.Count; } }

        public Vector3 localPosition
        {
            get { return local; }
            set { local = value; }
        }

        public Vector3 localScale
        {
            get { return scale; }
            set { scale = value; }
        }

        public Vector3 lossyScale
        {
            get
            {
                Vector3 p = parentTransform == null ? Vector3.one : parentTransform.lossyScale;
                return new Vector3(p.x * scale.x, p.y * scale.y, p.z * scale.z);
            }
        }

        /// <summary>
        /// Applies the parent's scale and offset but not its rotation; Unity's position also
        /// rotates by the parents.
        /// </summary>
        public Vector3 position
        {
            get
            {
                if (parentTransform == null)
                {
                    return local;
                }
                Vector3 s = parentTransform.lossyScale;
                return parentTransform.position + new Vector3(local.x * s.x, local.y * s.y, local.z * s.z);
            }
            set
            {
                if (parentTransform == null)
                {
                    local = value;
                    return;
                }
                Vector3 s = parentTransform.lossyScale;
                Vector3 d = value - parentTransform.position;
                local = new Vector3(Div(d.x, s.x), Div(d.y, s.y), Div(d.z, s.z));
            }
        }

        static float Div(float a, float b)
        {
            return b == 0 ? 0 : a / b;
        }

        /// <summary>
        /// Returns the local rotation; Unity's rotation combines it with every parent's rotation.
        /// </summary>
        public Quaternion rotation
        {
            get { return localRot; }
            set { localRot = value; }
        }

        public Quaternion localRotation
        {
            get { return localRot; }
            set { localRot = value; }
        }

        public Vector3 eulerAngles
        {
            get { return localRot.euler; }
            set { localRot.euler = value; }
        }

        /// <summary>
        /// Always world forward, ignoring the rotation; Unity's forward turns with the transform.
        /// </summary>
        public Vector3 forward { get { return Vector3.forward; } }

        /// <summary>
        /// Adds the angles to the stored Euler angles instead of composing rotations in local space
        /// as Unity does.
        /// </summary>
        public void Rotate(Vector3 eulers)
        {
            localRot.euler = localRot.euler + eulers;
        }

        public void SetParent(Transform p)
        {
            SetParent(p, true);
        }

        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == parentTransform)
            {
                return;
            }
            Vector3 world = position;
            bool was = gameObject.activeInHierarchy;
            Player.Changed();
            if (parentTransform != null)
            {
                parentTransform.children.Remove(this);
            }
            parentTransform = p;
            if (p != null)
            {
                p.children.Add(this);
                if (!p.gameObject.IsAsset && gameObject.asset)
                {
                    gameObject.asset = false;
                }
            }
            if (worldPositionStays)
            {
                position = world;
            }
            bool now = gameObject.activeInHierarchy;
            if (was != now)
            {
                Player.ActiveChanged(gameObject, now);
            }
        }

        public Transform GetChild(int index)
        {
            if (index >= children.Count && gameObject.placeholder)
            {
                while (children.Count <= index)
                {
                    var go = new GameObject(name + "_" + children.Count) { placeholder = true };
                    go.transform.SetParent(this, false);
                    Player.AwakenTree(go);
                }
            }
            // Past the end on a non-placeholder this throws ArgumentOutOfRangeException, where
            // Unity throws a UnityException for an out-of-bounds child.
            return children[index];
        }

        public IEnumerator GetEnumerator()
        {
            return children.ToList().GetEnumerator();
        }
    }

    public class RectTransform : Transform
    {
        Vector2 size = new Vector2(100, 100);

        /// <summary>
        /// Maps straight to localPosition; Unity's anchoredPosition is measured from the anchor
        /// reference point, which this stub does not model.
        /// </summary>
        public Vector2 anchoredPosition
        {
            get { return localPosition; }
            set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
        }

        public Vector2 sizeDelta
        {
            get { return size; }
            set { size = value; }
        }

        /// <summary>
        /// Centred on the size as if the pivot were in the middle and sizeDelta were the full size;
        /// Unity also takes the anchors into account.
        /// </summary>
        public Rect rect { get { return new Rect(-size.x / 2, -size.y / 2, size.x, size.y); } }
    }
}

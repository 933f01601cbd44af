// Stand-in for the Unity engine, not the real one: objects, components, transforms, coroutines,
// Instantiate's cloning and placeholders (the frame loop is in EngineHost.cs).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        static int nextId;
        internal readonly int id = ++nextId;
        internal bool destroyed;
        string m_name = "";

        public string name
        {
            get
            {
                var c = this as Component;
                return c != null && c.m_gameObject != null ? c.m_gameObject.name : m_name;
            }
            set
            {
                var c = this as Component;
                if (c != null && c.m_gameObject != null)
                {
                    c.m_gameObject.name = value;
                }
                else
                {
                    m_name = value;
                }
            }
        }

        static bool IsNull(Object o) { return (object)o == null || o.destroyed; }

        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            if (an || bn)
            {
                return an && bn && ((object)a == null || (object)b == null || ReferenceEquals(a, b));
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return !IsNull(o); }
        public override bool Equals(object other) { return (other == null || other is Object) && this == (Object)other; }
        public override int GetHashCode() { return id; }
        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        public static void Destroy(Object obj, float t = 0f)
        {
            if ((object)obj != null)
            {
                Host.ScheduleDestroy(obj, t);
            }
        }

        public static void DestroyObject(Object obj, float t = 0f)
        {
            Destroy(obj, t);
        }

        /// <summary>
        /// Does nothing in this stub; in Unity it keeps the object alive across scene loads.
        /// </summary>
        public static void DontDestroyOnLoad(Object target)
        {
        }

        public static T Instantiate<T>(T original) where T : Object { return (T)Cloner.Instantiate(original, null); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Cloner.Instantiate(original, Tuple.Create(position, rotation)); }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal readonly RectTransform m_transform;
        internal bool m_activeSelf = true;
        internal bool activeState;    // the activeInHierarchy that the lifecycle last acted on
        internal bool isAsset;
        internal bool isPlaceholder;
        internal bool destroying;

        public GameObject(string name) : this(name, false)
        {
        }

        internal GameObject(string name, bool asset)
        {
            this.name = name;
            isAsset = asset;
            // Every GameObject gets a RectTransform in this stub, while Unity's new GameObject
            // gets a plain Transform.
            m_transform = new RectTransform();
            m_transform.m_gameObject = this;
            components.Add(m_transform);
            if (!asset)
            {
                Host.roots.Add(this);
            }
            activeState = activeInHierarchy;
        }

        public Transform transform { get { return m_transform; } }
        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return m_activeSelf; } }

        public bool activeInHierarchy
        {
            get
            {
                if (!m_activeSelf || isAsset || destroyed || destroying)
                {
                    return false;
                }
                var p = m_transform.m_parent;
                return p == null || p.m_gameObject.activeInHierarchy;
            }
        }

        public void SetActive(bool value)
        {
            if (m_activeSelf == value)
            {
                return;
            }
            m_activeSelf = value;
            Host.Refresh(this);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type componentType)
        {
            if (typeof(Transform).IsAssignableFrom(componentType))
            {
                return m_transform;
            }
            // Only the first type named by each RequireComponent is added here; Unity also adds
            // the second and third.
            foreach (RequireComponent req in componentType.GetCustomAttributes(typeof(RequireComponent), true))
            {
                if (req.m_Type0 != null && FindComponent(req.m_Type0) == null)
                {
                    AddComponent(req.m_Type0);
                }
            }
            var c = (Component)Activator.CreateInstance(componentType, true);
            c.m_gameObject = this;
            components.Add(c);
            // On a placeholder, the new component's empty object fields are filled with blank
            // children, which Unity's AddComponent never does.
            if (isPlaceholder)
            {
                Placeholders.Fill(c);
            }
            var mb = c as MonoBehaviour;
            if (mb != null && !isAsset)
            {
                Host.behaviours.Add(mb);
                if (activeState && !c.destroyed)
                {
                    Host.Activate(mb);
                }
            }
            return c;
        }

        internal Component FindComponent(Type t)
        {
            foreach (var c in components)
            {
                if (!c.destroyed && t.IsInstanceOfType(c))
                {
                    return c;
                }
            }
            return null;
        }

        public Component GetComponent(Type type)
        {
            var c = FindComponent(type);
            // Unity returns null for a missing component; here a live placeholder gets the
            // component added and returned instead.
            if (c == null && isPlaceholder && !destroyed && typeof(Component).IsAssignableFrom(type) && !type.IsAbstract)
            {
                c = AddComponent(type);
            }
            return c;
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

        public T[] GetComponents<T>()
        {
            return components.Where(c => !c.destroyed && c is T).Cast<T>().ToArray();
        }

        public static GameObject Find(string name)
        {
            return Host.Find(name);
        }
    }

    public class Component : Object
    {
        internal GameObject m_gameObject;

        public GameObject gameObject { get { return m_gameObject; } }
        public Transform transform { get { return m_gameObject == null ? null : m_gameObject.transform; } }

        public T GetComponent<T>() { return m_gameObject.GetComponent<T>(); }
        public T[] GetComponents<T>() { return m_gameObject.GetComponents<T>(); }

        public T GetComponentInParent<T>()
        {
            // Searches inactive parents too, whereas Unity's GetComponentInParent by default
            // returns components on active GameObjects only.
            for (Transform t = m_gameObject.m_transform; t != null; t = t.m_parent)
            {
                var c = t.m_gameObject.GetComponents<T>();
                if (c.Length > 0)
                {
                    return c[0];
                }
            }
            return default(T);
        }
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
                var mb = this as MonoBehaviour;
                if (mb != null && mb.awoken && !destroyed && m_gameObject.activeState)
                {
                    if (value)
                    {
                        Host.Activate(mb);
                    }
                    else
                    {
                        Host.Disable(mb);
                    }
                }
            }
        }

        public bool isActiveAndEnabled { get { return m_Enabled && m_gameObject != null && m_gameObject.activeInHierarchy; } }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken;
        internal bool started;
        internal bool enableCalled;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null)
            {
                throw new NullReferenceException("routine is null");
            }
            if (destroyed || !m_gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            var co = new Coroutine(this, routine);
            Host.coroutines.Add(co);
            Host.Step(co);
            return co;
        }

        public void StopAllCoroutines()
        {
            foreach (var co in Host.coroutines)
            {
                if (co.owner == this)
                {
                    co.done = true;
                }
            }
        }

        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            Host.invokes.Add(new Host.Invocation { target = this, method = methodName, due = Host.time + time, rate = repeatRate });
        }

        public void CancelInvoke(string methodName)
        {
            Host.invokes.RemoveAll(i => i.target == this && i.method == methodName);
        }
    }

    public class Transform : Component
    {
        internal Transform m_parent;
        internal readonly List<Transform> children = new List<Transform>();
        [SerializeField]
        Vector3 m_LocalPosition;
        [SerializeField]
        Quaternion m_LocalRotation = Quaternion.identity;
        [SerializeField]
        Vector3 m_LocalScale = Vector3.one;

        internal Transform()
        {
        }

        public Transform parent { get { return m_parent; } }

        public Transform root
        {
            get
            {
                var t = this;
                while (t.m_parent != null)
                {
                    t = t.m_parent;
                }
                return t;
            }
        }

        public int childCount { get { return children.Count; } }

        public Vector3 localPosition { get { return m_LocalPosition; } set { m_LocalPosition = value; } }
        /// <summary>
        /// In this stub localRotation can only be set and eulerAngles can only be read; Unity
        /// allows both getting and setting for each.
        /// </summary>
        public Quaternion localRotation { set { m_LocalRotation = value; } }
        public Vector3 localScale { get { return m_LocalScale; } set { m_LocalScale = value; } }

        public Vector3 position
        {
            get { return m_parent == null ? m_LocalPosition : m_parent.TransformPoint(m_LocalPosition); }
            set { m_LocalPosition = m_parent == null ? value : m_parent.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return m_parent == null ? m_LocalRotation : m_parent.rotation * m_LocalRotation; }
            set { m_LocalRotation = m_parent == null ? value : Quaternion.Inverse(m_parent.rotation) * value; }
        }

        public Vector3 eulerAngles { get { return rotation.eulerAngles; } }

        public Vector3 lossyScale
        {
            get { return m_parent == null ? m_LocalScale : Vector3.Scale(m_parent.lossyScale, m_LocalScale); }
        }

        public Vector3 TransformPoint(Vector3 p)
        {
            var v = m_LocalPosition + m_LocalRotation * Vector3.Scale(m_LocalScale, p);
            return m_parent == null ? v : m_parent.TransformPoint(v);
        }

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            var v = m_parent == null ? p : m_parent.InverseTransformPoint(p);
            v = Quaternion.Inverse(m_LocalRotation) * (v - m_LocalPosition);
            return new Vector3(Div(v.x, m_LocalScale.x), Div(v.y, m_LocalScale.y), Div(v.z, m_LocalScale.z));
        }

        static float Div(float a, float b) { return b == 0 ? 0 : a / b; }

        public void SetParent(Transform p)
        {
            SetParent(p, true);
        }

        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == m_parent)
            {
                return;
            }
            for (var t = p; t != null; t = t.m_parent)
            {
                if (t == this)
                {
                    Debug.LogError("Can't make a transform its own ancestor.");
                    return;
                }
            }
            Vector3 pos = position, scale = lossyScale;
            Quaternion rot = rotation;
            Host.Detach(this);
            m_parent = p;
            if (p == null)
            {
                if (!m_gameObject.isAsset)
                {
                    Host.roots.Add(m_gameObject);
                }
            }
            else
            {
                p.children.Add(this);
            }
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
                var ps = p == null ? Vector3.one : p.lossyScale;
                m_LocalScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
            }
            Host.Refresh(m_gameObject);
        }

        public Transform GetChild(int index)
        {
            // On a placeholder, an index past the end first creates blank children named Child0,
            // Child1 and so on up to it, so GetChild(2) on a childless one makes three. Unity
            // throws for any index out of range, as this stub still does for other objects and for
            // negative indexes.
            while (m_gameObject.isPlaceholder && index >= children.Count && index >= 0)
            {
                Placeholders.NewChild(m_gameObject, "Child" + children.Count);
            }
            if (index < 0 || index >= children.Count)
            {
                throw new UnityException("Transform child out of bounds");
            }
            return children[index];
        }

        public Transform Find(string n)
        {
            var t = this;
            foreach (var part in n.Split('/'))
            {
                var next = t.children.FirstOrDefault(c => c.name == part);
                if (next == null)
                {
                    // When Find is called on a placeholder, a missing part of the path is created
                    // as a blank child and the search goes on; Unity returns null instead.
                    if (!m_gameObject.isPlaceholder)
                    {
                        return null;
                    }
                    next = Placeholders.NewChild(t.m_gameObject, part).transform;
                }
                t = next;
            }
            return t;
        }

        public void SetSiblingIndex(int index)
        {
            if (m_parent != null)
            {
                var list = m_parent.children;
                list.Remove(this);
                list.Insert(Math.Max(0, Math.Min(index, list.Count)), this);
            }
            else if (Host.roots.Remove(m_gameObject))
            {
                Host.roots.Insert(Math.Max(0, Math.Min(index, Host.roots.Count)), m_gameObject);
            }
        }

        public void SetAsLastSibling() { SetSiblingIndex(int.MaxValue); }

        public void LookAt(Vector3 worldPosition)
        {
            var forward = worldPosition - position;
            if (forward.sqrMagnitude > 1E-10f)
            {
                rotation = Quaternion.LookRotation(forward, Vector3.up);
            }
        }

        public void Rotate(Vector3 axis, float angle)
        {
            m_LocalRotation = m_LocalRotation * Quaternion.AngleAxis(angle, axis);
        }
    }

    public sealed class RectTransform : Transform
    {
        public enum Axis
        {
            Horizontal = 0,
            Vertical = 1
        }

        [SerializeField]
        Vector2 m_SizeDelta = new Vector2(100, 100);
        [SerializeField]
        Vector2 m_Pivot = new Vector2(0.5f, 0.5f);

        internal RectTransform()
        {
        }

        // Anchors are taken to meet at the parent's pivot: anchoredPosition is localPosition's x, y.
        public Vector2 anchoredPosition
        {
            get { return localPosition; }
            set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
        }

        public Vector2 sizeDelta { get { return m_SizeDelta; } set { m_SizeDelta = value; } }

        public Rect rect
        {
            get { return new Rect(-m_Pivot.x * m_SizeDelta.x, -m_Pivot.y * m_SizeDelta.y, m_SizeDelta.x, m_SizeDelta.y); }
        }

        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            if (axis == Axis.Horizontal)
            {
                m_SizeDelta.x = size;
            }
            else
            {
                m_SizeDelta.y = size;
            }
        }
    }

    public static class RectTransformUtility
    {
        public static Bounds CalculateRelativeRectTransformBounds(Transform root, Transform child)
        {
            // Only the child's own rect is measured; Unity also takes in the rects of the child's
            // active descendants.
            var rt = child as RectTransform;
            if (rt == null)
            {
                return new Bounds(Vector3.zero, Vector3.zero);
            }
            var r = rt.rect;
            var corners = new[]
            {
                new Vector3(r.xMin, r.yMin), new Vector3(r.xMin, r.yMax), new Vector3(r.xMax, r.yMax), new Vector3(r.xMax, r.yMin)
            };
            var first = root.InverseTransformPoint(child.TransformPoint(corners[0]));
            var b = new Bounds(first, Vector3.zero);
            foreach (var c in corners)
            {
                b.Encapsulate(root.InverseTransformPoint(child.TransformPoint(c)));
            }
            return b;
        }
    }

    public sealed class PolygonCollider2D : Behaviour
    {
        [SerializeField]
        Vector2[] m_Points = new Vector2[0];

        /// <summary>
        /// points can only be set here, and the array is copied; Unity's points also has a getter.
        /// </summary>
        public Vector2[] points { set { m_Points = value == null ? new Vector2[0] : (Vector2[])value.Clone(); } }

        public bool OverlapPoint(Vector2 point)
        {
            Vector2 p = transform.InverseTransformPoint(new Vector3(point.x, point.y, transform.position.z));
            bool inside = false;
            for (int i = 0, j = m_Points.Length - 1; i < m_Points.Length; j = i++)
            {
                Vector2 a = m_Points[i], b = m_Points[j];
                if ((a.y > p.y) != (b.y > p.y) && p.x < (b.x - a.x) * (p.y - a.y) / (b.y - a.y) + a.x)
                {
                    inside = !inside;
                }
            }
            return inside;
        }
    }

    public class Camera : Behaviour
    {
        // No scene camera is tagged MainCamera in the stand-in.
        public static Camera main { get { return null; } }
    }

    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object wait;
        internal int waitFrame;
        internal double waitUntil;
        internal bool endOfFrame;
        internal bool done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            stack.Push(routine);
        }
    }

    public class UnityException : Exception
    {
        public UnityException(string message) : base(message)
        {
        }
    }

    // Clones a GameObject hierarchy with its components, copying serialized fields.
    static class Cloner
    {
        internal static Object Instantiate(Object original, Tuple<Vector3, Quaternion> pose)
        {
            var srcGo = original == null ? null : original as GameObject ?? (original as Component).m_gameObject;
            if (srcGo == null)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            var map = new Dictionary<Object, Object>();
            var pairs = new List<KeyValuePair<Component, Component>>();
            var clone = CloneTree(srcGo, map, pairs);
            foreach (var pair in pairs)
            {
                var receiver = pair.Key as ISerializationCallbackReceiver;
                if (receiver != null)
                {
                    receiver.OnBeforeSerialize();
                }
                CopyFields(pair.Key, pair.Value, map);
                receiver = pair.Value as ISerializationCallbackReceiver;
                if (receiver != null)
                {
                    receiver.OnAfterDeserialize();
                }
            }
            clone.name = srcGo.name + "(Clone)";
            var t = clone.m_transform;
            Host.roots.Add(clone);
            if (pose != null)
            {
                t.position = pose.Item1;
                t.rotation = pose.Item2;
            }
            foreach (var pair in pairs)
            {
                var mb = pair.Value as MonoBehaviour;
                if (mb != null)
                {
                    Host.behaviours.Add(mb);
                }
            }
            Host.Refresh(clone);
            return map[original];
        }

        static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map, List<KeyValuePair<Component, Component>> pairs)
        {
            var go = new GameObject(src.name, true);
            go.isAsset = false;
            go.isPlaceholder = src.isPlaceholder;
            go.m_activeSelf = src.m_activeSelf;
            go.activeState = false;
            map[src] = go;
            foreach (var c in src.components)
            {
                if (c.destroyed)
                {
                    continue;
                }
                Component nc;
                if (c is Transform)
                {
                    nc = go.m_transform;
                }
                else
                {
                    nc = (Component)Activator.CreateInstance(c.GetType(), true);
                    nc.m_gameObject = go;
                    go.components.Add(nc);
                }
                map[c] = nc;
                pairs.Add(new KeyValuePair<Component, Component>(c, nc));
            }
            foreach (var child in src.m_transform.children)
            {
                var cc = CloneTree(child.m_gameObject, map, pairs);
                cc.m_transform.m_parent = go.m_transform;
                go.m_transform.children.Add(cc.m_transform);
            }
            return go;
        }

        static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();

        internal static FieldInfo[] SerializedFields(Type type)
        {
            FieldInfo[] result;
            if (!fieldCache.TryGetValue(type, out result))
            {
                var list = new List<FieldInfo>();
                for (var t = type; t != null && t != typeof(Object); t = t.BaseType)
                {
                    foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if ((f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && !f.IsNotSerialized && !f.IsInitOnly
                            && !typeof(Delegate).IsAssignableFrom(f.FieldType))
                        {
                            list.Add(f);
                        }
                    }
                }
                result = fieldCache[type] = list.ToArray();
            }
            return result;
        }

        static void CopyFields(object src, object dst, Dictionary<Object, Object> map)
        {
            foreach (var f in SerializedFields(src.GetType()))
            {
                object value;
                if (TryCopy(f.FieldType, f.GetValue(src), map, out value))
                {
                    f.SetValue(dst, value);
                }
            }
        }

        static bool Plain(Type t)
        {
            return t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t);
        }

        static object CopyPlain(object v, Dictionary<Object, Object> map)
        {
            var o = v as Object;
            Object mapped;
            return o != null && map.TryGetValue(o, out mapped) ? mapped : v;
        }

        static bool TryCopy(Type type, object value, Dictionary<Object, Object> map, out object result)
        {
            result = null;
            if (Plain(type))
            {
                result = CopyPlain(value, map);
                return true;
            }
            if (type.IsArray && type.GetArrayRank() == 1 && Plain(type.GetElementType()))
            {
                var a = value as Array;
                // A null array or list stays null in the clone, as does a null string, whereas
                // Unity's serialization gives an empty array, list or string.
                if (a != null)
                {
                    var copy = Array.CreateInstance(type.GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++)
                    {
                        copy.SetValue(CopyPlain(a.GetValue(i), map), i);
                    }
                    result = copy;
                }
                return true;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>) && Plain(type.GetGenericArguments()[0]))
            {
                var l = value as IList;
                if (l != null)
                {
                    var copy = (IList)Activator.CreateInstance(type);
                    foreach (var item in l)
                    {
                        copy.Add(CopyPlain(item, map));
                    }
                    result = copy;
                }
                return true;
            }
            // Fields of any other type, such as a [Serializable] class, are not copied and keep
            // the value set by the clone's constructor; Unity copies such fields by value.
            return false;
        }
    }

    // Placeholders stand for the missing prefabs: they answer lookups as the prefab would.
    static class Placeholders
    {
        const int ArrayLength = 14;
        const int MaxDepth = 4;
        static int depth;

        internal static GameObject NewChild(GameObject parent, string name)
        {
            var go = new GameObject(name, true);
            go.isAsset = parent.isAsset;
            go.isPlaceholder = true;
            go.m_transform.m_parent = parent.m_transform;
            parent.m_transform.children.Add(go.m_transform);
            go.activeState = false;
            Host.Refresh(go);
            return go;
        }

        static bool Fillable(Type t)
        {
            return t == typeof(GameObject) || (typeof(Component).IsAssignableFrom(t) && !t.IsAbstract);
        }

        static object Blank(GameObject parent, Type t, string name)
        {
            var child = NewChild(parent, name);
            return t == typeof(GameObject) ? (object)child : child.GetComponent(t);
        }

        /// <summary>
        /// Unity's AddComponent leaves fields as they are. Here each null GameObject or concrete
        /// component field, and each null or empty one-dimensional array of them, gets blank
        /// children; arrays get 14 elements named field0 to field13. Fields declared in the
        /// engine's own types are skipped. A fill can add components that are filled in turn, and
        /// depth stops this nesting at four levels.
        /// </summary>
        internal static void Fill(Component c)
        {
            if (depth >= MaxDepth)
            {
                return;
            }
            depth++;
            try
            {
                var go = c.m_gameObject;
                foreach (var f in Cloner.SerializedFields(c.GetType()))
                {
                    if (f.DeclaringType.Assembly == typeof(Object).Assembly)
                    {
                        continue;
                    }
                    var t = f.FieldType;
                    var value = f.GetValue(c);
                    if (Fillable(t) && value == null)
                    {
                        // A control sits in a row inside a panel, as in the prefabs (PracticeMode hides the panel).
                        var parent = typeof(UI.Selectable).IsAssignableFrom(t) ? NewChild(NewChild(go, f.Name + "Panel"), f.Name + "Row") : go;
                        f.SetValue(c, Blank(parent, t, f.Name));
                    }
                    else if (t.IsArray && t.GetArrayRank() == 1 && Fillable(t.GetElementType()) && (value == null || ((Array)value).Length == 0))
                    {
                        var a = Array.CreateInstance(t.GetElementType(), ArrayLength);
                        for (int i = 0; i < ArrayLength; i++)
                        {
                            a.SetValue(Blank(go, t.GetElementType(), f.Name + i), i);
                        }
                        f.SetValue(c, a);
                    }
                }
            }
            finally
            {
                depth--;
            }
        }
    }
}

// Stand-in for the Unity engine, not the real one: the frame loop, the lifecycle messages, and Host,
// the controls for the start program and the tests.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    /// <summary>
    /// Runs an imitation of Unity's player loop one call at a time, so the start program and the
    /// tests decide when each frame happens. Each Frame sends Start to new behaviours, then
    /// FixedUpdate, BeforeUpdate, Update, due invokes, waiting coroutines, LateUpdate, due destroys
    /// and end-of-frame coroutines, in that order. FixedUpdate is sent exactly once per frame,
    /// whereas Unity sends it on its own fixed timestep, zero or more times a frame. Reset clears
    /// every list and static state so the next test starts from an empty scene.
    /// </summary>
    public static class Host
    {
        public static float FrameTime = 1f / 60f;
        public static bool QuitRequested { get; internal set; }
        public static string LastOpenedUrl { get; internal set; }

        // Raised each frame before Update: audio and tweens advance.
        internal static event Action BeforeUpdate;
        // Raised by Reset: stand-ins drop their state.
        internal static event Action Resetting;

        internal static readonly List<GameObject> roots = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Invocation> invokes = new List<Invocation>();
        static readonly List<KeyValuePair<Object, double>> pendingDestroys = new List<KeyValuePair<Object, double>>();
        internal static double time;
        internal static float deltaTime = 1f / 60f;
        internal static int frameCount;

        internal class Invocation
        {
            public MonoBehaviour target;
            public string method;
            public double due;
            public float rate;
        }

        public static void Frame()
        {
            frameCount++;
            // deltaTime and time move by exactly FrameTime every frame, where Unity measures the
            // real time between frames.
            deltaTime = FrameTime;
            time += FrameTime;
            Input.NextFrame();
            for (int pass = 0; pass < 8; pass++)
            {
                bool any = false;
                foreach (var mb in behaviours.ToArray())
                {
                    if (!mb.started && Runnable(mb))
                    {
                        mb.started = true;
                        any = true;
                        Send(mb, "Start");
                    }
                }
                if (!any)
                {
                    break;
                }
            }
            SendAll("FixedUpdate");
            Raise(BeforeUpdate);
            SendAll("Update");
            RunInvokes();
            foreach (var co in coroutines.ToArray())
            {
                if (!co.done && !co.endOfFrame && co.waitFrame < frameCount && Ready(co))
                {
                    Step(co);
                }
            }
            SendAll("LateUpdate");
            foreach (var pending in pendingDestroys.ToArray())
            {
                if (pending.Value <= time + 1e-6)
                {
                    pendingDestroys.Remove(pending);
                    DestroyNow(pending.Key);
                }
            }
            foreach (var co in coroutines.ToArray())
            {
                if (!co.done && co.endOfFrame)
                {
                    co.endOfFrame = false;
                    Step(co);
                }
            }
            coroutines.RemoveAll(c => c.done);
        }

        public static void Run(float seconds)
        {
            int frames = (int)Math.Ceiling(seconds / FrameTime - 1e-4);
            for (int i = 0; i < frames; i++)
            {
                Frame();
            }
        }

        public static void Press(KeyCode key)
        {
            Input.queued.Add(key);
        }

        public static void SetMouse(Vector3 position, bool button)
        {
            Input.mousePos = position;
            Input.mouseButton = button;
        }

        public static void Click(GameObject go)
        {
            var pos = (Vector2)go.transform.position;
            SetMouse(pos, true);
            // The only hit test is that no ICanvasRaycastFilter on go refuses the mouse position,
            // with eventCamera always null; Unity's event system instead raycasts against graphics
            // and colliders and sends the press to whatever is on top.
            bool hit = RaycastValid(go);
            var data = new PointerEventData { position = pos, pressPosition = pos };
            if (hit)
            {
                Execute<IPointerDownHandler>(go, h => h.OnPointerDown(data));
            }
            SetMouse(pos, false);
            if (hit)
            {
                Execute<IPointerUpHandler>(go, h => h.OnPointerUp(data));
                Execute<IPointerClickHandler>(go, h => h.OnPointerClick(data));
            }
        }

        public static void Drag(GameObject go, float dx, float dy)
        {
            const int steps = 10;
            var start = (Vector2)go.transform.position;
            var step = new Vector2(dx / steps, dy / steps);
            SetMouse(start, true);
            bool hit = RaycastValid(go);
            var data = new PointerEventData { position = start, pressPosition = start };
            if (hit)
            {
                Execute<IPointerDownHandler>(go, h => h.OnPointerDown(data));
            }
            Frame();
            for (int i = 1; i <= steps; i++)
            {
                var pos = start + step * i;
                SetMouse(pos, true);
                RaycastValid(go);
                data.position = pos;
                data.delta = step;
                if (hit)
                {
                    if (i == 1)
                    {
                        // BeginDrag comes at the first step however short it is, whereas Unity's
                        // event system waits until the pointer has moved past its drag threshold.
                        Execute<IBeginDragHandler>(go, h => h.OnBeginDrag(data));
                    }
                    Execute<IDragHandler>(go, h => h.OnDrag(data));
                }
                Frame();
            }
            SetMouse(start + step * steps, false);
            data.delta = Vector2.zero;
            if (hit)
            {
                Execute<IPointerUpHandler>(go, h => h.OnPointerUp(data));
                Execute<IEndDragHandler>(go, h => h.OnEndDrag(data));
            }
            Frame();
        }

        public static void Reset()
        {
            foreach (var go in roots.ToArray())
            {
                DestroyNow(go);
            }
            roots.Clear();
            behaviours.Clear();
            coroutines.Clear();
            invokes.Clear();
            pendingDestroys.Clear();
            Resources.cache.Clear();
            PlayerPrefs.loadedFrom = null;
            Input.Clear();
            Application.ClearLogHandlers();
            time = 0;
            frameCount = 0;
            FrameTime = deltaTime = 1f / 60f;
            QuitRequested = false;
            LastOpenedUrl = null;
            Raise(Resetting);
        }

        public static GameObject Find(string pathOrName)
        {
            bool rooted = pathOrName.StartsWith("/");
            var parts = pathOrName.Trim('/').Split('/');
            foreach (var go in ActiveObjects())
            {
                if (go.name != parts[parts.Length - 1])
                {
                    continue;
                }
                // The other names of a path are ancestors in that order, not only parents.
                var t = go.transform.parent;
                bool match = true;
                for (int i = parts.Length - 2; i >= 0 && match; i--)
                {
                    while (t != null && t.name != parts[i] && !rooted)
                    {
                        t = t.parent;
                    }
                    match = t != null && t.name == parts[i];
                    t = t?.parent;
                }
                if (match && (!rooted || t == null))
                {
                    return go;
                }
            }
            return null;
        }

        public static IEnumerable<GameObject> ActiveObjects()
        {
            var stack = new Stack<GameObject>(roots.Where(g => g.activeInHierarchy).Reverse());
            while (stack.Count > 0)
            {
                var go = stack.Pop();
                yield return go;
                for (int i = go.m_transform.children.Count - 1; i >= 0; i--)
                {
                    var child = go.m_transform.children[i].m_gameObject;
                    if (child.m_activeSelf && !child.destroyed)
                    {
                        stack.Push(child);
                    }
                }
            }
        }

        // ---- lifecycle ----

        static bool Runnable(MonoBehaviour mb)
        {
            return !mb.destroyed && mb.awoken && mb.enabled && mb.m_gameObject.activeState;
        }

        static void SendAll(string message)
        {
            foreach (var mb in behaviours.ToArray())
            {
                if (mb.started && Runnable(mb))
                {
                    Send(mb, message);
                }
            }
        }

        static readonly Dictionary<Type, Dictionary<string, MethodInfo>> messageCache = new Dictionary<Type, Dictionary<string, MethodInfo>>();

        static MethodInfo FindMethod(Type type, string name)
        {
            Dictionary<string, MethodInfo> methods;
            if (!messageCache.TryGetValue(type, out methods))
            {
                methods = messageCache[type] = new Dictionary<string, MethodInfo>();
            }
            MethodInfo m;
            if (!methods.TryGetValue(name, out m))
            {
                for (var t = type; t != null && m == null; t = t.BaseType)
                {
                    m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                }
                methods[name] = m;
            }
            return m;
        }

        internal static void Send(MonoBehaviour mb, string message)
        {
            var m = FindMethod(mb.GetType(), message);
            if (m == null)
            {
                return;
            }
            try
            {
                var result = m.Invoke(mb, null);
                var routine = result as IEnumerator;
                if (routine != null && !mb.destroyed && mb.m_gameObject.activeInHierarchy)
                {
                    mb.StartCoroutine(routine);
                }
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
        }

        static void Raise(Action hook)
        {
            if (hook == null)
            {
                return;
            }
            foreach (Action a in hook.GetInvocationList())
            {
                try
                {
                    a();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }

        // Brings the lifecycle of go and its children in line with activeInHierarchy.
        internal static void Refresh(GameObject go)
        {
            bool now = go.activeInHierarchy;
            if (now == go.activeState)
            {
                return;
            }
            go.activeState = now;
            foreach (var c in go.components.ToArray())
            {
                if (go.activeState != now)
                {
                    break;
                }
                var mb = c as MonoBehaviour;
                if (mb == null || mb.destroyed)
                {
                    continue;
                }
                if (now)
                {
                    Activate(mb);
                }
                else
                {
                    Disable(mb);
                    foreach (var co in coroutines)
                    {
                        if (co.owner == mb)
                        {
                            co.done = true;
                        }
                    }
                }
            }
            foreach (var child in go.m_transform.children.ToArray())
            {
                Refresh(child.m_gameObject);
            }
        }

        internal static void Activate(MonoBehaviour mb)
        {
            if (!mb.awoken)
            {
                mb.awoken = true;
                Send(mb, "Awake");
                if (mb.destroyed || !mb.m_gameObject.activeState)
                {
                    return;
                }
            }
            if (mb.enabled && !mb.enableCalled)
            {
                mb.enableCalled = true;
                Send(mb, "OnEnable");
            }
        }

        internal static void Disable(MonoBehaviour mb)
        {
            if (mb.enableCalled)
            {
                mb.enableCalled = false;
                Send(mb, "OnDisable");
            }
        }

        internal static void ScheduleDestroy(Object obj, float t)
        {
            pendingDestroys.Add(new KeyValuePair<Object, double>(obj, time + t));
        }

        internal static void Detach(Transform t)
        {
            if (t.m_parent != null)
            {
                t.m_parent.children.Remove(t);
            }
            else
            {
                roots.Remove(t.m_gameObject);
            }
            t.m_parent = null;
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj == null)
            {
                return;
            }
            var go = obj as GameObject;
            if (go != null)
            {
                go.destroying = true;
                Refresh(go);
                DestroyTree(go);
                Detach(go.m_transform);
                return;
            }
            var c = obj as Component;
            if (c is Transform)
            {
                Debug.LogError("Can't destroy Transform component of '" + c.name + "'.");
                return;
            }
            if (c != null)
            {
                DestroyComponent(c);
                c.m_gameObject.components.Remove(c);
                return;
            }
            obj.destroyed = true;
        }

        static void DestroyTree(GameObject go)
        {
            foreach (var c in go.components.ToArray())
            {
                DestroyComponent(c);
            }
            go.destroyed = true;
            foreach (var child in go.m_transform.children.ToArray())
            {
                DestroyTree(child.m_gameObject);
            }
        }

        static void DestroyComponent(Component c)
        {
            if (c.destroyed)
            {
                return;
            }
            var mb = c as MonoBehaviour;
            if (mb != null)
            {
                Disable(mb);
                foreach (var co in coroutines)
                {
                    if (co.owner == mb)
                    {
                        co.done = true;
                    }
                }
                invokes.RemoveAll(i => i.target == mb);
                if (mb.awoken)
                {
                    Send(mb, "OnDestroy");
                }
                behaviours.Remove(mb);
            }
            c.destroyed = true;
        }

        // ---- coroutines and invokes ----

        // Other yield values (null, 0, a WWW) resume the next frame.
        static bool Ready(Coroutine co)
        {
            // A yielded WWW resumes after one frame here, unlike Unity, which holds the coroutine
            // until the download is done.
            return !(co.wait is WaitForSeconds) || time + 1e-5 >= co.waitUntil;
        }

        internal static void Step(Coroutine co)
        {
            while (!co.done)
            {
                var top = co.stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    co.done = true;
                    return;
                }
                if (co.done)
                {
                    return;
                }
                if (!moved)
                {
                    co.stack.Pop();
                    if (co.stack.Count == 0)
                    {
                        co.done = true;
                    }
                    continue;
                }
                var y = top.Current;
                var nested = y as IEnumerator;
                if (nested != null)
                {
                    co.stack.Push(nested);
                    continue;
                }
                co.wait = y;
                co.waitFrame = frameCount;
                co.endOfFrame = y is WaitForEndOfFrame;
                var seconds = y as WaitForSeconds;
                if (seconds != null)
                {
                    co.waitUntil = time + seconds.seconds;
                }
                return;
            }
        }

        static void RunInvokes()
        {
            foreach (var inv in invokes.ToArray())
            {
                if (inv.due > time + 1e-6 || !invokes.Contains(inv))
                {
                    continue;
                }
                if (inv.rate > 0)
                {
                    inv.due += inv.rate;
                }
                else
                {
                    invokes.Remove(inv);
                }
                var m = FindMethod(inv.target.GetType(), inv.method);
                if (m == null)
                {
                    Debug.LogError("Trying to Invoke method: " + inv.target.GetType().Name + "." + inv.method + " couldn't be called.");
                    continue;
                }
                try
                {
                    m.Invoke(inv.target, null);
                }
                catch (TargetInvocationException e)
                {
                    Debug.LogException(e.InnerException);
                }
            }
        }

        // ---- pointer events, as the event system sends them ----

        static bool RaycastValid(GameObject go)
        {
            bool valid = true;
            var sp = (Vector2)Input.mousePosition;
            foreach (var filter in go.GetComponents<ICanvasRaycastFilter>())
            {
                try
                {
                    valid &= filter.IsRaycastLocationValid(sp, null);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
            return valid;
        }

        static void Execute<T>(GameObject go, Action<T> call) where T : class, IEventSystemHandler
        {
            for (var t = go.transform; t != null; t = t.parent)
            {
                var handlers = t.m_gameObject.GetComponents<T>().Where(h => Receives(h)).ToArray();
                if (handlers.Length == 0)
                {
                    continue;
                }
                foreach (var h in handlers)
                {
                    try
                    {
                        call(h);
                    }
                    catch (Exception e)
                    {
                        Debug.LogException(e);
                    }
                }
                return;
            }
        }

        static bool Receives(object handler)
        {
            var b = handler as Behaviour;
            return b == null ? ((Component)handler).m_gameObject.activeInHierarchy : b.isActiveAndEnabled;
        }
    }
}

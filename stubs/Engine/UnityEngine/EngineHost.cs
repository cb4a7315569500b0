// Stand-in for the Unity player loop (no such class in Unity): frames with Start, Update,
// coroutines, Invoke, OnGUI, deferred Destroy and posted actions; the object registry with Find
// and PathOf; UnitySendMessage; reports to the user. Also UnityEngine.Time from the real clock.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
    public static class EngineHost
    {
        internal sealed class Invocation
        {
            internal MonoBehaviour owner;
            internal MethodInfo method;
            internal float due;
            internal float repeat;
        }

        internal static readonly List<GameObject> roots = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Invocation> invokes = new List<Invocation>();
        internal static readonly List<Object> pendingDestroy = new List<Object>();
        static readonly ConcurrentQueue<Action> posted = new ConcurrentQueue<Action>();
        static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();
        internal static int frameCount;

        public static readonly List<string> Reports = new List<string>();
        public static bool QuitRequested;

        public static IList<GameObject> Roots
        {
            get { return roots.Where(g => !g.destroyed).ToList(); }
        }

        // One frame of the player loop.
        public static void Frame()
        {
            frameCount++;
            Time.Advance();
            Input.BeginFrame();
            for (int i = 0; i < behaviours.Count; i++)
            {
                MonoBehaviour mb = behaviours[i];
                if (!mb.started && mb.awoken && mb.enabled && !mb.destroyed && mb.gameObject.activeInHierarchy)
                {
                    mb.started = true;
                    Call(mb, "Start");
                }
            }
            // Unity would send FixedUpdate before this pass and LateUpdate after it; this loop
            // never sends either message.
            int count = behaviours.Count;
            for (int i = 0; i < count; i++)
            {
                MonoBehaviour mb = behaviours[i];
                if (mb.started && mb.enabled && !mb.destroyed && mb.gameObject.activeInHierarchy)
                {
                    Call(mb, "Update");
                }
            }
            foreach (Coroutine c in coroutines.ToArray())
            {
                if (!c.done && c.Ready())
                {
                    c.Step();
                }
            }
            coroutines.RemoveAll(c => c.done);
            foreach (Invocation inv in invokes.ToArray())
            {
                if (inv.due > Time.time || !invokes.Contains(inv))
                {
                    continue;
                }
                if (inv.repeat < 0)
                {
                    invokes.Remove(inv);
                }
                else
                {
                    inv.due += inv.repeat;
                }
                try
                {
                    inv.method.Invoke(inv.owner, null);
                }
                catch (TargetInvocationException e)
                {
                    LogException(e.InnerException ?? e);
                }
            }
            // OnGUI runs exactly once per frame here, while Unity may call it several times a
            // frame, for layout, repaint and each input event.
            GUI.BeginPass();
            count = behaviours.Count;
            for (int i = 0; i < count; i++)
            {
                MonoBehaviour mb = behaviours[i];
                if (mb.started && mb.enabled && !mb.destroyed && mb.gameObject.activeInHierarchy)
                {
                    Call(mb, "OnGUI");
                }
            }
            GUI.EndPass();
            Action a;
            for (int n = posted.Count; n > 0 && posted.TryDequeue(out a); n--)
            {
                try
                {
                    a();
                }
                catch (Exception e)
                {
                    LogException(e);
                }
            }
            DestroyPending();
            Input.EndFrame();
        }

        static void DestroyPending()
        {
            while (pendingDestroy.Count > 0)
            {
                Object o = pendingDestroy[0];
                pendingDestroy.RemoveAt(0);
                if (o.destroyed)
                {
                    continue;
                }
                GameObject go = o as GameObject;
                if (go != null)
                {
                    List<GameObject> tree = go.transform.Subtree(true).ToList();
                    foreach (GameObject g in tree)
                    {
                        foreach (Component c in g.components.ToList())
                        {
                            if (c is MonoBehaviour && !c.destroyed)
                            {
                                Disable((MonoBehaviour)c, true);
                            }
                        }
                    }
                    foreach (GameObject g in tree)
                    {
                        foreach (Component c in g.components.ToList())
                        {
                            Kill(c);
                        }
                        g.destroyed = true;
                    }
                    Transform p = go.transform.parent;
                    if (p == null)
                    {
                        roots.Remove(go);
                    }
                    else
                    {
                        p.children.Remove(go.transform);
                    }
                }
                else if (!(o is Transform) && o is Component)
                {
                    // The check above drops a Transform passed to Destroy without a word, whereas
                    // Unity refuses it with an error message.
                    Component c = (Component)o;
                    MonoBehaviour mb = c as MonoBehaviour;
                    if (mb != null && mb.live)
                    {
                        Disable(mb, false);
                    }
                    Kill(c);
                    if (c.gameObject != null)
                    {
                        c.gameObject.components.Remove(c);
                    }
                }
            }
            behaviours.RemoveAll(b => b.destroyed);
        }

        static void Kill(Component c)
        {
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb != null)
            {
                mb.StopAllCoroutines();
                mb.CancelInvoke();
                if (mb.awoken)
                {
                    Call(mb, "OnDestroy");
                }
            }
            c.destroyed = true;
        }

        // The object's activeInHierarchy changed: Awake/OnEnable, or OnDisable and coroutines
        // stopped, through its active subtree.
        internal static void ActivationChanged(GameObject go, bool active)
        {
            foreach (Component c in go.components.ToArray())
            {
                if (go.activeInHierarchy != active || go.destroyed)
                {
                    return;
                }
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb == null || mb.destroyed)
                {
                    continue;
                }
                if (active)
                {
                    Activate(mb);
                }
                else
                {
                    Disable(mb, true);
                }
            }
            foreach (Transform t in go.transform.children.ToArray())
            {
                if (t.gameObject.m_Active && !t.destroyed)
                {
                    ActivationChanged(t.gameObject, active);
                }
            }
        }

        internal static void Activate(MonoBehaviour mb)
        {
            if (!mb.awoken)
            {
                mb.awoken = true;
                Call(mb, "Awake");
            }
            if (mb.enabled && !mb.live && !mb.destroyed && mb.gameObject.activeInHierarchy)
            {
                mb.live = true;
                Call(mb, "OnEnable");
            }
        }

        internal static void Disable(MonoBehaviour mb, bool deactivated)
        {
            if (deactivated)
            {
                mb.StopAllCoroutines();
            }
            if (mb.live)
            {
                mb.live = false;
                Call(mb, "OnDisable");
            }
        }

        // A method by name, any visibility, on the class or a base class.
        internal static MethodInfo FindMethod(Type type, string name, int paramCount)
        {
            (Type, string, int) key = (type, name, paramCount);
            lock (methods)
            {
                MethodInfo m;
                if (!methods.TryGetValue(key, out m))
                {
                    for (Type t = type; t != null && m == null && t != typeof(MonoBehaviour); t = t.BaseType)
                    {
                        m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                            .FirstOrDefault(x => x.Name == name && x.GetParameters().Length == paramCount && !x.ContainsGenericParameters);
                    }
                    methods[key] = m;
                }
                return m;
            }
        }

        static void Call(MonoBehaviour mb, string name)
        {
            MethodInfo m = FindMethod(mb.GetType(), name, 0);
            if (m == null)
            {
                return;
            }
            try
            {
                object r = m.Invoke(mb, null);
                // Any message that returns IEnumerator is started as a coroutine here; Unity does
                // this for Start, but not for Awake, OnEnable, Update or OnGUI.
                if (r is System.Collections.IEnumerator)
                {
                    mb.StartCoroutine((System.Collections.IEnumerator)r);
                }
            }
            catch (TargetInvocationException e)
            {
                LogException(e.InnerException ?? e);
            }
        }

        internal static void LogException(Exception e)
        {
            Console.Error.WriteLine(e.GetType().FullName + ": " + e.Message + Environment.NewLine + e.StackTrace);
            Debug.Raise(e.GetType().Name + ": " + e.Message, e.StackTrace, LogType.Exception);
        }

        public static bool RunUntil(Func<bool> done, float timeoutSeconds)
        {
            Stopwatch sw = Stopwatch.StartNew();
            while (true)
            {
                if (done())
                {
                    return true;
                }
                if (sw.Elapsed.TotalSeconds >= timeoutSeconds)
                {
                    return false;
                }
                PacedFrame();
            }
        }

        public static void RunFor(float seconds)
        {
            Stopwatch sw = Stopwatch.StartNew();
            while (sw.Elapsed.TotalSeconds < seconds)
            {
                PacedFrame();
            }
        }

        static void PacedFrame()
        {
            int rate = Application.targetFrameRate > 0 ? Application.targetFrameRate : 30;
            double start = Time.Now();
            Frame();
            double left = 1.0 / rate - (Time.Now() - start);
            if (left > 0)
            {
                Thread.Sleep(TimeSpan.FromSeconds(left));
            }
        }

        // Full path from a root; `name#n` picks the n-th (1-based) of same-named siblings.
        public static GameObject Find(string path)
        {
            IEnumerable<Transform> level = roots.Where(g => !g.destroyed).Select(g => g.transform).ToList();
            Transform found = null;
            foreach (string part in path.Split('/'))
            {
                if (part.Length == 0)
                {
                    continue;
                }
                string name = part;
                int n = 1;
                int hash = part.LastIndexOf('#');
                if (hash > 0 && int.TryParse(part.Substring(hash + 1), out n))
                {
                    name = part.Substring(0, hash);
                }
                else
                {
                    n = 1;
                }
                found = level.Where(t => !t.destroyed && t.name == name).Skip(n - 1).FirstOrDefault();
                if (found == null)
                {
                    return null;
                }
                level = found.children;
            }
            return found == null ? null : found.gameObject;
        }

        public static string PathOf(GameObject go)
        {
            List<string> parts = new List<string>();
            for (Transform t = go.transform; t != null; t = t.parent)
            {
                IEnumerable<Transform> siblings = t.parent == null ? roots.Where(g => !g.destroyed).Select(g => g.transform) : t.parent.children.Where(c => !c.destroyed);
                List<Transform> same = siblings.Where(s => s.name == t.name).ToList();
                parts.Insert(0, same.Count > 1 ? t.name + "#" + (same.IndexOf(t) + 1) : t.name);
            }
            return string.Join("/", parts);
        }

        // Runs on the main thread in the next Frame (at its end, after OnGUI).
        public static void Post(Action a)
        {
            posted.Enqueue(a);
        }

        // UnitySendMessage: the method on the components of every live object with that name.
        public static void SendMessage(string objectName, string method, object arg)
        {
            List<GameObject> all = new List<GameObject>();
            foreach (GameObject root in roots.ToList())
            {
                all.AddRange(root.transform.Subtree(true).Where(g => !g.destroyed && g.name == objectName));
            }
            foreach (GameObject go in all)
            {
                foreach (Component c in go.components.ToList())
                {
                    MethodInfo m = FindMethod(c.GetType(), method, 1) ?? FindMethod(c.GetType(), method, 0);
                    if (m == null || c.destroyed)
                    {
                        continue;
                    }
                    try
                    {
                        m.Invoke(c, m.GetParameters().Length == 0 ? null : new object[] { arg });
                    }
                    catch (TargetInvocationException e)
                    {
                        LogException(e.InnerException ?? e);
                    }
                }
            }
        }

        public static void Report(string line)
        {
            Console.WriteLine(line);
            lock (Reports)
            {
                Reports.Add(line);
            }
        }
    }

    public static class Time
    {
        static readonly Stopwatch clock = Stopwatch.StartNew();
        static float last;

        /// <summary>
        /// This Time class has no timeScale, so time and deltaTime are always unscaled wall-clock
        /// values.
        /// </summary>
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        /// <summary>
        /// This is counted from the first use of this class, not from the start of the game as in
        /// Unity.
        /// </summary>
        public static float realtimeSinceStartup { get { return (float)Now(); } }

        internal static double Now()
        {
            return clock.Elapsed.TotalSeconds;
        }

        // Real clock; deltaTime is capped at 1/3 s as Unity's maximumDeltaTime does.
        internal static void Advance()
        {
            float now = (float)Now();
            deltaTime = EngineHost.frameCount == 1 ? 0.02f : Math.Min(now - last, 1f / 3);
            last = now;
            time = now;
        }
    }
}

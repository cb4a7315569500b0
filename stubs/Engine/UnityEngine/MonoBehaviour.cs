// Stand-in for UnityEngine.MonoBehaviour: coroutines (StartCoroutine/StopCoroutine families),
// Invoke/InvokeRepeating/CancelInvoke by method name, print; plus Coroutine, YieldInstruction and
// WaitForSeconds. The frames that drive them are EngineHost's.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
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

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator root;
        internal readonly string methodName;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool done;
        internal object waitFor;
        internal int waitFrame;
        internal float waitUntil;

        internal Coroutine(MonoBehaviour owner, IEnumerator root, string methodName)
        {
            this.owner = owner;
            this.root = root;
            this.methodName = methodName;
            stack.Push(root);
        }

        internal bool Ready()
        {
            if (EngineHost.frameCount <= waitFrame)
            {
                return false;
            }
            if (waitFor is WaitForSeconds)
            {
                return Time.time >= waitUntil;
            }
            if (waitFor is WWW)
            {
                return ((WWW)waitFor).isDone;
            }
            if (waitFor is Coroutine)
            {
                return ((Coroutine)waitFor).done;
            }
            // Any yielded value that is not checked above, null included, resumes in the next
            // frame whatever its type; Unity instead holds the coroutine on the yield instructions
            // it knows, such as an AsyncOperation until that operation is done.
            return true;
        }

        // Runs until the next yield; a yielded IEnumerator runs nested until it ends.
        internal void Step()
        {
            while (!done)
            {
                IEnumerator top = stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    EngineHost.LogException(e);
                    Stop();
                    return;
                }
                if (done)
                {
                    return;
                }
                if (!moved)
                {
                    stack.Pop();
                    if (stack.Count == 0)
                    {
                        Stop();
                    }
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator)
                {
                    stack.Push((IEnumerator)y);
                    continue;
                }
                waitFor = y;
                waitFrame = EngineHost.frameCount;
                if (y is WaitForSeconds)
                {
                    waitUntil = Time.time + ((WaitForSeconds)y).seconds;
                }
                return;
            }
        }

        internal void Stop()
        {
            done = true;
            owner.coroutines.Remove(this);
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken;
        internal bool started;
        internal bool live;
        internal readonly List<Coroutine> coroutines = new List<Coroutine>();

        public static void print(object message)
        {
            Debug.Log(message);
        }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return Start(routine, null);
        }

        public Coroutine StartCoroutine(string methodName)
        {
            return StartCoroutine(methodName, null);
        }

        public Coroutine StartCoroutine(string methodName, object value)
        {
            MethodInfo m = EngineHost.FindMethod(GetType(), methodName, value == null ? 0 : 1)
                ?? EngineHost.FindMethod(GetType(), methodName, value == null ? 1 : 0);
            if (m == null || !typeof(IEnumerator).IsAssignableFrom(m.ReturnType))
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            object[] args = m.GetParameters().Length == 0 ? null : new object[] { value };
            if (!CanStart())
            {
                return null;
            }
            IEnumerator e;
            try
            {
                e = (IEnumerator)m.Invoke(this, args);
            }
            catch (TargetInvocationException x)
            {
                EngineHost.LogException(x.InnerException ?? x);
                return null;
            }
            return Start(e, methodName);
        }

        bool CanStart()
        {
            if (gameObject == null || !gameObject.activeInHierarchy || destroyed)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '"
                    + (gameObject == null ? name : gameObject.name) + "' is inactive!");
                return false;
            }
            return true;
        }

        Coroutine Start(IEnumerator routine, string methodName)
        {
            if (routine == null || (methodName == null && !CanStart()))
            {
                return null;
            }
            Coroutine c = new Coroutine(this, routine, methodName);
            coroutines.Add(c);
            EngineHost.coroutines.Add(c);
            c.Step();
            return c;
        }

        public void StopCoroutine(IEnumerator routine)
        {
            StopWhere(c => c.root == routine);
        }

        // Only coroutines started by that name.
        public void StopCoroutine(string methodName)
        {
            StopWhere(c => c.methodName == methodName);
        }

        public void StopCoroutine(Coroutine routine)
        {
            StopWhere(c => c == routine);
        }

        public void StopAllCoroutines()
        {
            StopWhere(c => true);
        }

        void StopWhere(Predicate<Coroutine> match)
        {
            foreach (Coroutine c in coroutines.ToArray())
            {
                if (match(c))
                {
                    c.Stop();
                }
            }
        }

        public void Invoke(string methodName, float time)
        {
            AddInvoke(methodName, time, -1);
        }

        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            AddInvoke(methodName, time, Math.Max(repeatRate, 0.001f));
        }

        void AddInvoke(string methodName, float time, float repeat)
        {
            MethodInfo m = EngineHost.FindMethod(GetType(), methodName, 0);
            if (m == null)
            {
                Debug.LogError("Trying to Invoke method: " + GetType().Name + "." + methodName + " couldn't be called.");
                return;
            }
            EngineHost.invokes.Add(new EngineHost.Invocation { owner = this, method = m, due = Time.time + time, repeat = repeat });
        }

        public void CancelInvoke(string methodName)
        {
            EngineHost.invokes.RemoveAll(i => i.owner == (object)this && i.method.Name == methodName);
        }

        public void CancelInvoke()
        {
            EngineHost.invokes.RemoveAll(i => i.owner == (object)this);
        }
    }
}

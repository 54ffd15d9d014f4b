// Stand-in for Unity's MonoBehaviour: the lifecycle messages found by name (Awake, OnEnable, Start,
// Update, LateUpdate, OnDisable, OnDestroy), coroutines and Invoke, driven by EngineLoop's frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class YieldInstruction { }

    public class AsyncOperation : YieldInstruction
    {
        volatile bool m_Done;
        public bool isDone { get { return m_Done; } }
        /// <summary>
        /// A handler added after FinishNow has run is never called here. Unity calls a handler at
        /// once when it is added to an operation that is already done.
        /// </summary>
        public event Action<AsyncOperation> completed;

        /// <summary>Marks the operation done on the main thread at the next frame (callable from any thread).</summary>
        protected internal void Finish() { EngineLoop.Schedule(FinishNow); }
        internal void FinishNow()
        {
            m_Done = true;
            completed?.Invoke(this);
        }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        internal readonly MonoBehaviour m_Owner;
        internal object m_Wait;
        internal bool m_Done;
        internal Coroutine(MonoBehaviour owner, IEnumerator routine) { m_Owner = owner; m_Stack.Push(routine); }

        internal bool Ready()
        {
            switch (m_Wait)
            {
                case AsyncOperation op: return op.isDone;
                case Coroutine c: return c.m_Done;
                default: return true;
            }
        }

        /// <summary>Runs the routine until its next wait; returns false when it ended.</summary>
        internal void Step()
        {
            m_Wait = null;
            while (m_Stack.Count > 0)
            {
                IEnumerator top = m_Stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    m_Done = true;
                    return;
                }
                if (!more) { m_Stack.Pop(); continue; }
                object y = top.Current;
                if (y is IEnumerator nested) { m_Stack.Push(nested); continue; }
                if (y is AsyncOperation op && op.isDone) continue;
                m_Wait = y;
                return;
            }
            m_Done = true;
        }
    }

    public class MonoBehaviour : Behaviour
    {
        static readonly Dictionary<(Type, string), MethodInfo> s_Methods = new Dictionary<(Type, string), MethodInfo>();
        internal bool m_Awoken, m_Started, m_Enabled;
        internal readonly List<Coroutine> m_Coroutines = new List<Coroutine>();
        internal readonly List<(string name, float at)> m_Invokes = new List<(string, float)>();

        internal static MethodInfo FindMethod(Type type, string name)
        {
            lock (s_Methods)
            {
                if (s_Methods.TryGetValue((type, name), out MethodInfo m)) return m;
                for (Type t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    foreach (MethodInfo c in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (c.Name == name && c.GetParameters().Length <= 1) { m = c; break; }
                }
                s_Methods[(type, name)] = m;
                return m;
            }
        }

        internal void Call(string message)
        {
            MethodInfo m = FindMethod(GetType(), message);
            if (m == null || m.GetParameters().Length != 0) return;
            try
            {
                object r = m.Invoke(this, null);
                if (r is IEnumerator e && message == "Start") StartCoroutine(e);
            }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
        }

        internal void Activate()
        {
            if (m_Destroyed) return;
            if (!m_Awoken)
            {
                m_Awoken = true;
                Call("Awake");
                if (m_Destroyed || !gameObject.activeInHierarchy) return;
            }
            if (enabled) CallEnable();
        }
        internal void Deactivate()
        {
            if (m_Enabled) CallDisable();
            m_Coroutines.Clear();
        }
        internal void CallEnable()
        {
            if (m_Enabled) return;
            m_Enabled = true;
            Call("OnEnable");
            if (!m_Started) EngineLoop.PendingStart(this);
        }
        internal void CallDisable()
        {
            if (!m_Enabled) return;
            m_Enabled = false;
            Call("OnDisable");
        }
        internal void Destroyed()
        {
            if (m_Awoken) Call("OnDestroy");
            m_Coroutines.Clear();
            m_Invokes.Clear();
        }
        internal void CallStart()
        {
            if (m_Started || m_Destroyed || !m_Enabled) return;
            m_Started = true;
            Call("Start");
        }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            var c = new Coroutine(this, routine);
            m_Coroutines.Add(c);
            c.Step();
            if (c.m_Done) m_Coroutines.Remove(c);
            return c;
        }
        public Coroutine StartCoroutine(string methodName) { return StartCoroutine((IEnumerator)FindMethod(GetType(), methodName).Invoke(this, null)); }
        public void StopCoroutine(string methodName)
        {
            foreach (Coroutine c in m_Coroutines.ToArray())
                if (c.m_Stack.ToArray()[c.m_Stack.Count - 1].GetType().Name.Contains("<" + methodName + ">"))
                {
                    c.m_Done = true;
                    m_Coroutines.Remove(c);
                }
        }
        public void StopAllCoroutines()
        {
            foreach (Coroutine c in m_Coroutines) c.m_Done = true;
            m_Coroutines.Clear();
        }

        public void Invoke(string methodName, float time) { m_Invokes.Add((methodName, Time.time + time)); }
        public void CancelInvoke() { m_Invokes.Clear(); }
        public void CancelInvoke(string methodName) { m_Invokes.RemoveAll(i => i.name == methodName); }
        public bool IsInvoking(string methodName) { return m_Invokes.Exists(i => i.name == methodName); }

        /// <summary>One frame's coroutine and Invoke work for this behaviour.</summary>
        internal void Tick()
        {
            foreach (Coroutine c in m_Coroutines.ToArray())
            {
                if (c.m_Done || m_Destroyed || !gameObject.activeInHierarchy) continue;
                if (!c.Ready()) continue;
                c.Step();
                if (c.m_Done) m_Coroutines.Remove(c);
            }
            for (int i = 0; i < m_Invokes.Count; i++)
            {
                var inv = m_Invokes[i];
                if (Time.time < inv.at || m_Destroyed) continue;
                m_Invokes.RemoveAt(i--);
                // A name with no parameterless method is passed over silently, because Call
                // returns early. Unity logs an error that the invoked method couldn't be called.
                Call(inv.name);
            }
        }
    }
}

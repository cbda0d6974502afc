// Stand-in for UnityEngine (Unity engine API): MonoBehaviour, its life cycle messages, coroutines and Invoke.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, enableSent, started;

        public Coroutine StartCoroutine(IEnumerator routine) { return Begin(routine, null); }

        public Coroutine StartCoroutine(string methodName)
        {
            MethodInfo m = FindMethod(GetType(), methodName, 0);
            if (m == null)
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            return Begin(Call(m, null) as IEnumerator, methodName);
        }

        Coroutine Begin(IEnumerator routine, string methodName)
        {
            if (routine == null) return null;
            if (owner.isAsset || !owner.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            var c = new Coroutine(this, routine, methodName);
            EngineHost.coroutines.Add(c);
            c.Advance();
            return c;
        }

        public void StopCoroutine(string methodName)
        {
            foreach (var c in EngineHost.coroutines.ToArray()) if (c.owner == this && c.methodName == methodName) c.Finish();
        }

        public void StopCoroutine(IEnumerator routine)
        {
            foreach (var c in EngineHost.coroutines.ToArray()) if (c.owner == this && c.routine == routine) c.Finish();
        }

        internal void StopAll()
        {
            foreach (var c in EngineHost.coroutines.ToArray()) if (c.owner == this) c.Finish();
        }

        /// <summary>
        /// A method name that does not exist is skipped silently when its time comes, whereas Unity
        /// logs an error that the method couldn't be called.
        /// </summary>
        public void Invoke(string methodName, float time)
        {
            EngineHost.invokes.Add(new EngineHost.PendingInvoke { owner = this, methodName = methodName, time = Time.timeD + time });
        }

        public void CancelInvoke(string methodName)
        {
            EngineHost.invokes.RemoveAll(i => i.owner == this && i.methodName == methodName);
        }

        // ---- life cycle, driven by GameObject and EngineHost ----

        // The object became active in the hierarchy (or this was added to an active one).
        internal void Activate()
        {
            if (!awoken)
            {
                awoken = true;
                Send("Awake");
            }
            if (enabled && !enableSent && !destroyed && owner.activeInHierarchy)
            {
                enableSent = true;
                Send("OnEnable");
            }
        }

        internal void Deactivate()
        {
            if (enableSent)
            {
                enableSent = false;
                Send("OnDisable");
            }
            StopAll();
        }

        internal override void EnabledChanged()
        {
            if (owner == null || owner.isAsset || !awoken || !owner.activeInHierarchy) return;
            if (enabled && !enableSent)
            {
                enableSent = true;
                Send("OnEnable");
            }
            else if (!enabled && enableSent)
            {
                enableSent = false;
                Send("OnDisable");
            }
        }

        internal void Send(string message)
        {
            MethodInfo m = FindMethod(GetType(), message, 0);
            if (m == null) return;
            object result = Call(m, null);
            if (result is IEnumerator routine && message == "Start") StartCoroutine(routine);
        }

        // SendMessage: a method of that name taking no argument or one.
        internal bool CallMessage(string methodName, object value)
        {
            MethodInfo m = FindMethod(GetType(), methodName, 1) ?? FindMethod(GetType(), methodName, 0);
            if (m == null) return false;
            object result = Call(m, m.GetParameters().Length == 1 ? new[] { value } : null);
            if (result is IEnumerator routine) StartCoroutine(routine);
            return true;
        }

        object Call(MethodInfo m, object[] args)
        {
            try
            {
                return m.Invoke(this, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
                return null;
            }
        }

        static readonly Dictionary<(Type, string, int), MethodInfo> methodCache = new Dictionary<(Type, string, int), MethodInfo>();

        internal static MethodInfo FindMethod(Type type, string name, int parameterCount)
        {
            var key = (type, name, parameterCount);
            if (methodCache.TryGetValue(key, out MethodInfo found)) return found;
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length == parameterCount) { found = m; break; }
                }
                if (found != null) break;
            }
            methodCache[key] = found;
            return found;
        }
    }
}

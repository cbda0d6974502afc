// Stand-in for UnityEngine (Unity engine API): ScriptableObject.
using System;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject
        {
            var so = Create(typeof(T));
            so.Enable();
            return (T)so;
        }

        internal static ScriptableObject Create(Type type)
        {
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            so.name = "";
            EngineHost.scriptableObjects.Add(so);
            return so;
        }

        // Awake and OnEnable, as Unity sends them when the object is created or loaded.
        internal void Enable()
        {
            foreach (string message in new[] { "Awake", "OnEnable" })
            {
                var m = MonoBehaviour.FindMethod(GetType(), message, 0);
                if (m == null) continue;
                try { m.Invoke(this, null); }
                catch (System.Reflection.TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
            }
        }
    }
}

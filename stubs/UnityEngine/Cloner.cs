// Stand-in for UnityEngine (Unity engine API): the deep copy behind Object.Instantiate (stand-in only).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Cloner
    {
        const BindingFlags InstanceMembers = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly object Skip = new object();

        internal static Object Clone(Object original)
        {
            if (original is ScriptableObject so)
            {
                var copy = ScriptableObject.Create(so.GetType());
                CopyFields(so, copy, new Dictionary<Object, Object>());
                copy.name = so.name + "(Clone)";
                copy.Enable();
                return copy;
            }
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            // Only a GameObject, a component or a ScriptableObject can be copied here, and
            // anything else throws, while Unity's Instantiate also copies other objects such as
            // materials.
            if (source == null) throw new NotSupportedException("Instantiate of " + original.GetType().Name);

            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            GameObject root = CopyTree(source, null, map);
            root.name = source.name + "(Clone)";
            root.transform.localPosition = source.transform.position;
            root.transform.localRotation = source.transform.rotation;
            foreach (var pair in map)
                if (pair.Key is Component c && !(c is Transform)) CopyFields(c, pair.Value, map);
            if (root.activeInHierarchy) EngineHost.ActivationChanged(root, true);
            return map[original];
        }

        // New objects and components of the same types; field values come after, once every copy exists.
        static GameObject CopyTree(GameObject source, Transform parent, Dictionary<Object, Object> map)
        {
            var go = new GameObject(source.name, false);
            go.activeSelfFlag = false;
            if (parent != null) go.transform.AttachTo(parent);
            go.tagName = source.tagName;
            map[source] = go;
            foreach (var c in source.components)
            {
                Component copy;
                if (c is Transform t)
                {
                    if (t is RectTransform) go.AddComponent(typeof(RectTransform));
                    copy = go.transform;
                    go.transform.CopyValues(t);
                }
                else
                {
                    copy = (Component)Activator.CreateInstance(c.GetType(), true);
                    go.Attach(copy);
                    if (c is Behaviour b) ((Behaviour)copy).enabled = b.enabled;
                }
                map[c] = copy;
            }
            foreach (var child in source.transform.children) CopyTree(child.gameObject, go.transform, map);
            go.activeSelfFlag = source.activeSelfFlag;
            return go;
        }

        // Unity copies a script's serialized fields; an engine or library component's whole state is copied.
        static void CopyFields(object source, object target, Dictionary<Object, Object> map)
        {
            Assembly stubs = typeof(Object).Assembly;
            for (Type t = source.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object) && t != typeof(ScriptableObject); t = t.BaseType)
            {
                bool engine = t.Assembly == stubs;
                foreach (FieldInfo f in t.GetFields(InstanceMembers))
                {
                    if (!engine && (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false) || !(f.IsPublic || f.IsDefined(typeof(SerializeField), false)))) continue;
                    object value = CopyValue(f.GetValue(source), engine, map, 0);
                    if (value != Skip) f.SetValue(target, value);
                }
            }
        }

        static object CopyValue(object value, bool engine, Dictionary<Object, Object> map, int depth)
        {
            // A null stays null here, while Unity's serializer gives a script's null field of a
            // [Serializable] class a new instance in the copy.
            if (value == null) return null;
            Type type = value.GetType();
            if (value is Object o) return map.TryGetValue(o, out Object mapped) ? mapped : o;
            // Every struct is returned as it stands, while Unity copies a script's own struct
            // field only when that struct is [Serializable].
            if (type.IsPrimitive || type.IsEnum || value is string || type.IsValueType) return value;
            if (value is Delegate || depth > 10) return Skip;
            if (value is Array a)
            {
                Array copy = Array.CreateInstance(type.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++)
                {
                    object item = CopyValue(a.GetValue(i), engine, map, depth + 1);
                    if (item == Skip) return engine ? value : Skip;
                    copy.SetValue(item, i);
                }
                return copy;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var copy = (IList)Activator.CreateInstance(type);
                foreach (object item in (IList)value)
                {
                    object itemCopy = CopyValue(item, engine, map, depth + 1);
                    if (itemCopy == Skip) return engine ? value : Skip;
                    copy.Add(itemCopy);
                }
                return copy;
            }
            if (type.IsDefined(typeof(SerializableAttribute), false) && !(type.Namespace ?? "").StartsWith("System"))
            {
                object copy = System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
                for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
                    foreach (FieldInfo f in t.GetFields(InstanceMembers))
                    {
                        object v = CopyValue(f.GetValue(value), engine, map, depth + 1);
                        f.SetValue(copy, v == Skip ? null : v);
                    }
                return copy;
            }
            return engine ? value : Skip;
        }
    }
}

// Stand-in for UnityEngine (Unity engine API): the reader of the JSON prefab and asset files Resources.Load serves (stand-in only).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    internal static class PrefabLoader
    {
        const BindingFlags InstanceMembers = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Dictionary<string, Type> typeCache = new Dictionary<string, Type>();

        internal static GameObject LoadPrefab(string json)
        {
            var pending = new List<(Component comp, JObject fields)>();
            GameObject root = Build(JObject.Parse(json), null, pending);
            foreach (var p in pending) SetMembers(p.comp, p.fields, root);
            foreach (var p in pending) AddPlaceholders(p.comp);
            return root;
        }

        internal static ScriptableObject LoadScriptableObject(string json)
        {
            JObject o = JObject.Parse(json);
            Type type = FindType((string)o["type"]);
            if (type == null || !typeof(ScriptableObject).IsAssignableFrom(type))
            {
                Debug.LogError("The asset's script (" + o["type"] + ") is missing!");
                return null;
            }
            var so = ScriptableObject.Create(type);
            if (o["fields"] is JObject fields) SetMembers(so, fields, null);
            so.Enable();
            return so;
        }

        static GameObject Build(JObject o, Transform parent, List<(Component, JObject)> pending)
        {
            var go = new GameObject((string)o["name"] ?? "GameObject", true);
            if (parent != null) go.transform.AttachTo(parent);
            if (o["active"] != null) go.activeSelfFlag = (bool)o["active"];
            if (o["tag"] != null) go.tagName = (string)o["tag"];
            if (o["position"] is JArray pos) go.transform.localPosition = (Vector3)ToVector(pos, typeof(Vector3));
            if (o["rotation"] is JArray rot) go.transform.localRotation = (Quaternion)ToVector(rot, typeof(Quaternion));
            if (o["scale"] is JArray scale) go.transform.localScale = (Vector3)ToVector(scale, typeof(Vector3));
            if (o["components"] is JArray comps)
            {
                foreach (JObject c in comps)
                {
                    Type type = FindType((string)c["type"]);
                    if (type == null || !typeof(Component).IsAssignableFrom(type))
                    {
                        Debug.LogError("The referenced script (" + c["type"] + ") on " + go.name + " is missing!");
                        continue;
                    }
                    Component comp = go.GetComponent(type) is Transform t && typeof(Transform).IsAssignableFrom(type) ? t : go.AddComponent(type);
                    if (comp is Behaviour b && c["enabled"] != null) b.enabled = (bool)c["enabled"];
                    pending.Add((comp, c["fields"] as JObject ?? new JObject()));
                }
            }
            if (o["children"] is JArray children)
                foreach (JObject child in children) Build(child, go.transform, pending);
            return go;
        }

        // Public fields, [SerializeField] private fields and (for engine types) settable properties.
        static void SetMembers(object target, JObject fields, GameObject root)
        {
            foreach (var pair in fields)
            {
                FieldInfo f = FindField(target.GetType(), pair.Key);
                if (f != null)
                {
                    f.SetValue(target, Convert(pair.Value, f.FieldType, root));
                    continue;
                }
                // Setting a property by name goes beyond Unity's serializer, which fills only
                // fields and never calls property setters.
                PropertyInfo p = target.GetType().GetProperty(pair.Key, BindingFlags.Instance | BindingFlags.Public);
                if (p == null || !p.CanWrite) Debug.LogError("No field " + pair.Key + " on " + target.GetType().Name);
                else p.SetValue(target, Convert(pair.Value, p.PropertyType, root));
            }
        }

        static FieldInfo FindField(Type type, string name)
        {
            for (Type t = type; t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(name, InstanceMembers);
                if (f != null && (f.IsPublic || f.IsDefined(typeof(SerializeField), false))) return f;
            }
            return null;
        }

        static object Convert(JToken token, Type type, GameObject root)
        {
            if (token == null || token.Type == JTokenType.Null) return type.IsValueType ? Activator.CreateInstance(type) : null;
            if (typeof(Object).IsAssignableFrom(type)) return ToReference((string)token, type, root);
            if (type.IsEnum) return token.Type == JTokenType.String ? Enum.Parse(type, (string)token, true) : Enum.ToObject(type, (long)token);
            if (token is JArray arr)
            {
                if (type.IsArray)
                {
                    Array a = Array.CreateInstance(type.GetElementType(), arr.Count);
                    for (int i = 0; i < arr.Count; i++) a.SetValue(Convert(arr[i], type.GetElementType(), root), i);
                    return a;
                }
                if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
                {
                    var list = (IList)Activator.CreateInstance(type);
                    foreach (var item in arr) list.Add(Convert(item, type.GetGenericArguments()[0], root));
                    return list;
                }
                return ToVector(arr, type);
            }
            if (token is JObject obj && !type.IsPrimitive && type != typeof(string))
            {
                object value = Activator.CreateInstance(type, true);
                SetMembers(value, obj, root);
                return value;
            }
            return token.ToObject(type);
        }

        // "@" = the prefab root, "@A/B" = a child by names; "#Name" = Resources.Load("Name").
        static Object ToReference(string text, Type type, GameObject root)
        {
            Object found = null;
            if (text.StartsWith("@") && root != null)
            {
                Transform t = root.transform.Find(text.Substring(1));
                if (t == null) Debug.LogError("No object at " + text + " in prefab " + root.name);
                else found = t.gameObject;
            }
            else if (text.StartsWith("#"))
            {
                found = Resources.Load(text.Substring(1));
                if (found == null) Debug.LogError("No resource " + text);
            }
            if (found is GameObject go && type != typeof(GameObject) && typeof(Component).IsAssignableFrom(type))
                found = go.GetComponent(type);
            return type.IsInstanceOfType(found) ? found : null;
        }

        static object ToVector(JArray a, Type type)
        {
            float F(int i) { return i < a.Count ? (float)a[i] : 0f; }
            if (type == typeof(Vector2)) return new Vector2(F(0), F(1));
            if (type == typeof(Vector3)) return new Vector3(F(0), F(1), F(2));
            if (type == typeof(Quaternion)) return Quaternion.Euler(F(0), F(1), F(2));
            if (type == typeof(Color)) return new Color(F(0), F(1), F(2), a.Count > 3 ? F(3) : 1f);
            if (type == typeof(Rect)) return new Rect(F(0), F(1), F(2), F(3));
            return a.ToObject(type);
        }

        // A null engine reference of a game component gets a blank child object carrying that type.
        static void AddPlaceholders(Component comp)
        {
            Assembly stubs = typeof(Object).Assembly;
            for (Type t = comp.GetType(); t != null && t.Assembly != stubs; t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(InstanceMembers))
                {
                    if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false)) continue;
                    Type ft = f.FieldType;
                    if (IsEngineReference(ft))
                    {
                        // Unity leaves an unassigned serialized reference null, so code that tests
                        // such a field for null, or expects a missing-reference error, behaves
                        // differently here, where it finds a live blank object.
                        if ((f.GetValue(comp) as Object) == null) f.SetValue(comp, Placeholder(comp, f.Name, ft));
                    }
                    else if (ft.IsArray && IsEngineReference(ft.GetElementType()))
                    {
                        var a = (Array)f.GetValue(comp);
                        if (a == null) f.SetValue(comp, Array.CreateInstance(ft.GetElementType(), 0));
                        else for (int i = 0; i < a.Length; i++)
                            if ((a.GetValue(i) as Object) == null) a.SetValue(Placeholder(comp, f.Name + i, ft.GetElementType()), i);
                    }
                    else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>) && IsEngineReference(ft.GetGenericArguments()[0]))
                    {
                        var list = (IList)f.GetValue(comp);
                        if (list == null) f.SetValue(comp, Activator.CreateInstance(ft));
                        else for (int i = 0; i < list.Count; i++)
                            if ((list[i] as Object) == null) list[i] = Placeholder(comp, f.Name + i, ft.GetGenericArguments()[0]);
                    }
                }
            }
        }

        static bool IsEngineReference(Type t)
        {
            return t == typeof(GameObject) || (typeof(Component).IsAssignableFrom(t) && t.Assembly == typeof(Object).Assembly && !t.IsAbstract);
        }

        static Object Placeholder(Component comp, string name, Type type)
        {
            var go = new GameObject(name, true);
            go.transform.AttachTo(comp.transform);
            if (type == typeof(GameObject)) return go;
            return go.GetComponent(type) ?? go.AddComponent(type);
        }

        internal static Type FindType(string name)
        {
            if (name == null) return null;
            if (typeCache.TryGetValue(name, out Type cached)) return cached;
            Type found = null;
            foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
            {
                found = asm.GetType(name);
                if (found != null) break;
            }
            if (found == null)
            {
                foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
                {
                    Type[] types;
                    try { types = asm.GetTypes(); }
                    catch (ReflectionTypeLoadException e) { types = e.Types; }
                    foreach (var t in types)
                        if (t != null && t.Name == name && typeof(Object).IsAssignableFrom(t)) { found = t; break; }
                    if (found != null) break;
                }
            }
            if (found != null) typeCache[name] = found;
            return found;
        }
    }
}

// Stand-in for UnityEngine (Unity engine API): GameObject.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfFlag = true;
        internal string tagName = "Untagged";
        internal bool isAsset;              // part of a loaded prefab: not in the scene, gets no messages
        internal bool dontDestroyOnLoad;
        Transform ownTransform;

        public GameObject(string name) : this(name, false) { }

        internal GameObject(string name, bool asset)
        {
            this.name = name;
            isAsset = asset;
            ownTransform = new Transform();
            Attach(ownTransform);
            if (!asset) EngineHost.Register(this);
        }

        public Transform transform { get { return ownTransform; } }

        public GameObject gameObject { get { return this; } }

        public bool activeSelf { get { return activeSelfFlag; } }

        internal bool activeInHierarchy
        {
            get { return activeSelfFlag && (ownTransform.parent == null || ownTransform.parent.gameObject.activeInHierarchy); }
        }

        // Set by the host for the objects it builds (e.g. "MainCamera" for Camera.main).
        public string tag { get { return tagName; } set { tagName = value; } }

        /// <summary>
        /// Any string is taken as a tag here, with no check that the tag is defined; Unity reports
        /// an error for an undefined tag.
        /// </summary>
        public bool CompareTag(string tag) { return tagName == tag; }

        public void SetActive(bool value)
        {
            if (activeSelfFlag == value) return;
            bool was = activeInHierarchy;
            activeSelfFlag = value;
            if (!isAsset && was != activeInHierarchy) EngineHost.ActivationChanged(this, !was);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        internal Component AddComponent(Type type)
        {
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                if (req.requiredType != null && GetComponent(req.requiredType) == null && !req.requiredType.IsAbstract)
                    AddComponent(req.requiredType);
            }
            if (typeof(Transform).IsAssignableFrom(type))
            {
                if (!type.IsInstanceOfType(ownTransform)) ReplaceTransform((Transform)Activator.CreateInstance(type, true));
                return ownTransform;
            }
            var comp = (Component)Activator.CreateInstance(type, true);
            Attach(comp);
            if (!isAsset && activeInHierarchy && comp is MonoBehaviour mb) mb.Activate();
            return comp;
        }

        internal void Attach(Component comp)
        {
            comp.owner = this;
            components.Add(comp);
        }

        // A RectTransform takes the place of the plain Transform, keeping its place in the tree.
        void ReplaceTransform(Transform replacement)
        {
            Transform old = ownTransform;
            replacement.owner = this;
            replacement.CopyFrom(old);
            components[components.IndexOf(old)] = replacement;
            ownTransform = replacement;
            old.destroyed = true;
        }

        public T GetComponent<T>()
        {
            foreach (var c in components) if (c is T t) return t;
            return default(T);
        }

        internal Component GetComponent(Type type)
        {
            foreach (var c in components) if (type.IsInstanceOfType(c)) return c;
            return null;
        }

        public T[] GetComponentsInChildren<T>()
        {
            var found = new List<T>();
            CollectInChildren(this, found, true);
            return found.ToArray();
        }

        static void CollectInChildren<T>(GameObject go, List<T> found, bool isRoot)
        {
            if (!isRoot && !go.activeSelfFlag) return;
            foreach (var c in go.components) if (c is T t) found.Add(t);
            foreach (var child in go.ownTransform.children) CollectInChildren(child.gameObject, found, false);
        }

        public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }

        internal void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            if (isAsset || !activeInHierarchy) return;
            bool received = false;
            foreach (var c in components.ToArray())
            {
                if (c is MonoBehaviour mb && !mb.destroyed && mb.CallMessage(methodName, value)) received = true;
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }
    }
}

// Stand-in for UnityEngine (Unity engine API): Resources, loading files under EngineHost.ResourcesFolder.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public sealed class Resources
    {
        static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

        // a/b -> a/b.prefab (prefab asset), a/b.asset (ScriptableObject), any other a/b.* (TextAsset); else null.
        public static Object Load(string path)
        {
            if (loaded.TryGetValue(path, out Object cached) && cached != null) return cached;
            string dir = Path.Combine(EngineHost.ResourcesFolder, Path.GetDirectoryName(path) ?? "");
            string file = Path.GetFileName(path);
            if (!Directory.Exists(dir)) return null;
            string found = Array.Find(Directory.GetFiles(dir), f => Path.GetFileNameWithoutExtension(f) == file);
            if (found == null) return null;

            Object asset;
            // Every other extension becomes a TextAsset, images included, where Unity loads an
            // image as a texture.
            if (found.EndsWith(".prefab", StringComparison.Ordinal)) asset = PrefabLoader.LoadPrefab(File.ReadAllText(found));
            else if (found.EndsWith(".asset", StringComparison.Ordinal)) asset = PrefabLoader.LoadScriptableObject(File.ReadAllText(found));
            else asset = new TextAsset(File.ReadAllBytes(found));
            if (asset != null && asset.name == "") asset.name = file;
            loaded[path] = asset;
            return asset;
        }

        /// <summary>
        /// Asking for a component type gives null for a prefab, which loads as a GameObject; Unity
        /// returns the root's component.
        /// </summary>
        public static T Load<T>(string path) where T : Object { return Load(path) as T; }

        internal static void ClearCache()
        {
            foreach (var asset in loaded.Values)
            {
                if ((object)asset == null) continue;
                if (asset is GameObject go) MarkDestroyed(go); else asset.destroyed = true;
            }
            loaded.Clear();
        }

        static void MarkDestroyed(GameObject go)
        {
            go.destroyed = true;
            foreach (var c in go.components) c.destroyed = true;
            foreach (var child in go.transform.children) MarkDestroyed(child.gameObject);
        }
    }
}

using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Pooled items by prefab name (Resources): GetItem hands out an abandoned item of that name when
/// there is one, else a new copy of the prefab. Abandoned items wait, inactive, under the pool's
/// own object, so they outlive the scene that used them.
/// </summary>
public static class BMPool
{
    private static GameObject root;
    private static readonly Dictionary<string, Stack<GameObject>> freeItems = new Dictionary<string, Stack<GameObject>>();
    private static readonly Dictionary<GameObject, string> itemNames = new Dictionary<GameObject, string>();

    private static Transform Root
    {
        get
        {
            if (root == null)
            {
                // The engine was reset (or this is the first use): the old items are gone with it.
                freeItems.Clear();
                itemNames.Clear();
                root = new GameObject("BMPool");
                Object.DontDestroyOnLoad(root);
            }
            return root.transform;
        }
    }

    public static T GetItem<T>(string name, Transform parent = null)
    {
        GameObject item = GetItem(name, parent);
        return item != null ? item.GetComponent<T>() : default(T);
    }

    public static GameObject GetItem(string name, Transform parent)
    {
        Transform poolRoot = Root;
        GameObject item = null;
        Stack<GameObject> items;
        if (freeItems.TryGetValue(name, out items))
        {
            // Items destroyed while waiting (Unity null) are dropped.
            while (items.Count > 0 && item == null)
            {
                item = items.Pop();
            }
        }
        if (item == null)
        {
            item = Create(name);
            if (item == null)
            {
                return null;
            }
        }
        item.transform.SetParent(parent, false);
        item.SetActive(true);
        return item;
    }

    /// <summary>
    /// Gives the item back: it is deactivated and kept for the next GetItem of its name. An object
    /// the pool did not hand out is destroyed.
    /// </summary>
    public static void Abandon(GameObject item)
    {
        if (item == null)
        {
            return;
        }
        string name;
        if (!itemNames.TryGetValue(item, out name))
        {
            Object.Destroy(item);
            return;
        }
        Stack<GameObject> items = Free(name);
        if (items.Contains(item))
        {
            return;
        }
        item.SetActive(false);
        item.transform.SetParent(Root, false);
        items.Push(item);
    }

    /// <summary>
    /// Fills the pool up to count waiting items of that name.
    /// </summary>
    public static void WarmUpItem(string name, int count)
    {
        Transform poolRoot = Root;
        Stack<GameObject> items = Free(name);
        while (items.Count < count)
        {
            GameObject item = Create(name);
            if (item == null)
            {
                return;
            }
            Abandon(item);
        }
    }

    private static Stack<GameObject> Free(string name)
    {
        Stack<GameObject> items;
        if (!freeItems.TryGetValue(name, out items))
        {
            items = new Stack<GameObject>();
            freeItems.Add(name, items);
        }
        return items;
    }

    private static GameObject Create(string name)
    {
        GameObject prefab = Resources.Load(name) as GameObject;
        if (prefab == null)
        {
            Debug.LogError("BMPool : no prefab " + name);
            return null;
        }
        GameObject item = Object.Instantiate(prefab);
        itemNames.Add(item, name);
        return item;
    }
}

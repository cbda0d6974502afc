using UnityEngine;

/// <summary>
/// A small view made from the prefab named after its handler without "Handler"
/// (MissionIconHandler: "MissionIcon").
/// </summary>
public static class Widget
{
    public static T Create<T>() where T : MonoBehaviour, IWidget
    {
        string name = typeof(T).Name;
        if (name.EndsWith("Handler"))
        {
            name = name.Substring(0, name.Length - "Handler".Length);
        }
        GameObject prefab = Resources.Load(name) as GameObject;
        if (prefab == null)
        {
            Debug.LogError("Widget : no prefab " + name);
            return null;
        }
        return Object.Instantiate(prefab).GetComponent<T>();
    }
}

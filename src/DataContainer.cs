using UnityEngine;

/// <summary>
/// Holds one loaded T for the whole game. The postfix names the data set; Data is built on first
/// use for the postfix set at that time, and Reload builds it again, for example after the postfix
/// has changed.
/// </summary>
public class DataContainer<T> : MonoBehaviour where T : class, new()
{
    private static T data;
    private static string postfix = "";

    public static T Data
    {
        get
        {
            if (data == null)
            {
                data = new T();
            }
            return data;
        }
    }

    public static string GetPostfix()
    {
        return postfix;
    }

    public static void SetPostfix(string value)
    {
        postfix = value;
    }

    public static void Reload()
    {
        data = new T();
    }
}

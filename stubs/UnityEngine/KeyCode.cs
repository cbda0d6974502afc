// Stand-in for UnityEngine (Unity engine API): KeyCode.
namespace UnityEngine
{
    public enum KeyCode
    {
        Escape = 27,
        E = 101,
        Q = 113,
        R = 114,
        W = 119,
        X = 120,
        UpArrow = 273,
        DownArrow = 274,
        RightArrow = 275,
        LeftArrow = 276,
        Mouse0 = 323,
        Mouse1 = 324,
    }
}

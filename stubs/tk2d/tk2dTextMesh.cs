// Stand-in for 2D Toolkit (tk2d): tk2dTextMesh and tk2dUIMask, holding the values the game sets (no mesh is built).
using UnityEngine;

public class tk2dTextMesh : MonoBehaviour
{
    [SerializeField] Color _color = Color.white;

    public Color color
    {
        get { return _color; }
        set { _color = value; }
    }

    // Rebuilds the text mesh in the real toolkit; here there is no mesh, and the values hold as set.
    public void Commit()
    {
    }
}

public class tk2dUIMask : MonoBehaviour
{
    public Vector2 size = new Vector2(1f, 1f);

    // Rebuilds the mask mesh in the real toolkit; here there is no mesh, and size holds as set.
    public void Build()
    {
    }
}

// Stand-in for 2D Toolkit (tk2d): the sprites and sprite collections, holding the sprite, colour and scale the game sets.
using System;
using UnityEngine;

public class tk2dBaseSprite : MonoBehaviour
{
    public enum Anchor
    {
        LowerLeft,
        LowerCenter,
        LowerRight,
        UpperLeft,
        UpperCenter,
        UpperRight
    }

    [SerializeField] protected tk2dSpriteCollectionData collection;
    [SerializeField] protected int _spriteId;
    [SerializeField] protected string _spriteName = "";
    [SerializeField] protected Color _color = Color.white;
    [SerializeField] protected Vector3 _scale = Vector3.one;

    public tk2dSpriteCollectionData Collection { get { return collection; } }

    public int spriteId { get { return _spriteId; } }

    public Color color
    {
        get { return _color; }
        set { _color = value; }
    }

    // The sprite's own scale, apart from the transform's.
    public Vector3 scale
    {
        get { return _scale; }
        set { _scale = value; }
    }

    // False, and nothing changes, when the collection has no sprite of that name.
    public bool SetSprite(tk2dSpriteCollectionData newCollection, string spriteName)
    {
        int id = FindSprite(newCollection, spriteName);
        if (id < 0)
            return false;
        collection = newCollection;
        _spriteId = id;
        _spriteName = spriteName;
        return true;
    }

    protected static int FindSprite(tk2dSpriteCollectionData data, string spriteName)
    {
        if (data == null || data.spriteDefinitions == null)
            return -1;
        return Array.FindIndex(data.spriteDefinitions, d => d != null && d.name == spriteName);
    }
}

public class tk2dSprite : tk2dBaseSprite
{
    // Names the sprite; its id follows when the collection holds that name.
    public string spriteName
    {
        get { return _spriteName; }
        set
        {
            _spriteName = value;
            int id = FindSprite(collection, value);
            if (id >= 0)
                _spriteId = id;
        }
    }
}

public class tk2dSlicedSprite : tk2dBaseSprite
{
}

public class tk2dSpriteCollectionData : MonoBehaviour
{
    public tk2dSpriteDefinition[] spriteDefinitions = new tk2dSpriteDefinition[0];
}

[Serializable]
public class tk2dSpriteDefinition
{
    public string name;
}

public class tk2dSpriteAnimator : MonoBehaviour
{
}

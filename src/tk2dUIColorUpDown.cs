/*
 * Hooks the sibling tk2dUIItem's OnDown and OnUp events while this component is enabled and
 * unhooks them on disable, so only an enabled component recolours the sprite.
 */
using UnityEngine;

/// <summary>
/// Tints the object's sprite with downColor while its UI item is pressed and UpColor otherwise.
/// </summary>
public class tk2dUIColorUpDown : MonoBehaviour
{
    public Color UpColor = Color.white;
    public Color downColor = Color.white;

    private tk2dUIItem uiItem;

    void OnEnable()
    {
        uiItem = GetComponent<tk2dUIItem>();
        if (uiItem != null)
        {
            uiItem.OnDown += OnDown;
            uiItem.OnUp += OnUp;
        }
        // Applied on every enable, so a sprite disabled mid-press, whose release event was then
        // missed, comes back in UpColor.
        OnUp();
    }

    void OnDisable()
    {
        if (uiItem != null)
        {
            uiItem.OnDown -= OnDown;
            uiItem.OnUp -= OnUp;
        }
    }

    void OnChangeTheme()
    {
        OnUp();
    }

    void OnDown()
    {
        Tint(downColor);
    }

    void OnUp()
    {
        Tint(UpColor);
    }

    void Tint(Color color)
    {
        tk2dBaseSprite sprite = GetComponent<tk2dBaseSprite>();
        if (sprite != null)
        {
            sprite.color = color;
        }
    }
}

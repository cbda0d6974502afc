/*
 * Assigns a tk2d sprite's name and color together through one method.
 */
using UnityEngine;

public class BabyLoverDuckHandler : BMRecycler
{
    public tk2dSprite sprite;

    public void SetSprite(string spriteName, Color color)
    {
        sprite.spriteName = spriteName;
        sprite.color = color;
    }
}

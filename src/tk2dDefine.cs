/*
 * A stretch-side choice and tk2d tile flags that sit on bits 24 to 26 and combine by OR.
 */
using UnityEngine;

public enum STRETCH_SIDE {
    VIRTICAL,
    HORIZONTAL,
    BOTH }

[System.Flags]
public enum tk2dTileFlags
{
    None = 0,
    FlipX = 0x01 << 24, // 16777216
    FlipY = 0x01 << 25, // 33554432
    Rot90 = 0x01 << 26,  // 67108864
}

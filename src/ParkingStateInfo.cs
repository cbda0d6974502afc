using UnityEngine;

/// <summary>
/// Where the shot in flight will park: the cell and its world position, the direction of the
/// last leg, and the last wall it bounced off with the point it hit.
/// </summary>
public class ParkingStateInfo
{
    public enum WALL
    {
        BOTTOM,
        LEFT,
        RIGHT,
        TOP,
    }

    public Point destPoint;
    public Vector3 destPosition;
    public Vector3 direction;
    public Vector3 hitWallPos;
    public WALL wall;
}

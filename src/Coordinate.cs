/*
 * Maps between world positions and cells of a hexagonal grid whose odd rows are shifted half a
 * cell to the right and whose rows are 0.866 units apart, with row numbers growing downward. It
 * also lists neighbouring cells, grows neighbourhoods ring by ring, and provides 2D
 * point-to-segment distance and segment intersection helpers. All state is static and shared.
 */
using UnityEngine;
using System.Collections.Generic;
public class Coordinate  {

    /// <summary>
    /// width sets the horizontal centring: column 0 of an even row sits at x = -5 and column 10 at
    /// x = 5.
    /// </summary>
    public static int width = 11;
    public static int height = 16;
    /// <summary>
    /// gridWidth, not width, is the column bound that GetNeighborPoints checks.
    /// </summary>
    public static int gridWidth = 19; // 11+8

    public static float sizeX = 1f;
    public static float sizeY = 0.866f;


    //To avoiding search array for spinner, add this variable.
    public static Point spinnerPoint = new Point(9,10); // x,y 

    
    public static PuzzleCtrl PC;

    /// <summary>
    /// Inverse of PuzzleToWorld: rounds y to a row, then removes the half-cell shift on odd rows
    /// before rounding x. For (-4.5, -0.866), row 1 is odd, so x = (-4.5 - 0.5) + 5.5 - 0.5 = 0,
    /// giving (0, 1).
    /// </summary>
    public static Point WorldToPuzzle(Vector3 position)
    {
        Point retPoint = default(Point);

        retPoint.y = -(int)Mathf.Round(position.y / Coordinate.sizeY);
        if ((retPoint.y % 2) == 0)
        {
            retPoint.x = (int)Mathf.Round((position.x / Coordinate.sizeX) + (Coordinate.width / 2.0f) - 0.5f);
        }
        else
        {
            retPoint.x = (int)Mathf.Round(((position.x - (Coordinate.sizeX / 2.0f)) / Coordinate.sizeX) + (Coordinate.width / 2.0f) - 0.5f);
        }

        return retPoint;
    }

    public static Vector3 PuzzleToWorld(Point point)
    {
        return PuzzleToWorld(point.x, point.y);
    }

    public static Vector3 PuzzleToWorld(int x, int y)
    {
        Vector3 adjustedPos;

        adjustedPos = Vector3.zero;
        // Rows go downward in world space; row 2 is at y = -1.732.
        adjustedPos.y = -(y * sizeY);
        if ((y % 2) == 0)
        {
            adjustedPos.x = ((x - (width / 2.0f) + 0.5f) * sizeX);
        }
        else
        {
            adjustedPos.x = ((x - (width / 2.0f) + 0.5f) * sizeX) + (sizeX / 2.0f);
        }
        adjustedPos.z = 0;
        return adjustedPos;
    }

    /// <summary>
    /// Returns up to six cells: two in the same row plus two in the row above and two in the row
    /// below, which for even rows are columns x-1 and x and for odd rows x and x+1. Columns are
    /// kept within 0..gridWidth-1 and rows at or above 0, but rows below are not bounded.
    /// </summary>
    public static List<Point> GetNeighborPoints(Point point)
    {
        List<Point> retList = new List<Point>();

        if ((point.y % 2) == 0)
        {
            if (point.x - 1 >= 0) retList.Add(new Point(point.x - 1, point.y));

            if (point.x + 1 < gridWidth) retList.Add(new Point(point.x + 1, point.y));

            if (point.x - 1 >= 0) retList.Add(new Point(point.x - 1, point.y + 1));

            retList.Add(new Point(point.x, point.y + 1));

            if (point.x - 1 >= 0 && point.y - 1 >= 0) retList.Add(new Point(point.x - 1, point.y - 1));

            if (point.y - 1 >= 0) retList.Add(new Point(point.x, point.y - 1));


        }
        else
        {
            if (point.x - 1 >= 0) retList.Add(new Point(point.x - 1, point.y));

            if (point.x + 1 < gridWidth) retList.Add(new Point(point.x + 1, point.y));

            retList.Add(new Point(point.x, point.y + 1));

            if (point.x + 1 < gridWidth) retList.Add(new Point(point.x + 1, point.y + 1));

            if (point.y - 1 >= 0) retList.Add(new Point(point.x, point.y - 1));

            if (point.x + 1 < gridWidth && point.y - 1 >= 0) retList.Add(new Point(point.x + 1, point.y - 1));

        }

        return retList;
    }

    /// <summary>
    /// count = 1 gives just the direct neighbours; each further pass adds the unlisted neighbours
    /// of every cell collected so far. From the second pass on, the starting point itself is added
    /// too, because it neighbours its own neighbours.
    /// </summary>
    public static List<Point> GetNeighbor2Points(Point point,int count=1)
    {
        List<Point> retList = GetNeighborPoints(point);

        for (int i = 1; i < count; i++)
        {
            // tmpsize freezes the list length so cells added in this pass are expanded only in the
            // next one.
            int tmpsize = retList.Count;

            for (int j = 0; j < tmpsize; j++)
            {
                List<Point> points = GetNeighborPoints(retList[j]);

                for (int k = 0; k < points.Count; k++)
                {
                    if (retList.FindIndex(item => item == points[k]) < 0)
                        retList.Add(points[k]);
                }
            }
        }

        return retList;
    }

    public static float GetDistancePointToLine(Vector2 vPoint, Vector2 vStart, Vector2 vEnd)
    {
        float line_size;
        float r;
        Vector2 vPoint2;

        line_size = (vEnd - vStart).magnitude;
        // r is the projection of the point onto the segment as a fraction of its length; e.g.
        // point (1,1) against (0,0)-(2,0) gives r = 0.5, foot (1,0) and distance 1. Feet outside
        // the segment return the 999 sentinel instead of a distance.
        r = (((vPoint.x - vStart.x) * (vEnd.x - vStart.x)) + ((vPoint.y - vStart.y) * (vEnd.y - vStart.y))) / (line_size * line_size);
        if (r < 0 || r > 1)
            return 999f;
        // PI에서 선분에 내린 수선의 발 좌표
        vPoint2.x = vStart.x + (r * (vEnd.x - vStart.x));
        vPoint2.y = vStart.y + (r * (vEnd.y - vStart.y));
        // (vpoint - vpoint2)의 길이
        return (vPoint2 - vPoint).magnitude;
    }

    public static Vector3 GetIntersectPoint(Vector2 AP1, Vector2 AP2, Vector2 BP1, Vector2 BP2)
    {
        float t;
        float s;
        // under is the cross product of the two directions; zero means the segments are parallel
        // or collinear.
        float under = (BP2.y - BP1.y) * (AP2.x - AP1.x) - (BP2.x - BP1.x) * (AP2.y - AP1.y);
        if (under == 0)
            return Vector3.zero; // 말도 안되는 숫자를 리턴

        float _t = (BP2.x - BP1.x) * (AP1.y - BP1.y) - (BP2.y - BP1.y) * (AP1.x - BP1.x);
        float _s = (AP2.x - AP1.x) * (AP1.y - BP1.y) - (AP2.y - AP1.y) * (AP1.x - BP1.x);

        t = _t / under;
        s = _s / under;

        // t and s are positions along A and B; both must lie in 0..1 for the segments themselves
        // to cross, not just their lines.
        if (t < 0.0 || t > 1.0 || s < 0.0 || s > 1.0)
            return Vector3.zero; // 말도 안되는 숫자를 리턴
        if (_t == 0 && _s == 0)
        {
            return Vector3.zero; // 말도 안되는 숫자를 리턴
        }

        // The crossing is taken along segment A. Vector3.zero also stands for no intersection, so
        // callers cannot tell it apart from a real crossing at the origin.
        Vector3 res = new Vector3(AP1.x + t * (AP2.x - AP1.x), AP1.y + t * (AP2.y - AP1.y), 0);

        return res;
    }
}

/*
 * Compares CoordinateNodes by grid position only: two nodes are equal when both are non-null and
 * have the same x and y.
 */
using System.Collections;
using System.Collections.Generic;

public class CoordinateNodeComparer : IEqualityComparer<CoordinateNode>
{
    public bool Equals(CoordinateNode a, CoordinateNode b)
    {
        if (object.ReferenceEquals(a, b))
        {
            return true;
        }

        if (a != null && b != null && a.x == b.x && a.y == b.y)
        {
            return true;
        }

        return false;
    }

    public int GetHashCode(CoordinateNode obj)
    {
        // (1,2) and (2,1) both hash to 1 ^ 2 = 3; Equals then tells them apart.
        return obj.x.GetHashCode() ^ obj.y.GetHashCode();
    }
}

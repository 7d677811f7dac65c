/*
 * Vector helpers for rotation, component extremes and intersections of lines, rays and segments in
 * 2D and 3D. Each intersection test reports through a bool and writes its point into an out
 * parameter, which is zero when it returns false.
 */
using UnityEngine;

public static class Extensions
{
    /// <summary>
    /// Rotates counterclockwise by an angle in radians; (1,0) rotated by pi/2 gives (0,1).
    /// </summary>
    public static Vector2 Rotate(this Vector2 v, float angle)
    {
        return new Vector2(v.x * Mathf.Cos(angle) - v.y * Mathf.Sin(angle), v.x * Mathf.Sin(angle) + v.y * Mathf.Cos(angle));
    }
    public static float MaxComponent(this Vector3 v)
    {
        return Mathf.Max(v.x, Mathf.Max(v.y, v.z));
    }
    public static float MinComponent(this Vector3 v)
    {
        return Mathf.Min(v.x, Mathf.Min(v.y, v.z));
    }
    /// <summary>
    /// Returns the midpoint of the closest points on the two lines, which is the crossing point
    /// when they meet. t1 and t2 make the connecting segment perpendicular to both directions.
    /// </summary>
    public static bool GetClosestPointBetweenInfiniteLines(Vector3 p1, Vector3 d1, Vector3 p2, Vector3 d2, out Vector3 closestPoint)
    {
        closestPoint = Vector3.zero;
        var w0 = p2 - p1;
        var dot = Vector3.Dot(d1, d2);
        // Compares the dot product of the unit directions with 1 to detect parallel lines.
        if (Mathf.Approximately(Mathf.Abs(Vector3.Dot(d1.normalized, d2.normalized)), 1f))
        {
            return false;
        }

        var dot1 = Vector3.Dot(d1, w0);

        var dot2 = Vector3.Dot(d2, w0);

        var dd1 = Vector3.Dot(d1, d1);

        var dd2 = Vector3.Dot(d2, d2);

        var squaredLengthProduct = dd1 * dd2;
        // A zero direction normalizes to zero and passes the parallel check, so this test catches
        // it.
        if (Mathf.Approximately(squaredLengthProduct, 0))
        {
            return false;
        }

        var detInverse = 1 / (squaredLengthProduct - dot * dot);
        var t1 = (-dot * dot2 + dot1 * dd2) * detInverse;
        var t2 = (dot * dot1 - dot2 * dd1) * detInverse;
        var l1ClosestPoint = p1 + t1 * d1;
        var l2ClosestPoint = p2 + t2 * d2;
        closestPoint = 0.5f * (l1ClosestPoint + l2ClosestPoint);
        return true;
    }
    /// <summary>
    /// Uses 2D cross products on p1 + a*d1; only an exactly zero determinant counts as parallel,
    /// and the directions need not be unit length.
    /// </summary>
    public static bool GetIntersectionOfInfiniteLines(Vector2 p1, Vector2 d1, Vector2 p2, Vector2 d2, out Vector2 intersection)
    {
        var det = d1.x * d2.y - d1.y * d2.x;
        if (Mathf.Abs(det) > 0)
        {
            var a1 = p2 - p1;
            var a = (a1.x * d2.y - a1.y * d2.x) / det;
            intersection = d1 * a + p1;
            return true;
        }
        intersection = Vector2.zero;
        return false;
    }
    public static bool GetIntersectionOfRays(Vector2 p1, Vector2 d1, Vector2 p2, Vector2 d2, out Vector2 intersection)
    {
        var det = d1.x * d2.y - d1.y * d2.x;
        if (Mathf.Abs(det) > 0f)
        {
            var a1 = p2 - p1;
            var invDet = 1 / det;
            var a = (a1.x * d2.y - a1.y * d2.x) * invDet;
            var b = (a1.x * d1.y - a1.y * d1.x) * invDet;
            // The hit lies on both rays only when both parameters are positive.
            if (a > 0 && b > 0)
            {
                intersection = d1 * a + p1;
                return true;
            }
        }
        intersection = Vector2.zero;
        return false;
    }
    /// <summary>
    /// Parallel segments return false whether or not they are collinear, so overlapping segments
    /// report no point. Unlike the ray test, alpha and beta are inclusive, so touching endpoints
    /// count.
    /// </summary>
    public static bool GetIntersectionOfLineSegments(Vector2 p1, Vector2 p2, Vector2 q1, Vector2 q2, out Vector2 intersection)
    {
        intersection = new Vector2();
        var xd0 = p2 - p1;
        var xd1 = q2 - q1;
        var detxy = xd0.x * xd1.y - xd0.y * xd1.x;
        var q1p1 = q1 - p1;
        var detxP = q1p1.x * xd0.y - q1p1.y * xd0.x;
        if (Mathf.Approximately(detxy, 0) && Mathf.Approximately(detxP, 0))
        {
            return false;
        }
        if (Mathf.Approximately(detxy, 0) && !Mathf.Approximately(detxP, 0))
        {
            return false;
        }
        var alpha = (q1p1.x * xd1.y - q1p1.y * xd1.x) / detxy;
        var beta = (q1p1.x * xd0.y - q1p1.y * xd0.x) / detxy;
        if (!Mathf.Approximately(detxy, 0) && 0 <= alpha && alpha <= 1 && 0 <= beta && beta <= 1)
        {
            intersection = p1 + alpha * xd0;
            return true;
        }
        else
            return false;
    }
}

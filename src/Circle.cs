/*
 * Models a circle that serves as the boundary of a disk, and samples hyperbolic lines inside that
 * disk as point arrays for rendering. GetHyperbolicLinePoints inverts the first endpoint with
 * InvertPoint and intersects two perpendicular bisectors to find the center of the arc through
 * both endpoints. It then samples that arc with GetArcPoints, or falls back to an evenly spaced
 * straight segment. The intersection methods write into arrays the caller owns, or return a
 * trimmed copy. Each Vector2 and Vector3 overload pair runs the same math, and Vector3 outputs get
 * z of zero.
 */
using System;
using UnityEngine;

public class Circle
{
    public Vector2 center { get; set; }
    public float radius { get; set; }

    /// <summary>
    /// Arc centers at or beyond this many radii from this circle's center are drawn as straight
    /// segments instead; with radius 2 the cutoff distance is 200.
    /// </summary>
    protected static readonly float k_ArcRadialThreshold = 100f;

    public Circle()
    {
        center = Vector2.zero;
        radius = 1f;
    }

    public Circle(Vector2 center, float radius)
    {
        this.center = center;
        this.radius = radius;
    }
    /// <summary>
    /// The comparison is strict, so a point exactly on the boundary is not contained.
    /// </summary>
    public bool Contains(Vector2 point)
    {
        return (point - center).magnitude < radius;
    }

    /// <summary>
    /// Rotates startDirection by equal signed steps, so the sweep takes the shorter way round
    /// because SignedAngle stays within -180..180 degrees. Directions should be unit vectors, since
    /// each point is center + direction * radius.
    /// </summary>
    public void GetArcPoints(Vector2 startDirection, Vector2 endDirection, Vector2[] points, int startIndex, int length)
    {
        // Dividing by length - 1 makes the last point land on endDirection; with 5 points and 90
        // degrees, each step is 22.5 degrees.
        var angle = Vector2.SignedAngle(startDirection, endDirection) / (length - 1) * Mathf.Deg2Rad;
        var d = startDirection;
        for (int i = 0; i < length; i++)
        {
            points[i + startIndex] = center + d * radius;
            d = d.Rotate(angle);
        }
    }

    /// <summary>
    /// Same sampling as the Vector2 overload; each result is widened to a Vector3 with z of zero.
    /// </summary>
    public void GetArcPoints(Vector2 startDirection, Vector2 endDirection, Vector3[] points, int startIndex, int length)
    {
        var angle = Vector2.SignedAngle(startDirection, endDirection) / (length - 1) * Mathf.Deg2Rad;
        var d = startDirection;
        for (int i = 0; i < length; i++)
        {
            points[i + startIndex] = center + d * radius;
            d = d.Rotate(angle);
        }
    }

    /// <summary>
    /// The arc passes through p1, p2 and the inverse of p1, which makes it meet this circle at
    /// right angles. Its center is where the bisector of p1 and p2 meets the bisector of p1 and its
    /// inverse. A straight segment is written when p1 is at the center, when the bisectors are
    /// parallel because p1, p2 and the center are collinear, or when the center passes the
    /// threshold.
    /// </summary>
    public void GetHyperbolicLinePoints(Vector2 p1, Vector2 p2, Vector2[] points, int startIndex, int length)
    {
        var m = 0.5f * (p1 + p2);
        var p1Direction = (p2 - p1).normalized;

        var p1DirectionNormal = new Vector2(-p1Direction.y, p1Direction.x);
        if (InvertPoint(p1, out var p1Inverted))
        {
            // p1 and its inverse lie on one ray from the center, so their bisector runs along
            // d1Normal through this midpoint.
            var mInverted = 0.5f * (p1Inverted + p1);
            // construct a normal to the direction from the center to p1
            var d1Normal = (p1 - center).normalized;
            d1Normal = new Vector2(-d1Normal.y, d1Normal.x);

            if(Extensions.GetIntersectionOfInfiniteLines(m, p1DirectionNormal, mInverted, d1Normal, out var intersection))
            {
                // create arc if radius is below threshold
                if ((intersection - center).sqrMagnitude < (radius * k_ArcRadialThreshold) * (radius * k_ArcRadialThreshold))
                {
                    var arc = new Circle(intersection, (intersection - p1).magnitude);
                    arc.GetArcPoints((p1 - arc.center).normalized, (p2 - arc.center).normalized, points, startIndex, length);
                    return;
                }
            }
        }
        // Straight fallback: length 5 over a distance of 8 gives points 2 apart, ending exactly at
        // p2.
        var segmentMagnitude = (p2 - p1).magnitude / (length - 1);
        for (int i = 0; i < length; i++)
        {
            points[i + startIndex] = p1 + p1Direction * (segmentMagnitude * i);
        }
    }

    public void GetHyperbolicLinePoints(Vector2 p1, Vector2 p2, Vector3[] points, int startIndex, int length)
    {
        var m = 0.5f * (p1 + p2);
        var p1Direction = (p2 - p1).normalized;

        var p1DirectionNormal = new Vector2(-p1Direction.y, p1Direction.x);
        if (InvertPoint(p1, out var p1Inverted))
        {
            var mInverted = 0.5f * (p1Inverted + p1);
            // construct a normal to the direction from the center to p1
            var d1Normal = (p1 - center).normalized;
            d1Normal = new Vector2(-d1Normal.y, d1Normal.x);

            if (Extensions.GetIntersectionOfInfiniteLines(m, p1DirectionNormal, mInverted, d1Normal, out var intersection))
            {
                // create arc if radius is below threshold
                if ((intersection - center).sqrMagnitude < (radius * k_ArcRadialThreshold) * (radius * k_ArcRadialThreshold))
                {
                    var arc = new Circle(intersection, (intersection - p1).magnitude);
                    arc.GetArcPoints((p1 - arc.center).normalized, (p2 - arc.center).normalized, points, startIndex, length);
                    return;
                }
            }
        }

        var segmentMagnitude = (p2 - p1).magnitude / (length - 1);
        for (int i = 0; i < length; i++)
        {
            points[i + startIndex] = p1 + p1Direction * (segmentMagnitude * i);
        }
    }

    /// <summary>
    /// Builds the inverse, which lies on the ray from the center at radius squared over the point's
    /// distance, from two ray intersections. With a unit circle at the origin and point (0.5,0), p2
    /// is (0,1), the reflected ray runs along (1,-0.5) and it meets the x-axis at (2,0). Returns
    /// false when point equals the center, because the zero direction makes the rays parallel.
    /// </summary>
    public bool InvertPoint(Vector2 point, out Vector2 invertedPoint)
    {
        invertedPoint = Vector2.zero;
        var d = (point - center).normalized;
        // point on the circle in the direction of d
        var intersect = center + d * radius;
        // construct a direction normal to d
        var dNormal = new Vector2(-d.y, d.x);
        var p2 = center + dNormal * radius;
        // construct a normal from the circle that intersects P
        var n = (p2 - intersect).normalized;
        // reflect the direction from the point to p2 about the normal
        var r = Vector2.Reflect((p2 - point).normalized, n);
        return Extensions.GetIntersectionOfRays(center, d, p2, r, out invertedPoint);
    }
    public Vector2[] IntersectAlloc(Line2D line)
    {
        var result = new Vector2[2];
        var num = IntersectNonAlloc(line, result);

        if (num != result.Length)
            Array.Resize(ref result, num);

        return result;
    }
    /// <summary>
    /// Solves dotqq*t^2 + a*t + b = 0 for start + t*q, keeping t strictly between 0 and 1. Example:
    /// unit circle at the origin and segment (-2,0) to (0,0) give dotqq=4, a=-8 and b=3, so t0=0.5
    /// and t1=1.5, and only (-1,0) is written. intersections needs room for two entries.
    /// </summary>
    public int IntersectNonAlloc(Line2D line, Vector2[] intersections)
    {
        var p = line.start - center;
        var q = line.end - center - p;
        var dotqq = Vector2.Dot(q, q);
        var a = 2 * Vector2.Dot(q, p);
        var b = Vector2.Dot(p, p) - radius * radius;
        var d = a * a - 4 * dotqq * b;
        if (d < 0)
        {
            return 0;
        }

        d = Mathf.Sqrt(d);
        var t0 = (-a - d) / (2 * dotqq);
        var t1 = (-a + d) / (2 * dotqq);
        // Here t0 <= t1, so index 0 is the hit nearer line.start; a tangent touch gives two equal
        // points.
        if (t0 > 0 && t1 > 0 && t0 < 1 && t1 < 1)
        {
            // two intersections
            intersections[0] = line.start + t0 * q;
            intersections[1] = line.start + t1 * q;
            return 2;
        } else
        {
            // A single hit always lands in index 0, whichever root produced it.
            var hit = false;
            if(t0 > 0 && t0 < 1)
            {
                // one intersection
                intersections[0] = line.start + t0 * q;
                hit |= true;
            }

            if (t1 > 0 && t1 < 1)
            {
                intersections[0] = line.start + t1 * q;
                hit |= true;
            }

            return hit ? 1 : 0;
        }
    }

    public Vector2[] IntersectAlloc(Circle circle)
    {
        var intersections = new Vector2[2];
        intersections[0] = Vector2.zero;
        intersections[1] = Vector2.zero;

        var num = IntersectNonAlloc(circle, intersections);

        if (num != intersections.Length)
            Array.Resize(ref intersections, num);

        return intersections;
    }

    /// <summary>
    /// Writes 0, 1 or 2 intersection points of two circles. Centers that are too far apart, one
    /// circle inside the other and a shared center give 0.
    /// </summary>
    public int IntersectNonAlloc(Circle circle, Vector2[] intersections)
    {
        float d;
        Vector2 f = circle.center - center;
        d = f.magnitude;
        // no solution when the distance between the centers exceeds the sum of the radii
        if (d > (radius + circle.radius))
        {
            return 0;
        }
        // no solution when one circle lies inside the other or both share a center
        if ((d < Mathf.Abs(radius - circle.radius)) || (d == 0))
        {
            return 0;
        }
        // Exact float equality; internal tangency falls through to the general path, where h is
        // zero and the two points coincide.
        if (d == (radius + circle.radius))
        {
            intersections[0] = (center + (radius) * (circle.center - center).normalized);
            return 1;
        }

        var di = 1 / d;
        float a, h;
        // a is the distance from this center to the chord midpoint v, and h is half the chord.
        // Example: centers (0,0) and (2,0), both with radius 2, give a=1 and h=sqrt(3), so the
        // points are (1,-sqrt(3)) and (1,sqrt(3)).
        a = (this.radius * this.radius - circle.radius * circle.radius + d * d) / (2 * d);

        h = Mathf.Sqrt(this.radius * this.radius - a * a);

        var v = center + a * f * di;

        intersections[0].x = v.x + h * (circle.center.y - center.y) * di;
        intersections[0].y = v.y - h * (circle.center.x - center.x) * di;

        intersections[1].x = v.x - h * (circle.center.y - center.y) * di;
        intersections[1].y = v.y + h * (circle.center.x - center.x) * di;

        return 2;
    }
}

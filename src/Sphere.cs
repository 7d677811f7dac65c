using System;
using UnityEngine;

/// <summary>
/// The sphere model used to bend straight segments into curves. Points strictly inside the radius
/// count as contained.
/// </summary>
public class Sphere
{
    public Vector3 center { get; set; }

    public float radius { get; set; }

    public Sphere()
    {
        center = Vector3.zero;
        radius = 1.0f;
    }

    public Sphere(Vector3 center, float radius)
    {
        this.center = center;
        this.radius = radius;
    }

    public bool Contains(Vector3 point)
    {
        return (point - center).magnitude < radius;
    }

    /// <summary>
    /// Returns an array of points on the sphere between two points.
    /// </summary>
    /// <param name="line">Line points to create the hyperbolic line between.</param>
    /// <param name="points">Points array to populate with sample points.</param>
    /// <param name="startIndex">Starting index point in the points array to start populating.</param>
    /// <param name="length">Length of elements to retrieve and populate into the points array.</param>
    public void GetHyperbolicLinePoints(Line3D line, Vector3[] points, int startIndex, int length)
    {
        var linePlane = new Plane(center, line.start, line.end);

        // A zero-length normal means the center, start and end are collinear, so no unique plane
        // exists. The points are then spaced evenly along the straight segment.
        if (Mathf.Approximately(Vector3.Dot(linePlane.normal, linePlane.normal), 0))
        {
            // Given points are co-linear with the center of the sphere.

            var magnitude = line.GetMagnitude();
            var direction = line.GetDirection();
            // This needs length of at least 2, or the step divides by zero. For example, a
            // magnitude of 4 and a length of 5 give a step of 1.
            var deltaDistance = magnitude / (length - 1);

            for (var i = 0; i < length; ++i)
            {
                points[i + startIndex] = line.start + direction * (deltaDistance * i);
            }

            return;
        }

        var offset = -center;
        // Rotates the plane of the segment onto the XY plane, so the 2D circle routine can work on
        // x and y and drop z.
        var hyperbolicRotation = Quaternion.FromToRotation(linePlane.normal, Vector3.forward);
        var reverseRotation = Quaternion.Inverse(hyperbolicRotation);
        var start = hyperbolicRotation * (offset + line.start);
        var end = hyperbolicRotation * (offset + line.end);
        var projectedCircle = new Circle(Vector2.zero, radius);

        projectedCircle.GetHyperbolicLinePoints((Vector2)start, (Vector2)end, points, startIndex, length);

        for (int i = startIndex; i < (startIndex + length); ++i)
        {
            // Undoes the rotation and then the centering, which puts the 2D results back in world
            // space.
            points[i] = (reverseRotation * points[i]) - offset;
        }
    }

    public void GetHyperbolicLinePoints(Vector3 start, Vector3 end, Vector3[] points, int startIndex, int length)
    {
        GetHyperbolicLinePoints(new Line3D(start, end), points, startIndex, length);
    }

    /// <summary>
    /// Return the inversion of a point within this circle.
    /// </summary>
    /// <param name="point">Point within this circle to invert.</param>
    /// <param name="invertedPoint">A point at infinity will be returned if the point is outside of the circle.</param>
    /// <returns>True, if the returned point is valid. Otherwise, false.</returns>
    public bool GetInversionOfInteriorPoint(Vector3 point, out Vector3 invertedPoint)
    {
        invertedPoint = Vector3.zero;

        var diffPoint = point - center;
        var distance = diffPoint.magnitude;

        if (distance > radius)
        {
            return false;
        }

        // A point on the sphere inverts to itself.
        if (Mathf.Approximately(distance, radius))
        {
            invertedPoint = point;

            return true;
        }

        Vector3 forward = diffPoint;
        Vector3 up = Vector3.up;
        Vector3 right = Vector3.right;

        Vector3.OrthoNormalize(ref forward, ref up, ref right);

        // Builds a chord perpendicular to the center direction, four radii long, so it always
        // crosses the sphere for an interior point.
        var line = new Line3D(point - up * radius * 2, point + up * radius * 2);
        var intersections = IntersectAlloc(line);

        if (intersections.Length < 2)
        {
            return false;
        }

        var pointAOnCircle = (intersections[0] - center).normalized;
        var pointBOnCircle = (intersections[1] - center).normalized;

        // Get the tangent vectors to the intersections.

        pointAOnCircle = Vector3.Cross(pointAOnCircle, right);
        pointBOnCircle = Vector3.Cross(pointBOnCircle, right);

        // Find closest point between the two tangents.

        return Extensions.GetClosestPointBetweenInfiniteLines(intersections[0], pointAOnCircle, intersections[1], pointBOnCircle, out invertedPoint);
    }

    /// <summary>
    /// Returns the points of intersection on the given line and this circle.
    /// </summary>
    /// <param name="line">Line to intersect this sphere with.</param>
    /// <returns></returns>
    public Vector3[] IntersectAlloc(Line3D line)
    {
        // Preallocated with two slots, the most a line can hit, then trimmed to the real count.
        var intersectionPoints = new Vector3[] { Vector3.zero, Vector3.zero };
        var length = IntersectNonAlloc(line, intersectionPoints);

        if (length != intersectionPoints.Length)
        {
            Array.Resize(ref intersectionPoints, length);
        }

        return intersectionPoints;
    }

    /// <summary>
    /// Returns the points of intersection on the given line and this circle.
    /// </summary>
    /// <param name="line">Line to intersect this sphere with.</param>
    /// <param name="intersections">An allocated array of Vector3 types that will contain the intersections.  This must contain allocated variables.</param>
    /// <returns>Number of intersections returned.  If > 1, use the first n-returned intersection values.</returns>
    public int IntersectNonAlloc(Line3D line, Vector3[] intersections)
    {
        var rayOrigin = line.start - center;
        var rayDirection = line.GetDirection();
        var magnitude = line.GetMagnitude();
        // The parameters come from solving |o + t d|^2 = r^2 with d of unit length, which gives t
        // = -b ± sqrt(b^2 - c).
        var b = Vector3.Dot(rayOrigin, rayDirection);
        var c = Vector3.Dot(rayOrigin, rayOrigin) - (radius * radius);

        // Returns early when the start lies outside the sphere and the direction points away from
        // it, so no hit is possible.
        if ((c > 0.0f) && (b > 0.0))
        {
            return 0;
        }

        var discriminant = (b * b) - c;

        if (discriminant < 0.0f)
        {
            return 0;
        }

        // Special case for discriminant == 0.0f.
        var t0 = -b - Mathf.Sqrt(discriminant);
        var t1 = -b + Mathf.Sqrt(discriminant);

        // A tangent hit gives equal roots, and it counts only if it lies ahead of the start and
        // within the segment.
        if (Mathf.Approximately(t0, t1) && (t0 > 0.0f))
        {
            if (t0 > magnitude)
            {
                return 0;
            }

            intersections[0] = line.start + rayDirection * t0;

            return 1;
        }
        else if ((t0 <= 0.0f) && (t1 >= 0.0f))
        {
            if (t1 > magnitude)
            {
                return 0;
            }

            intersections[0] = line.start + rayDirection * t1;

            return 1;
        }
        else if ((t0 >= 0.0f) && (t1 <= 0.0f))
        {
            if (t0 > magnitude)
            {
                return 0;
            }

            intersections[0] = line.start + rayDirection * t0;

            return 1;
        }
        else if (t0 < t1)
        {
            // Both hits lie ahead. They are returned nearest first, and a far hit past the segment
            // end is dropped.
            if ((t0 < magnitude) && (t1 < magnitude))
            {
                intersections[0] = line.start + rayDirection * t0;
                intersections[1] = line.start + rayDirection * t1;

                return 2;
            }
            else if ((t0 <= magnitude) && (t1 > magnitude))
            {
                intersections[0] = line.start + rayDirection * t0;

                return 1;
            }
        }
        else
        {
            if ((t0 < magnitude) && (t1 < magnitude))
            {
                intersections[0] = line.start + rayDirection * t1;
                intersections[1] = line.start + rayDirection * t0;

                return 2;
            }
            else if ((t1 <= magnitude) && (t0 > magnitude))
            {
                intersections[0] = line.start + rayDirection * t1;

                return 1;
            }
        }

        return 0;
    }
}

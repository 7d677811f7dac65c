/*
 * Unit tests for the geometry helpers: Circle and Sphere containment, inversion, arc and
 * hyperbolic-line sampling and intersection, plus the vector extensions and the Line2D and Line3D
 * segment types. Each test builds its own shapes from small values, so the expected points can be
 * worked out by hand and compared through the Utilities approximate asserts or NUnit constraints.
 * The two private helpers serve the hyperbolic-line checks. Circumcenter recovers the circle
 * through three samples, and AssertHyperbolicArc uses it to check that the samples lie on one
 * circle meeting the disk at right angles. The sphere test projects its 3D samples into a plane so
 * it can reuse the same check.
 */
using NUnit.Framework;
using TestHelper;
using UnityEngine;

public class GeometryTests
{
    /// <summary>Center of the circle through three points.</summary>
    static Vector2 Circumcenter(Vector2 a, Vector2 b, Vector2 c)
    {
        // Solves for the point equidistant from a, b and c; d is twice the signed area of the
        // triangle, so collinear points make d zero and the float division gives infinity or NaN
        // rather than throwing.
        var d = 2 * (a.x * (b.y - c.y) + b.x * (c.y - a.y) + c.x * (a.y - b.y));
        var x = (a.sqrMagnitude * (b.y - c.y) + b.sqrMagnitude * (c.y - a.y) + c.sqrMagnitude * (a.y - b.y)) / d;
        var y = (a.sqrMagnitude * (c.x - b.x) + b.sqrMagnitude * (a.x - c.x) + c.sqrMagnitude * (b.x - a.x)) / d;
        return new Vector2(x, y);
    }

    /// <summary>Asserts that points run from p1 to p2 along a circle meeting the disk's boundary at right angles.</summary>
    static void AssertHyperbolicArc(Circle disk, Vector2[] points, Vector2 p1, Vector2 p2)
    {
        // The first sample must match p1 and the last must lie within 1e-4 of p2, so sampling has
        // to include both ends, in order.
        Utilities.AssertVector2AreApproximatelyEqual(p1, points[0]);
        Assert.That((points[points.Length - 1] - p2).magnitude, Is.LessThan(1e-4f));
        // The middle sample fixes the third point of the circle; if p1, that sample and p2 were
        // collinear the center would not be finite, so this check suits only curved arcs.
        var center = Circumcenter(p1, points[points.Length / 2], p2);
        var radius = (center - p1).magnitude;
        foreach (var point in points)
        {
            Assert.That((point - center).magnitude, Is.EqualTo(radius).Within(1e-3f));
            // Samples must stay inside the disk, with a 1e-4 allowance for points landing on the
            // boundary, which Contains excludes.
            Assert.That(disk.Contains(point) || (point - disk.center).magnitude < disk.radius + 1e-4f);
        }
        // Two circles meet at right angles exactly when the squared distance between their centers
        // equals the sum of their squared radii.
        Assert.That((center - disk.center).sqrMagnitude, Is.EqualTo(disk.radius * disk.radius + radius * radius).Within(1e-3f));
    }

    [Test]
    public void CircleContainsAndInverts()
    {
        var circle = new Circle(new Vector2(1, 1), 2);
        // (2,2) lies about 1.414 from the center, inside radius 2, while (3,1) lies exactly 2
        // away, so Contains is strict.
        Assert.That(circle.Contains(new Vector2(2, 2)));
        Assert.That(circle.Contains(new Vector2(3, 1)), Is.False, "a point on the boundary is not contained");

        Assert.That(circle.InvertPoint(new Vector2(1.5f, 1.5f), out var inverted));
        // distance d = 0.707 inverts to r * r / d = 5.657 along the same direction
        Utilities.AssertVector2AreApproximatelyEqual(new Vector2(5, 5), inverted);
    }

    [Test]
    public void CircleSamplesArcs()
    {
        var circle = new Circle(new Vector2(1, 0), 2);
        var points = new Vector2[5];
        // The expectations treat start and end as directions from the center scaled by the radius:
        // up gives (1,0)+2·(0,1) = (1,2). Five samples cover 90° to 180° in steps of 22.5°, so
        // index 2 sits at 135°, that is (1,0)+2·(-0.707,0.707) = (1-√2, √2).
        circle.GetArcPoints(Vector2.up, new Vector2(-1, 0), points, 0, 5);
        Utilities.AssertVector2AreApproximatelyEqual(new Vector2(1, 2), points[0]);
        Utilities.AssertVector2AreApproximatelyEqual(new Vector2(1 - Mathf.Sqrt(2), Mathf.Sqrt(2)), points[2]);
        Utilities.AssertVector2AreApproximatelyEqual(new Vector2(-1, 0), points[4]);
    }

    [Test]
    public void CircleSamplesHyperbolicLines()
    {
        var disk = new Circle(new Vector2(1, 1), 2);
        var points = new Vector2[16];
        // Both ends sit about 1.118 from the center, inside the disk, and are not collinear with
        // it (the cross product of their offsets is -1.25), so the result must be a curved arc.
        var p1 = new Vector2(0.5f, 2);
        var p2 = new Vector2(2, 1.5f);
        disk.GetHyperbolicLinePoints(p1, p2, points, 0, 16);
        AssertHyperbolicArc(disk, points, p1, p2);

    }

    [Test]
    public void CircleSamplesStraightLinesThroughTheCenter()
    {
        var disk = new Circle(new Vector2(1, 1), 2);
        var points = new Vector2[5];
        // From the center the point has no inverse; along a diameter the arc would be endless.
        disk.GetHyperbolicLinePoints(new Vector2(1, 1), new Vector2(2, 1), points, 0, 5);
        // With one end at the center the samples are expected evenly spaced along the segment:
        // five points from x = 1 to 2 step by 0.25.
        Utilities.AssertVector2AreApproximatelyEqual(new Vector2(1.25f, 1), points[1]);
        // The start sits 0.00001 off the line through the center, yet the expected sample is plain
        // linear interpolation at t = 0.75: x = 1.5 and y = 1.00001 - 0.75·0.00001 = 1.0000025, so
        // a nearly collinear pair is expected to be drawn straight.
        disk.GetHyperbolicLinePoints(new Vector2(0, 1.00001f), new Vector2(2, 1), points, 0, 5);
        Utilities.AssertVector2AreApproximatelyEqual(new Vector2(1.5f, 1.0000025f), points[3]);
    }

    [Test]
    public void CircleMeetsSegments()
    {
        var circle = new Circle(Vector2.zero, 1);
        // Hits come in order along the segment from its start, which the reversed segment on the
        // next line confirms.
        Assert.That(circle.IntersectAlloc(new Line2D(new Vector2(-2, 0), new Vector2(2, 0))), Is.EqualTo(new[] { new Vector2(-1, 0), new Vector2(1, 0) }));
        Assert.That(circle.IntersectAlloc(new Line2D(new Vector2(2, 0), new Vector2(-2, 0)))[0], Is.EqualTo(new Vector2(1, 0)), "the hit nearer start comes first");
        // A segment from the center crosses the boundary once, in either direction.
        Assert.That(circle.IntersectAlloc(new Line2D(new Vector2(0, 0), new Vector2(0, -2))), Is.EqualTo(new[] { new Vector2(0, -1) }));
        Assert.That(circle.IntersectAlloc(new Line2D(new Vector2(0, -2), new Vector2(0, 0))), Is.EqualTo(new[] { new Vector2(0, -1) }));
        Assert.That(circle.IntersectAlloc(new Line2D(new Vector2(-0.5f, 0), new Vector2(0.5f, 0))), Is.Empty, "both ends inside");
        // The line y = 2 passes a full unit beyond the circle.
        Assert.That(circle.IntersectAlloc(new Line2D(new Vector2(-2, 2), new Vector2(2, 2))), Is.Empty);
        Assert.That(circle.IntersectAlloc(new Line2D(new Vector2(1, 0), new Vector2(2, 0))), Is.Empty, "touching at an end does not count");
    }

    [Test]
    public void CircleMeetsCircles()
    {
        var circle = new Circle(Vector2.zero, 5);
        // For equal radii 5 with centers 8 apart, the shared chord sits at x = 64/16 = 4 with
        // half-height √(25-16) = 3; the lower point (4,-3) is expected first.
        var points = circle.IntersectAlloc(new Circle(new Vector2(8, 0), 5));
        Assert.That(points, Has.Length.EqualTo(2));
        Utilities.AssertVector2AreApproximatelyEqual(new Vector2(4, -3), points[0]);
        Utilities.AssertVector2AreApproximatelyEqual(new Vector2(4, 3), points[1]);
        // Centers 10 apart equal the radius sum, so the circles touch once at (5,0); at 11 apart
        // they miss.
        Assert.That(circle.IntersectAlloc(new Circle(new Vector2(10, 0), 5)), Is.EqualTo(new[] { new Vector2(5, 0) }));
        Assert.That(circle.IntersectAlloc(new Circle(new Vector2(11, 0), 5)), Is.Empty);
        // Distance 1 is less than the radius difference 3, so the small circle lies wholly inside
        // without touching.
        Assert.That(circle.IntersectAlloc(new Circle(new Vector2(1, 0), 2)), Is.Empty, "inside");
        Assert.That(circle.IntersectAlloc(new Circle(Vector2.zero, 5)), Is.Empty, "same center");
    }

    [Test]
    public void SphereContainsAndInvertsInteriorPoints()
    {
        var sphere = new Sphere(new Vector3(1, 2, 3), 2);
        // (2,3,4) is √3 ≈ 1.732 from the center, inside; (3,2,3) is exactly on the surface and, as
        // with Circle, not contained.
        Assert.That(sphere.Contains(new Vector3(2, 3, 4)));
        Assert.That(sphere.Contains(new Vector3(3, 2, 3)), Is.False);

        // distance d = 1 inverts to r * r / d = 4 along the same direction
        Assert.That(sphere.GetInversionOfInteriorPoint(new Vector3(1.6f, 2, 3.8f), out var inverted));
        Assert.That((inverted - new Vector3(3.4f, 2, 6.2f)).magnitude, Is.LessThan(1e-4f));
        // An offset of (0,1,0) at distance 1 maps to (0,4,0), giving (1,6,3).
        Assert.That(sphere.GetInversionOfInteriorPoint(new Vector3(1, 3, 3), out inverted), "a point straight above the center");
        Assert.That((inverted - new Vector3(1, 6, 3)).magnitude, Is.LessThan(1e-4f));
        // Unlike Contains, inversion accepts a point on the surface, where r·r/d = r leaves it in
        // place; a point 3 away is rejected.
        Assert.That(sphere.GetInversionOfInteriorPoint(new Vector3(3, 2, 3), out inverted), "a point on the sphere");
        Assert.That(inverted, Is.EqualTo(new Vector3(3, 2, 3)));
        Assert.That(sphere.GetInversionOfInteriorPoint(new Vector3(4, 2, 3), out _), Is.False);
    }

    [Test]
    public void SphereSamplesHyperbolicLines()
    {
        var sphere = new Sphere(new Vector3(1, 2, 3), 2);
        var start = new Vector3(1.5f, 2.5f, 3.5f);
        var end = new Vector3(0, 2, 4);
        var points = new Vector3[16];
        sphere.GetHyperbolicLinePoints(start, end, points, 0, 16);

        // In the plane of the center and both ends, the same arc as the disk's.
        var normal = Vector3.Cross(start - sphere.center, end - sphere.center).normalized;
        // normal is perpendicular to both end offsets, so u and v = normal × u form a unit
        // orthonormal basis of that plane. InPlane maps the sphere center to the origin, letting
        // the 2D check run against a circle of radius 2 at (0,0).
        var u = (start - sphere.center).normalized;
        var v = Vector3.Cross(normal, u);
        Vector2 InPlane(Vector3 p) => new Vector2(Vector3.Dot(p - sphere.center, u), Vector3.Dot(p - sphere.center, v));
        var flat = new Vector2[16];
        for (var i = 0; i < 16; i++)
        {
            // Every sample must lie in the plane through the center and both ends.
            Assert.That(Vector3.Dot(points[i] - sphere.center, normal), Is.EqualTo(0).Within(1e-4f));
            flat[i] = InPlane(points[i]);
        }
        AssertHyperbolicArc(new Circle(Vector2.zero, 2), flat, InPlane(start), InPlane(end));

        // Collinear with the center: evenly spaced along the segment.
        sphere.GetHyperbolicLinePoints(new Vector3(1, 2, 2), new Vector3(1, 2, 4), points, 0, 5);
        Utilities.AssertVector3AreApproximatelyEqual(new Vector3(1, 2, 2.5f), points[1]);
        // The ends lie on the z line through the center (1,2,3), so the five samples step by 0.5
        // in z from 2 to 4.
        Utilities.AssertVector3AreApproximatelyEqual(new Vector3(1, 2, 4), points[4]);
    }

    [Test]
    public void SphereMeetsSegments()
    {
        var sphere = new Sphere(Vector3.zero, 1);
        // Hits are ordered from the segment's start, as with Circle.
        Assert.That(sphere.IntersectAlloc(new Line3D(new Vector3(0, 0, -2), new Vector3(0, 0, 2))), Is.EqualTo(new[] { new Vector3(0, 0, -1), new Vector3(0, 0, 1) }));
        // From the center outward only the exit point counts, in either direction.
        Assert.That(sphere.IntersectAlloc(new Line3D(Vector3.zero, new Vector3(0, 2, 0))), Is.EqualTo(new[] { Vector3.up }));
        Assert.That(sphere.IntersectAlloc(new Line3D(new Vector3(0, 2, 0), Vector3.zero)), Is.EqualTo(new[] { Vector3.up }));
        Assert.That(sphere.IntersectAlloc(new Line3D(new Vector3(-0.5f, 0, 0), new Vector3(0.5f, 0, 0))), Is.Empty, "both ends inside");
        Assert.That(sphere.IntersectAlloc(new Line3D(new Vector3(2, 0, 0), new Vector3(3, 0, 0))), Is.Empty, "pointing away");
        Assert.That(sphere.IntersectAlloc(new Line3D(new Vector3(-3, 0, 0), new Vector3(-2, 0, 0))), Is.Empty, "stopping short");
        // The segment at y = 2 passes a unit above the sphere.
        Assert.That(sphere.IntersectAlloc(new Line3D(new Vector3(-2, 2, 0), new Vector3(2, 2, 0))), Is.Empty);
    }

    [Test]
    public void ExtensionsRotateAndPickComponents()
    {
        // The angle is in radians and turns counterclockwise: (1,2) turned by 90° becomes (-2,1).
        Utilities.AssertVector2AreApproximatelyEqual(new Vector2(-2, 1), new Vector2(1, 2).Rotate(Mathf.PI / 2));
        Assert.That(new Vector3(1, -4, 3).MaxComponent(), Is.EqualTo(3));
        // Components are compared by signed value, so -4 is the minimum.
        Assert.That(new Vector3(1, -4, 3).MinComponent(), Is.EqualTo(-4));
    }

    [Test]
    public void ExtensionsFindClosestPointBetweenLines()
    {
        // Lines are given by point and direction: the x axis and the vertical line through x = 2,
        // z = 2. Their nearest points are (2,0,0) and (2,0,2), and the expected result is their
        // midpoint (2,0,1).
        Assert.That(Extensions.GetClosestPointBetweenInfiniteLines(new Vector3(0, 0, 0), Vector3.right, new Vector3(2, 5, 2), Vector3.up, out var closest));
        Utilities.AssertVector3AreApproximatelyEqual(new Vector3(2, 0, 1), closest);
        // Opposite directions still count as parallel.
        Assert.That(Extensions.GetClosestPointBetweenInfiniteLines(Vector3.zero, Vector3.right, Vector3.up, -Vector3.right, out _), Is.False, "parallel");
    }

    [Test]
    public void ExtensionsIntersectLinesRaysAndSegments()
    {
        // Lines take a point and a direction; (5,1)+s·(0,1) meets the x axis at s = -1, which
        // infinite lines accept.
        Assert.That(Extensions.GetIntersectionOfInfiniteLines(new Vector2(0, 0), new Vector2(1, 0), new Vector2(5, 1), new Vector2(0, 1), out var point));
        Utilities.AssertVector2AreApproximatelyEqual(new Vector2(5, 0), point);
        Assert.That(Extensions.GetIntersectionOfInfiniteLines(Vector2.zero, Vector2.up, new Vector2(1, 0), Vector2.up, out _), Is.False);

        // Starting at (5,-1) the second ray reaches (5,0) at s = 1 while the first gets there at t
        // = 5, both forward.
        Assert.That(Extensions.GetIntersectionOfRays(new Vector2(0, 0), new Vector2(1, 0), new Vector2(5, -1), new Vector2(0, 1), out point));
        Utilities.AssertVector2AreApproximatelyEqual(new Vector2(5, 0), point);
        Assert.That(Extensions.GetIntersectionOfRays(new Vector2(0, 0), new Vector2(-1, 0), new Vector2(5, 1), new Vector2(0, 1), out _), Is.False, "behind both");
        // Same inputs as the first infinite-line case, but s = -1 puts the meeting point behind
        // the second ray.
        Assert.That(Extensions.GetIntersectionOfRays(new Vector2(0, 0), new Vector2(1, 0), new Vector2(5, 1), new Vector2(0, 1), out _), Is.False, "behind the second");

        // Segments take two endpoints instead; the diagonals of the square from (0,0) to (2,2)
        // cross at (1,1).
        Assert.That(Extensions.GetIntersectionOfLineSegments(new Vector2(0, 0), new Vector2(2, 2), new Vector2(0, 2), new Vector2(2, 0), out point));
        Utilities.AssertVector2AreApproximatelyEqual(new Vector2(1, 1), point);
        Assert.That(Extensions.GetIntersectionOfLineSegments(new Vector2(0, 0), new Vector2(2, 2), new Vector2(0, 2), new Vector2(0.9f, 1.1f), out _), Is.False, "short of the other");
        // Overlapping collinear segments have no single meeting point and are rejected.
        Assert.That(Extensions.GetIntersectionOfLineSegments(new Vector2(0, 0), new Vector2(2, 0), new Vector2(1, 0), new Vector2(3, 0), out _), Is.False, "collinear");
        Assert.That(Extensions.GetIntersectionOfLineSegments(new Vector2(0, 0), new Vector2(2, 0), new Vector2(0, 1), new Vector2(2, 1), out _), Is.False, "parallel");
    }

    [Test]
    public void LinesMeasureAndPrint()
    {
        var line2 = new Line2D(new Vector2(1, 1), new Vector2(4, 5));
        // The offset (3,4) has length 5, so the direction is (0.6,0.8).
        Utilities.AssertVector2AreApproximatelyEqual(new Vector2(0.6f, 0.8f), line2.GetDirection());
        Assert.That(line2.GetMagnitude(), Is.EqualTo(5));
        Assert.That(line2.GetSquareMagnitude(), Is.EqualTo(25));
        // A default, zero-length line gives a zero direction rather than NaN.
        Assert.That(new Line2D().GetDirection(), Is.EqualTo(Vector2.zero));

        var line3 = new Line3D(new Vector3(1, 2, 3), new Vector3(3, 5, 9));
        // The offset (2,3,6) has length 7, so the direction is that offset divided by 7.
        Utilities.AssertVector3AreApproximatelyEqual(new Vector3(2, 3, 6) * (1f / 7), line3.GetDirection());
        Assert.That(line3.GetMagnitude(), Is.EqualTo(7));
        Assert.That(line3.GetSquareMagnitude(), Is.EqualTo(49));
        // ToString prints both ends as "[start->end]" with one decimal by default; a format
        // argument is applied to each component.
        Assert.That(line3.ToString(), Is.EqualTo("[(1.0, 2.0, 3.0)->(3.0, 5.0, 9.0)]"));
        Assert.That(new Line3D().ToString("F2"), Is.EqualTo("[(0.00, 0.00, 0.00)->(0.00, 0.00, 0.00)]"));
    }
}

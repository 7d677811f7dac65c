/*
 * Static helpers for NUnit tests and gizmo debugging of sphere and circle geometry. The assert
 * methods compare vectors per component against a fixed 0.00001 tolerance, and they compare
 * quaternions through their Euler angles. The draw methods issue Gizmos calls, so they belong
 * inside a gizmo-drawing callback. The Z-plane helpers move the given transform onto z = 0 before
 * reading its position.
 */
using UnityEngine;
using NUnit.Framework;

namespace TestHelper
{
    public class Utilities
    {
        public static void AssertQuaternionAreApproximatelyEqual(Quaternion a, Quaternion b)
        {
            // Quaternions are compared by their Euler angle triples, so the 0.00001 tolerance
            // applies in degrees per axis.
            var eqA = a.eulerAngles;
            var eqB = b.eulerAngles;

            Utilities.AssertVector3AreApproximatelyEqual(eqA, eqB);
        }

        public static void AssertQuaternionAreNotApproximatelyEqual(Quaternion a, Quaternion b)
        {
            var eqA = a.eulerAngles;
            var eqB = b.eulerAngles;

            Utilities.AssertVector3AreNotApproximatelyEqual(eqA, eqB);
        }

        public static void AssertVector3AreApproximatelyEqual(Vector3 a, Vector3 b)
        {
            var delta = a - b;
            // Note: N-Unit's "Assert.AreApproximatelyEqual" doesn't let me set 
            //  the error margin.
            Assert.Less(Mathf.Abs(delta.x), 0.00001f);
            Assert.Less(Mathf.Abs(delta.y), 0.00001f);
            Assert.Less(Mathf.Abs(delta.z), 0.00001f);
        }

        public static void AssertVector3AreNotApproximatelyEqual(Vector3 a, Vector3 b)
        {
            var delta = a - b;

            // The assertion fails only when all three components are within tolerance, so a
            // difference on any single axis passes.
            Assert.AreEqual(false, Mathf.Abs(delta.x) < 0.00001f && Mathf.Abs(delta.y) < 0.00001f && Mathf.Abs(delta.z) < 0.00001f);
        }

        public static void AssertVector2AreApproximatelyEqual(Vector2 a, Vector2 b)
        {
            var delta = a - b;

            // Note: N-Unit's "Assert.AreApproximatelyEqual" doesn't let me set 
            //  the error margin.
            Assert.Less(Mathf.Abs(delta.x), 0.00001f);
            Assert.Less(Mathf.Abs(delta.y), 0.00001f);
        }

        public static Sphere CreateSphereFromTransform(Transform t)
        {
            // The radius is the largest local scale component, taken together with the world
            // position.
            return new Sphere(t.position, Mathf.Max(t.localScale.x, t.localScale.y, t.localScale.z));
        }

        public static void DrawCircle(Circle circle, int segmentCount)
        {
            // Dividing by segmentCount - 1 puts the last sample at a full turn, which closes the
            // circle. With segmentCount 5, delta is π/2 and four segments are drawn.
            float delta = Mathf.PI * 2 / (segmentCount - 1);

            for (var i = 1; i < segmentCount; ++i)
            {
                var a = (Vector3)(new Vector2(Mathf.Cos(delta * i), Mathf.Sin(delta * i)) * circle.radius + circle.center);
                var b = (Vector3)(new Vector2(Mathf.Cos(delta * (i - 1)), Mathf.Sin(delta * (i - 1))) * circle.radius + circle.center);

                Gizmos.DrawLine(a, b);
            }
        }

        public static void DrawArc(Circle circle, Vector2 startPoint, Vector2 endPoint, int segmentCount)
        {
            var points = new Vector2[segmentCount];

            // The circle fills all segmentCount samples, and joining consecutive samples gives
            // segmentCount - 1 segments.
            circle.GetArcPoints(startPoint, endPoint, points, 0, segmentCount);

            for (var i = 0; i < segmentCount - 1; ++i)
            {
                Gizmos.DrawLine(points[i], points[i + 1]);
            }
        }

        public static void DrawInfiniteLine(Vector3 point, Vector3 direction, float length)
        {
            // Two opposite rays from the same point give a segment of total length 2 * length
            // centered on point.
            DrawRay(point, direction, length);
            DrawRay(point, -direction, length);
        }

        public static void DrawRay(Vector3 point, Vector3 direction, float length)
        {
            Gizmos.DrawLine(point, point + direction * length);
        }

        public static void DrawZPlane(float size)
        {
            // Sets the shared gizmo color, which stays in effect for later gizmo calls.
            Gizmos.color = Color.blue * 0.2f;

            Gizmos.DrawCube(Vector3.zero, new Vector3(size, size, 0));
        }

        public static Circle CreateProjectedCircleOnZPlaneFromTransform(Transform t)
        {
            var circle = new Circle(Vector2.zero, 1.0f);

            // Mutates the transform, snapping it onto z = 0 so the scene matches the projected
            // circle.
            var position = t.position;
            position.z = 0;
            t.position = position;

            circle.center = new Vector2(position.x, position.y);
            // The radius comes from the world-space x scale only.
            circle.radius = t.lossyScale.x;

            return circle;
        }

        public static Vector2 ProjectAndConstrainTransformToZPlane(Transform t)
        {
            var position = t.position;
            position.z = 0;
            t.position = position;

            return new Vector2(position.x, position.y);
        }
    }
}

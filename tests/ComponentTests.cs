using System;
using System.IO;
using System.Linq;
using NUnit.Framework;
using TestHelper;
using UnityEngine;

public class ComponentTests
{
    StringWriter m_Errors;

    /// <summary>
    /// Host.objects and the behaviour list are shared statics, so without this reset one test's
    /// objects would go on updating in the next.
    /// </summary>
    [SetUp]
    public void ResetHost()
    {
        Host.Reset();
        Console.SetError(m_Errors = new StringWriter());
    }

    /// <summary>
    /// Takes any component of the line's object, so a test can pass the line itself or its
    /// Transform, as the mesh-swap test does.
    /// </summary>
    static Vector3[] Points(Component line)
    {
        var renderer = line.GetComponent<LineRenderer>();
        return Enumerable.Range(0, renderer.positionCount).Select(renderer.GetPosition).ToArray();
    }

    /// <summary>
    /// The tolerance is a distance of 1e-4; on failure the actual vector is printed with five
    /// decimals.
    /// </summary>
    static void AssertNear(Vector3 expected, Vector3 actual) => Assert.That((expected - actual).magnitude, Is.LessThan(1e-4f), actual.ToString("F5"));

    /// <summary>
    /// The prefab comes from CreatePrefab, so it never wakes or updates itself, and only the clones
    /// that the LineMesh makes run; withPrefab false leaves m_LinePrefab null to provoke an error.
    /// </summary>
    static LineMesh AddLineMesh(Mesh mesh, bool withPrefab = true)
    {
        var lineMesh = new GameObject("wire").AddComponent<LineMesh>();
        var prefab = GameObject.CreatePrefab("edge");
        prefab.AddComponent<HyperbolicLine3D>();
        Host.Set(lineMesh, "m_LinePrefab", withPrefab ? prefab : null);
        Host.Set(lineMesh, "m_Mesh", mesh);
        return lineMesh;
    }

    [Test]
    public void ExampleBendsTurnsPausesAndQuits()
    {
        var output = new StringWriter();
        // The six input lines are empty, empty, a space, empty, q, empty: frame 3 pauses, frame 5
        // quits, and the sixth line is never read. Run resets the host itself, so the 2d run after
        // it starts from an empty scene.
        Program.Run("3d", new StringReader("\n\n \n\nq\n\n"), output);
        // Splitting on the header and cutting each piece up to its newline leaves one block of
        // renderer lines per frame.
        var frames = output.ToString().Split("frame ", StringSplitOptions.RemoveEmptyEntries).Select(f => f.Substring(f.IndexOf('\n'))).ToArray();
        Assert.That(frames, Has.Length.EqualTo(5), "Q ends the run");
        // The cube has 12 edges, and each is expected to be drawn with 32 points.
        Assert.That(frames[0].Split('\n').Count(l => l.StartsWith("edge(Clone) 32: ")), Is.EqualTo(12));
        Assert.That(frames[1], Is.Not.EqualTo(frames[0]), "turning");
        // Space in frame 3 sets the time scale to zero, so frame 4 runs with a deltaTime of 0 and
        // should print the same points as frame 3.
        Assert.That(frames[3], Is.EqualTo(frames[2]), "paused by Space");

        output = new StringWriter();
        Program.Run("2d", new StringReader("\n"), output);
        // The line at y = 3 misses the disk and keeps only its two given end points.
        Assert.That(output.ToString(), Does.Contain("\nboth ends inside 32: (-1.00, -0.50, 0.00) (-0.94, -0.49, 0.00)").And.Contain("\noutside 2: (-3.00, 3.00, 0.00) (3.00, 3.00, 0.00)"));
    }

    [Test]
    public void HyperbolicLine2DBendsOnlyInsideTheActiveDisk()
    {
        // With no scaling the disk is the unit circle at the origin; a line through y = 0.5 meets
        // it at x = ±√0.75 ≈ ±0.866.
        var disk = new GameObject("disk").AddComponent<HyperbolicDisk2D>();
        var inside = Program.AddLine("inside", new Vector2(-0.5f, -0.3f), new Vector2(0.5f, -0.3f));
        var leaving = Program.AddLine("leaving", new Vector2(0, 0.5f), new Vector2(2, 0.5f));
        var entering = Program.AddLine("entering", new Vector2(2, 0.5f), new Vector2(0, 0.5f));
        var crossing = Program.AddLine("crossing", new Vector2(2, 0.5f), new Vector2(-2, 0.5f));
        var missing = Program.AddLine("missing", new Vector2(-2, 2), new Vector2(2, 2));
        Host.Play();
        Host.Frame(0.1f);

        var points = Points(inside);
        Assert.That(points, Has.Length.EqualTo(32));
        AssertNear(new Vector3(-0.5f, -0.3f, 0), points[0]);
        AssertNear(new Vector3(0.5f, -0.3f, 0), points[31]);
        // The chord lies at y = -0.3, so a midpoint above -0.29 means the curve bends toward the
        // center.
        Assert.That(points[16].y, Is.GreaterThan(-0.29f), "bows toward the center");
        Assert.That(points.All(p => p.magnitude < 1));

        var crossingPoint = new Vector3(Mathf.Sqrt(0.75f), 0.5f, 0);
        // The entering line is given outside end first, yet both lines are expected inside end
        // first: 31 points up to the circle, then the outside end.
        foreach (var line in new[] { leaving, entering })
        {
            points = Points(line);
            AssertNear(new Vector3(0, 0.5f, 0), points[0]);
            Assert.That(points[15].y, Is.LessThan(0.49f));
            AssertNear(crossingPoint, points[30]);
            AssertNear(new Vector3(2, 0.5f, 0), points[31]);
        }

        // Crossing twice gives the outside start, the circle at x = 0.866, the curve, the circle
        // at x = -0.866, and the outside end.
        points = Points(crossing);
        AssertNear(new Vector3(2, 0.5f, 0), points[0]);
        AssertNear(crossingPoint, points[1]);
        Assert.That(points[16].y, Is.LessThan(0.49f));
        AssertNear(-crossingPoint + new Vector3(0, 1, 0), points[30]);
        AssertNear(new Vector3(-2, 0.5f, 0), points[31]);

        Assert.That(Points(missing), Is.EqualTo(new[] { new Vector3(-2, 2, 0), new Vector3(2, 2, 0) }));

        UnityEngine.Object.Destroy(disk.gameObject);
        Host.Frame(0.1f);
        Assert.That(HyperbolicDisk2D.activeDisk, Is.Null);
        Assert.That(Points(inside), Is.EqualTo(new[] { new Vector3(-0.5f, -0.3f, 0), new Vector3(0.5f, -0.3f, 0) }), "no disk: straight");
    }

    [Test]
    public void HyperbolicLine3DBendsInsideTheBallFromItsLocalEndPoints()
    {
        new GameObject("ball").AddComponent<HyperbolicDisk3D>();
        var line = new GameObject("line").AddComponent<HyperbolicLine3D>();
        // The local end points are at z = -0.2 and the object sits at z = 0.5, so the expected
        // world points are at z = 0.3.
        line.transform.position = new Vector3(0, 0, 0.5f);
        line.SetLocalEndPoints(new Vector3(-0.5f, 0, -0.2f), new Vector3(0.5f, 0, -0.2f));
        Host.Play();
        Host.Frame(0.1f);
        var points = Points(line);
        Assert.That(points, Has.Length.EqualTo(32));
        AssertNear(new Vector3(-0.5f, 0, 0.3f), points[0]);
        AssertNear(new Vector3(0.5f, 0, 0.3f), points[31]);
        Assert.That(points[16].z, Is.LessThan(0.29f), "bows toward the center");

        var crossingPoint = new Vector3(Mathf.Sqrt(0.75f), 0, 0.5f);
        line.SetLocalEndPoints(new Vector3(-2, 0, 0), new Vector3(2, 0, 0));
        Host.Frame(0.1f);
        points = Points(line);
        AssertNear(new Vector3(-2, 0, 0.5f), points[0]);
        // At world z = 0.5 the ball is crossed at x = ±0.866; this expects (-0.866, 0, 0.5), the
        // crossing nearer the start.
        AssertNear(crossingPoint - new Vector3(2 * crossingPoint.x, 0, 0), points[1]);
        Assert.That(points[16].z, Is.LessThan(0.49f));
        AssertNear(crossingPoint, points[30]);
        // Two debug lines are expected for a line that crosses the ball twice.
        Assert.That(Debug.lines, Has.Count.EqualTo(2));

        // Local zero maps to (0, 0, 0.5), inside the ball, and is expected first even though it is
        // given second.
        line.SetLocalEndPoints(new Vector3(2, 0, 0), Vector3.zero);
        Host.Frame(0.1f);
        points = Points(line);
        AssertNear(new Vector3(0, 0, 0.5f), points[0]);
        AssertNear(crossingPoint, points[30]);
        AssertNear(new Vector3(2, 0, 0.5f), points[31]);

        line.SetLocalEndPoints(new Vector3(-2, 0, 1), new Vector3(2, 0, 1));
        Host.Frame(0.1f);
        // At world z = 1.5 the line misses the unit ball and stays two straight points.
        Assert.That(Points(line), Is.EqualTo(new[] { new Vector3(-2, 0, 1.5f), new Vector3(2, 0, 1.5f) }));
    }

    [Test]
    public void LineMeshMakesOneColouredLinePerUniqueEdge()
    {
        // The quads list 24 edges, each cube edge twice, so 12 lines mean the duplicates were
        // merged. With the cube moved to x = 3, every edge is 1.3 long and starts at x = 3.65 or
        // 2.35.
        var lineMesh = AddLineMesh(Program.Cube(0.65f));
        Host.Set(lineMesh, "m_Width", 0.25f);
        Host.Set(lineMesh, "m_Color", Color.blue);
        lineMesh.transform.position = new Vector3(3, 0, 0);
        Host.Play();
        Host.Frame(0.1f);

        Assert.That(lineMesh.lines, Has.Length.EqualTo(12));
        Assert.That(Host.objects.Count(o => o.transform.parent == lineMesh.transform), Is.EqualTo(12));
        // start + end is twice the midpoint and does not depend on direction, so twelve distinct
        // sums show that no edge was made twice either way round.
        Assert.That(lineMesh.lines.Select(l => (l.line.start + l.line.end).ToString("F2")).Distinct().Count(), Is.EqualTo(12));
        foreach (var line in lineMesh.lines)
        {
            Assert.That(line.line.GetMagnitude(), Is.EqualTo(1.3f).Within(1e-5f));
            Assert.That(line.line.start.x, Is.EqualTo(3.65f).Or.EqualTo(2.35f).Within(1e-5f));
            Assert.That(line.lineRenderer.startColor, Is.EqualTo(Color.blue));
            Assert.That(line.lineRenderer.endColor, Is.EqualTo(Color.blue));
            Assert.That(line.lineRenderer.widthMultiplier, Is.EqualTo(0.25f));
        }

        Assert.That(Gizmos.lines, Has.Count.EqualTo(12));
        // The lines take blue and width 0.25 from the fields, while the gizmos are expected cyan
        // regardless, drawn in world space beyond x = 2.
        Assert.That(Gizmos.lines.All(l => l.color.Equals(Color.cyan) && (l.from - l.to).magnitude > 1.29f && l.from.x > 2));
    }

    [Test]
    public void LineMeshJoinsEdgesThatTrianglesShare()
    {
        // The two triangles repeat the corners (0, 0, 0) and (1, 1, 0) under different indices.
        // Six indices give six edges, and the diagonal appears in both triangles, so five lines,
        // four of 1 and one of √2, show that edges are matched by position, not index.
        var square = new Mesh { vertices = new[] { new Vector3(0, 0, 0), new Vector3(1, 0, 0), new Vector3(1, 1, 0), new Vector3(0, 0, 0), new Vector3(1, 1, 0), new Vector3(0, 1, 0) } };
        square.SetIndices(new[] { 0, 1, 2, 3, 4, 5 }, MeshTopology.Triangles, 0);
        var lineMesh = AddLineMesh(square);
        Host.Play();
        Host.Frame(0.1f);
        Assert.That(lineMesh.lines.Select(l => l.line.GetMagnitude()).OrderBy(m => m), Is.EqualTo(new[] { 1, 1, 1, 1, Mathf.Sqrt(2) }));
    }

    [Test]
    public void LineMeshSwapsItsMeshAtRunTime()
    {
        var lineMesh = AddLineMesh(Program.Cube(0.65f));
        Host.Play();
        Host.Frame(0.1f);
        var triangle = new Mesh { vertices = new[] { new Vector3(0, 0, 0), new Vector3(0.5f, 0, 0), new Vector3(0, 0.5f, 0) } };
        triangle.SetIndices(new[] { 0, 1, 2 }, MeshTopology.Triangles, 0);
        lineMesh.mesh = triangle;
        Host.Frame(0.1f);
        var children = Host.objects.Where(o => o.transform.parent == lineMesh.transform).ToArray();
        Assert.That(children.Select(c => c.GetComponent<HyperbolicLine3D>()), Is.EqualTo(lineMesh.lines));
        Assert.That(lineMesh.lines, Has.Length.EqualTo(3));
        // The triangle's vertices lie within 0.5 of the origin on z = 0, so any cube edge left
        // over, at 0.65 and beyond, would fail this check.
        Assert.That(children.All(c => Points(c.transform).All(p => p.z == 0 && p.magnitude <= 0.5f + 1e-5f)));
    }

    [Test]
    public void LineMeshLogsWhatItCannotUse()
    {
        AddLineMesh(Program.Cube(0.65f), withPrefab: false);
        var lines = new Mesh { vertices = new[] { Vector3.zero, Vector3.one } };
        lines.SetIndices(new[] { 0, 1 }, MeshTopology.Lines, 0);
        var other = AddLineMesh(lines);
        var noLine = AddLineMesh(Program.Cube(0.65f));
        var prefab = GameObject.CreatePrefab("bare");
        prefab.AddComponent<LineRenderer>();
        Host.Set(noLine, "m_LinePrefab", prefab);
        Host.Play();
        Host.Frame(0.1f);
        // The missing prefab, the Lines topology and the prefab without a HyperbolicLine3D must
        // each be logged, and a Lines mesh yields no lines.
        Assert.That(m_Errors.ToString(), Does.Contain("Line Prefab is not set.").And.Contain("Line prefab is not set.")
            .And.Contain("has Lines topology.").And.Contain("Line prefab does not contain a HyperbolicLine3D component."));
        Assert.That(other.lines, Is.Empty);
    }

    [Test]
    public void ActiveDiskFollowsItsTransform()
    {
        // With scale (2, 3, 4) the expected 2D radius is 3, the larger of x and y, and the
        // expected ball radius is 4, the largest of all three. The disk added later on "second" is
        // expected not to take over as the active disk.
        var disk = new GameObject("disk");
        disk.transform.position = new Vector3(1, 2, 3);
        disk.transform.localScale = new Vector3(2, 3, 4);
        var disk2D = disk.AddComponent<HyperbolicDisk2D>();
        var ball = disk.AddComponent<HyperbolicDisk3D>();
        new GameObject("second").AddComponent<HyperbolicDisk2D>();
        Host.Play();
        Host.Frame(0.1f);
        Assert.That(HyperbolicDisk2D.activeDisk, Is.SameAs(disk2D));
        Assert.That(disk2D.position, Is.EqualTo(new Vector2(1, 2)));
        Assert.That(disk2D.radius, Is.EqualTo(3));
        Assert.That(HyperbolicDisk3D.activeDisk, Is.SameAs(ball));
        Assert.That(ball.radius, Is.EqualTo(4));

        disk.transform.position = new Vector3(-1, 0, 5);
        Host.Frame(0.1f);
        Assert.That(disk2D.position, Is.EqualTo(new Vector2(-1, 0)));
        // After the move to z = 5, the frame is expected to put the disk's transform back onto z =
        // 0.
        Assert.That(disk.transform.position, Is.EqualTo(new Vector3(-1, 0, 0)), "pulled onto z = 0");
    }

    [Test]
    public void TransformDriverSpinsMovesAndPulses()
    {
        var origin = new GameObject("origin").transform;
        origin.position = new Vector3(1, 0, 0);
        var driver = new GameObject("driven").AddComponent<TransformDriver>();
        driver.transform.position = new Vector3(1, 0, -2);
        Host.Set(driver, "m_RotationOrigin", origin);
        driver.rotationRate = new Vector3(0, 2, 0);
        driver.linearRate = 10;
        driver.linearAmplitude = 1;
        driver.scaleRate = 20;
        driver.scaleAmplitude = 0.5f;
        Host.Play();
        Host.Frame(0.1f);

        // One 0.1 s frame is expected to turn the heading by 2·atan(0.2) ≈ 0.395 rad, about 22.6°
        // about y.
        var angle = 2 * MathF.Atan(0.2f);
        var forward = new Vector3(Mathf.Sin(angle), 0, Mathf.Cos(angle));
        Utilities.AssertVector3AreApproximatelyEqual(forward, driver.transform.forward);
        // linearRate 10 × 0.1 s = 1, so the distance from the origin object shrinks from 2 by
        // sin(1)·0.5 + 0.5 ≈ 0.921, to about 1.079.
        var distance = 2 - (Mathf.Sin(1) * 0.5f + 0.5f);
        Utilities.AssertVector3AreApproximatelyEqual(origin.position - forward * distance, driver.transform.position);
        // scaleRate 20 × 0.1 s = 2 gives sin(2)·0.5 + 0.5 ≈ 0.955, so the scale is expected to be
        // 1 - 0.5·0.955 ≈ 0.523.
        Utilities.AssertVector3AreApproximatelyEqual(Vector3.one * (1 - 0.5f * (Mathf.Sin(2) * 0.5f + 0.5f)), driver.transform.localScale);
    }

    [Test]
    public void RuntimeLoopPausesResumesAndQuits()
    {
        new GameObject("loop").AddComponent<RuntimeLoop>();
        Host.Play();
        // Frame returns true while no quit was asked; Space pauses from the next frame on, so the
        // second frame's deltaTime is 0.1 × 0.
        Assert.That(Host.Frame(0.1f, KeyCode.Space));
        Assert.That(Time.timeScale, Is.EqualTo(0));
        Host.Frame(0.1f);
        Assert.That(Time.deltaTime, Is.EqualTo(0));
        Host.Frame(0.1f, KeyCode.Space);
        Assert.That(Time.timeScale, Is.EqualTo(1));
        Assert.That(Host.Frame(0.1f, KeyCode.Q), Is.False);
    }

    [Test]
    public void UtilitiesAssertAndReadTransforms()
    {
        var q = Quaternion.FromToRotation(Vector3.up, new Vector3(1, 1, 0));
        // q and -q are the same rotation, so the comparison must allow the sign flip; up to (1, 1,
        // 0) is 45° and up to right is 90°, so the next pair must differ.
        Utilities.AssertQuaternionAreApproximatelyEqual(q, new Quaternion(-q.x, -q.y, -q.z, -q.w));
        Utilities.AssertQuaternionAreNotApproximatelyEqual(q, Quaternion.FromToRotation(Vector3.up, Vector3.right));
        // A difference of 0.001 must already fail the Vector2 comparison.
        Assert.Throws<AssertionException>(() => Utilities.AssertVector2AreApproximatelyEqual(Vector2.zero, new Vector2(0, 0.001f)));

        var parent = new GameObject("parent").transform;
        parent.localScale = new Vector3(2, 2, 2);
        var child = UnityEngine.Object.Instantiate(new GameObject("child"), parent, false).transform;
        child.localScale = new Vector3(1.5f, 1, 3);
        // The parent's scale of 2 gives the child a lossy scale of (3, 2, 6) and a local position
        // of (0.5, 1, 1.5).
        child.position = new Vector3(1, 2, 3);
        var sphere = Utilities.CreateSphereFromTransform(child);
        Assert.That((sphere.center, sphere.radius), Is.EqualTo((new Vector3(1, 2, 3), 3)));
        var circle = Utilities.CreateProjectedCircleOnZPlaneFromTransform(child);
        Assert.That((circle.center, circle.radius), Is.EqualTo((new Vector2(1, 2), 3)));
        // Projecting onto the z plane is expected to move the transform itself to z = 0.
        Assert.That(child.position, Is.EqualTo(new Vector3(1, 2, 0)));
    }

    [Test]
    public void UtilitiesDrawGizmos()
    {
        var circle = new Circle(new Vector2(1, 1), 2);
        // A count of 5 is expected to draw 4 segments, each starting on the circle of radius 2
        // around (1, 1).
        Utilities.DrawCircle(circle, 5);
        Assert.That(Gizmos.lines, Has.Count.EqualTo(4));
        AssertNear(Gizmos.lines[0].to, Gizmos.lines[3].from);
        Assert.That(Gizmos.lines.All(l => Mathf.Approximately(((Vector2)l.from - circle.center).magnitude, 2)));

        Gizmos.lines.Clear();
        // The arc runs from center + 2·up = (1, 3) to center + 2·(-1, 0) = (-1, 1), a quarter turn
        // counter-clockwise, drawn as 3 segments for a count of 4.
        Utilities.DrawArc(circle, Vector2.up, new Vector2(-1, 0), 4);
        Assert.That(Gizmos.lines, Has.Count.EqualTo(3));
        AssertNear(new Vector3(1, 3, 0), Gizmos.lines[0].from);
        AssertNear(new Vector3(-1, 1, 0), Gizmos.lines[2].to);

        Gizmos.lines.Clear();
        Utilities.DrawInfiniteLine(Vector3.one, Vector3.up, 2);
        // Each half of the line is 2 long, drawn from the point in both directions.
        Assert.That(Gizmos.lines.Select(l => (l.from, l.to)), Is.EqualTo(new[] { (Vector3.one, new Vector3(1, 3, 1)), (Vector3.one, new Vector3(1, -1, 1)) }));

        Utilities.DrawZPlane(4);
        // Color * float scales alpha too, so the plane is expected with colour (0, 0, 0.2, 0.2)
        // and zero thickness along z.
        Assert.That(Gizmos.cubes, Is.EqualTo(new[] { (Vector3.zero, new Vector3(4, 4, 0), Color.blue * 0.2f) }));
    }
}

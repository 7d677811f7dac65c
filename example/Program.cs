using System;
using System.IO;
using System.Linq;
using UnityEngine;

/// <summary>
/// Plays the engine's and a scene's part: builds the 2d or 3d scene in code, then runs one frame of
/// the stand-in's loop for each line of input ('q' on it presses Q, a space presses Space) and
/// prints every line renderer's points after it.
/// </summary>
public static class Program
{
    public static int Main(string[] args)
    {
        Run(args.FirstOrDefault() ?? "2d", Console.In, Console.Out);
        return 0;
    }

    public static void Run(string scene, TextReader input, TextWriter output)
    {
        Host.Reset();
        if (scene == "3d")
        {
            Build3D();
        }
        else
        {
            Build2D();
        }
        Host.Play();

        var running = true;
        string keys;
        for (var frame = 1; running && (keys = input.ReadLine()) != null; frame++)
        {
            running = Host.Frame(0.1f, keys.Where(c => c == 'q' || c == ' ').Select(c => c == 'q' ? KeyCode.Q : KeyCode.Space).ToArray());
            output.WriteLine($"frame {frame}");
            foreach (var gameObject in Host.objects)
            {
                var renderer = gameObject.GetComponent<LineRenderer>();
                if (renderer != null)
                {
                    var points = Enumerable.Range(0, renderer.positionCount).Select(i => renderer.GetPosition(i).ToString("F2"));
                    output.WriteLine($"{gameObject.name} {renderer.positionCount}: {string.Join(" ", points)}");
                }
            }
        }
    }

    private static void Build2D()
    {
        var disk = new GameObject("disk");
        disk.transform.localScale = new Vector3(2, 2, 2);
        disk.AddComponent<HyperbolicDisk2D>();
        var driver = disk.AddComponent<TransformDriver>();
        driver.scaleRate = 1;
        driver.scaleAmplitude = 0.5f;
        new GameObject("loop").AddComponent<RuntimeLoop>();
        AddLine("both ends inside", new Vector2(-1, -0.5f), new Vector2(1, -0.5f));
        AddLine("one end inside", new Vector2(0.5f, 0.5f), new Vector2(3, 1));
        AddLine("crossing twice", new Vector2(-3, 1), new Vector2(3, 1.2f));
        AddLine("outside", new Vector2(-3, 3), new Vector2(3, 3));
    }

    public static HyperbolicLine2D AddLine(string name, Vector2 start, Vector2 end)
    {
        var line = new GameObject(name).AddComponent<HyperbolicLine2D>();
        Host.Set(line, "start", start);
        Host.Set(line, "end", end);
        return line;
    }

    private static void Build3D()
    {
        new GameObject("ball").AddComponent<HyperbolicDisk3D>();
        new GameObject("loop").AddComponent<RuntimeLoop>();
        var prefab = GameObject.CreatePrefab("edge");
        prefab.AddComponent<HyperbolicLine3D>();
        var cube = new GameObject("cube");
        var lineMesh = cube.AddComponent<LineMesh>();
        Host.Set(lineMesh, "m_LinePrefab", prefab);
        Host.Set(lineMesh, "m_Mesh", Cube(0.65f));
        Host.Set(lineMesh, "m_Width", 0.02f);
        Host.Set(lineMesh, "m_Color", Color.cyan);
        cube.AddComponent<TransformDriver>().rotationRate = new Vector3(0.3f, 0.5f, 0);
    }

    /// <summary>A cube of six quads around the origin; with a half size of 0.65 its corners lie outside the unit ball and its edges cross it.</summary>
    public static Mesh Cube(float halfSize)
    {
        var mesh = new Mesh { name = "cube" };
        mesh.vertices = Enumerable.Range(0, 8).Select(i => new Vector3((i & 1) == 0 ? -halfSize : halfSize, (i & 2) == 0 ? -halfSize : halfSize, (i & 4) == 0 ? -halfSize : halfSize)).ToArray();
        mesh.SetIndices(new[] { 0, 1, 3, 2, 4, 6, 7, 5, 0, 4, 5, 1, 2, 3, 7, 6, 0, 2, 6, 4, 1, 5, 7, 3 }, MeshTopology.Quads, 0);
        return mesh;
    }
}

// Stand-in for the game engine's renderer: lines, meshes, gizmos and the log keep what they are
// given so that a caller can read it.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class LineRenderer : Component
    {
        private Vector3[] m_Positions = new Vector3[0];

        public Color startColor { get; set; } = Color.white;
        public Color endColor { get; set; } = Color.white;
        public float widthMultiplier { get; set; } = 1;

        public int positionCount
        {
            get => m_Positions.Length;
            set => Array.Resize(ref m_Positions, value);
        }

        public void SetPosition(int index, Vector3 position) => m_Positions[index] = position;

        public void SetPositions(Vector3[] positions) =>
            Array.Copy(positions, m_Positions, Math.Min(positions.Length, m_Positions.Length));

        public Vector3 GetPosition(int index) => m_Positions[index];
    }

    public enum MeshTopology
    {
        Triangles,
        Quads,
        Lines,
        LineStrip,
        Points
    }

    public class Mesh : Object
    {
        private readonly List<(int[] indices, MeshTopology topology)> m_SubMeshes = new List<(int[], MeshTopology)>();

        public Vector3[] vertices { get; set; } = new Vector3[0];

        public void SetIndices(int[] indices, MeshTopology topology, int submesh)
        {
            // Indices are not checked against the vertex count or the topology, and a submesh
            // index equal to the count appends one; Unity validates both and needs subMeshCount
            // raised first.
            if (submesh == m_SubMeshes.Count)
            {
                m_SubMeshes.Add((null, topology));
            }
            m_SubMeshes[submesh] = ((int[])indices.Clone(), topology);
        }

        public int[] GetIndices(int submesh) => (int[])m_SubMeshes[submesh].indices.Clone();

        public MeshTopology GetTopology(int submesh) => m_SubMeshes[submesh].topology;
    }

    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;
        public static readonly List<(Vector3 from, Vector3 to, Color color)> lines = new List<(Vector3, Vector3, Color)>();
        public static readonly List<(Vector3 center, Vector3 size, Color color)> cubes = new List<(Vector3, Vector3, Color)>();

        public static void DrawLine(Vector3 from, Vector3 to) => lines.Add((from, to, color));

        public static void DrawCube(Vector3 center, Vector3 size) => cubes.Add((center, size, color));
    }

    public static class Debug
    {
        public static readonly List<(Vector3 start, Vector3 end)> lines = new List<(Vector3, Vector3)>();

        public static void DrawLine(Vector3 start, Vector3 end) => lines.Add((start, end));

        public static void LogError(object message) => Console.Error.WriteLine(message);
    }
}

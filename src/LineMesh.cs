/*
 * Turns the first submesh of a triangle or quad mesh into a set of unique edges and spawns one
 * line prefab instance per edge as a child of this object. GetSerializedLinePointsFromMesh merges
 * vertices that share a position, walks the closed loop of edges around each polygon, and stores
 * the edge endpoints in two parallel serialized arrays. It runs before every serialization and
 * whenever the mesh property is assigned. CreateLinesFromMesh builds the lines from those arrays
 * in Start or after a mesh change, and Update pushes the shared color and width onto every spawned
 * line each frame.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class LineMesh : MonoBehaviour, ISerializationCallbackReceiver
{
    [SerializeField]
    private GameObject m_LinePrefab = null;

    [SerializeField]
    private Mesh m_Mesh = null;

    [SerializeField]
    [HideInInspector]
    private Vector3[] m_SerializedStartPoints = null;

    [SerializeField]
    [HideInInspector]
    private Vector3[] m_SerializedEndPoints = null;

    [SerializeField]
    private float m_Width = 1.0f;

    [SerializeField]
    private Color m_Color = Color.white;

    /// <summary>
    /// Spawned lines, one per stored endpoint pair; this can be shorter than the endpoint arrays if
    /// instantiation stopped early.
    /// </summary>
    private HyperbolicLine3D[] m_Lines = new HyperbolicLine3D[] { };

    public HyperbolicLine3D[] lines => m_Lines;

    public Mesh mesh
    {
        get
        {
            return m_Mesh;
        }

        set
        {
            m_Mesh = value;

            // Old line objects are destroyed and the array is cleared before rebuilding, so the
            // previous set is not kept alongside the new one.
            foreach (var line in m_Lines)
            {
                Destroy(line.gameObject);
            }

            m_Lines = new HyperbolicLine3D[] { };

            GetSerializedLinePointsFromMesh();
            CreateLinesFromMesh();
        }
    }

    private void Update()
    {
        foreach (var line in m_Lines)
        {
            // Color and width are reapplied every frame, so inspector edits to them show at
            // runtime without rebuilding any lines.
            line.lineRenderer.startColor = line.lineRenderer.endColor = m_Color;
            line.lineRenderer.widthMultiplier = m_Width;
        }
    }

    public void OnDrawGizmos()
    {
        if ((m_SerializedEndPoints != null) && (m_SerializedStartPoints != null))
        {
            Gizmos.color = Color.cyan;

            for (var i = 0; i < m_SerializedStartPoints.Length; ++i)
            {
                // Endpoints are stored in local space and transformed here, so the preview follows
                // the object's position, rotation and scale.
                Gizmos.DrawLine(transform.TransformPoint(m_SerializedStartPoints[i]), transform.TransformPoint(m_SerializedEndPoints[i]));
            }
        }
    }

    public void OnAfterDeserialize()
    {
    }

    public void OnBeforeSerialize()
    {
        // Regenerates the endpoint arrays from the current mesh each time Unity serializes,
        // keeping the saved arrays matched to m_Mesh.
        GetSerializedLinePointsFromMesh();
    }

    private void Awake()
    {
        if (m_LinePrefab == null)
        {
            Debug.LogError("Line Prefab is not set.");
        }
    }

    private void Start()
    {
        CreateLinesFromMesh();
    }

    private void GetSerializedLinePointsFromMesh()
    {
        if (m_Mesh != null)
        {
            // Only submesh 0 is read, so other submeshes contribute no lines.
            var triangles = m_Mesh.GetIndices(0);
            var vertices = m_Mesh.vertices;

            var vertexIndex = 0;
            var dictionaryIndex = 0;
            var positionDictionary = new Dictionary<Vector3, int>();
            var lineDictionary = new Dictionary<Vector2Int, Line3D>();
            var orderedTriangles = new List<int>();

            var meshTopology = m_Mesh.GetTopology(0);
            // A quad spans four indices and a triangle three; any other topology logs and returns
            // before this stride is used.
            var increment = meshTopology == MeshTopology.Quads ? 4 : 3;

            if ((meshTopology != MeshTopology.Quads) && (meshTopology != MeshTopology.Triangles))
            {
                Debug.LogError($"Requires a mesh component with Quad or Triangle topology.  The mesh{m_Mesh.name} has {meshTopology} topology.");

                return;
            }

            // Remove duplicate vertex positions
            for (var i = 0; i < triangles.Length; ++i)
            {
                // Split vertices can share a position, and mapping each position to one compact
                // index lets edges from neighbouring polygons compare equal. For example,
                // positions A,B,C,B,C,D give orderedTriangles 0,1,2,1,2,3.
                if (!positionDictionary.TryGetValue(vertices[triangles[i]], out dictionaryIndex))
                {
                    positionDictionary.Add(vertices[triangles[i]], vertexIndex);
                    orderedTriangles.Add(vertexIndex);

                    ++vertexIndex;
                }
                else
                {
                    orderedTriangles.Add(dictionaryIndex);
                }
            }

            // Generate lines from triangles by looping through any 3 or 4 point
            // combinations and adding a collection of three lines to be rendered.
            // Note:  This will result in two lines being generated for each shared triangle edge.
            var index = 0;

            while (index < orderedTriangles.Count)
            {
                // Adds the edges between consecutive corners, which for a quad starting at index 0
                // are (0,1), (1,2) and (2,3).
                for (var i = index; i < (index + increment) - 1; ++i)
                {
                    AddLineToDictionary(lineDictionary, positionDictionary, orderedTriangles[i], orderedTriangles[i + 1]);
                }

                // Closes the loop with the edge from the last corner back to the first, for
                // example (3,0) for a quad.
                AddLineToDictionary(lineDictionary, positionDictionary, orderedTriangles[index + increment - 1], orderedTriangles[index]);

                index += increment;
            }

            m_SerializedStartPoints = new Vector3[lineDictionary.Count];
            m_SerializedEndPoints = new Vector3[lineDictionary.Count];

            dictionaryIndex = 0;

            // Each edge is written to the same slot in both arrays, so start[i] and end[i] always
            // describe one edge.
            foreach (var line in lineDictionary.Values.ToArray())
            {
                m_SerializedStartPoints[dictionaryIndex] = line.start;
                m_SerializedEndPoints[dictionaryIndex] = line.end;

                ++dictionaryIndex;
            }
        }
        else
        {
            // With no mesh the arrays become empty rather than null, so CreateLinesFromMesh makes
            // no lines instead of logging an error.
            m_SerializedStartPoints = new Vector3[] { };
            m_SerializedEndPoints = new Vector3[] { };
        }
    }

    private void CreateLinesFromMesh()
    {
        if (m_LinePrefab == null)
        {
            Debug.LogError("Line prefab is not set.");

            return;
        }

        if ((m_SerializedStartPoints == null) || (m_SerializedEndPoints == null))
        {
            Debug.LogError("Serialized data was null.");

            return;
        }

        // If the prefab lacks the component, this destroys the new object and returns early with
        // only the lines made so far.
        m_Lines = new HyperbolicLine3D[m_SerializedStartPoints.Length];

        for (var i = 0; i < m_SerializedStartPoints.Length; ++i)
        {
            // Instantiated under this transform with local coordinates kept, which matches the
            // local-space endpoints set below.
            var lineGameObject = Instantiate(m_LinePrefab, transform, false);
            var hyperbolicLine = lineGameObject.GetComponent<HyperbolicLine3D>();

            if (hyperbolicLine == null)
            {
                Debug.LogError("Line prefab does not contain a HyperbolicLine3D component.");
                Destroy(lineGameObject);
                // Keeps only the lines already built and drops the unfilled null slots.
                m_Lines = m_Lines.Take(i).ToArray();

                return;
            }

            hyperbolicLine.SetLocalEndPoints(m_SerializedStartPoints[i], m_SerializedEndPoints[i]);

            m_Lines[i] = hyperbolicLine;
        }
    }

    private bool AddLineToDictionary(Dictionary<Vector2Int, Line3D> lineDictionary, Dictionary<Vector3, int> positionDictionary, int startTriangleIndex, int endTriangleIndex)
    {
        // The key is the ordered pair of compact vertex indices.
        var triangleIndices = new Vector2Int(startTriangleIndex, endTriangleIndex);

        if (lineDictionary.TryGetValue(triangleIndices, out var line))
        {
            return false;
        }

        // The reversed pair is also checked, so an edge already stored in the opposite direction
        // is skipped and the method returns false.
        if (lineDictionary.TryGetValue(new Vector2Int(triangleIndices.y, triangleIndices.x), out line))
        {
            return false;
        }

        // Each position is recovered by a linear scan of the position map for the matching index,
        // so the cost grows with the unique vertex count times the edge count.
        var startPosition = positionDictionary.Where(x => x.Value == triangleIndices.x).FirstOrDefault().Key;
        var endPosition = positionDictionary.Where(y => y.Value == triangleIndices.y).FirstOrDefault().Key;

        line = new Line3D(startPosition, endPosition);

        lineDictionary.Add(triangleIndices, line);

        return true;
    }
}

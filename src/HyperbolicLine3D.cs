/*
 * 3D form of the hyperbolic line drawer: it intersects the world-space segment with the active
 * disk's Sphere, fills a LineRenderer with arc or straight points by hit count, and draws a debug
 * line from the disk center to each hit. Endpoints can be replaced at run time with
 * SetLocalEndPoints.
 */
using UnityEngine;

[RequireComponent(typeof(LineRenderer))]
public class HyperbolicLine3D : MonoBehaviour
{
    [SerializeField] private Vector3 start = Vector3.zero;
    [SerializeField] private Vector3 end = Vector3.up;
    [SerializeField] private int m_SegmentCount = 32;

    private Vector3[] m_ArcPoints;
    public LineRenderer lineRenderer { get; private set; }
    public Line3D line { get; private set; }
    private Vector3[] m_Intersections = new Vector3[2];

    /// <summary>
    /// The new local endpoints reach line and the renderer on the next update.
    /// </summary>
    public void SetLocalEndPoints(Vector3 newStartPosition, Vector3 newEndPosition)
    {
        start = newStartPosition;
        end = newEndPosition;
    }

    void Start()
    {
        lineRenderer = GetComponent<LineRenderer>();
        line = new Line3D(start, end);
        // line already holds world coordinates after Start, before the first Update.
        TransformLineToWorldSpace();
    }

    private void TransformLineToWorldSpace()
    {
        line.start = transform.TransformPoint(start);
        line.end = transform.TransformPoint(end);
    }

    private void SetLineRendererPositions()
    {
        lineRenderer.positionCount = m_ArcPoints.Length;
        lineRenderer.SetPositions(m_ArcPoints);
    }

    private void UpdateRenderer()
    {
        // m_SegmentCount is the total point count, including the two outside endpoints in the
        // two-hit case.
        if (m_ArcPoints == null || m_ArcPoints.Length != m_SegmentCount)
        {
            m_ArcPoints = new Vector3[m_SegmentCount];
        }
        TransformLineToWorldSpace();
        var activeDisk = HyperbolicDisk3D.activeDisk;
        if (activeDisk != null)
        {
            var numberOfIntersections = activeDisk.sphere.IntersectNonAlloc(line, m_Intersections);
            for (int i = 0; i < numberOfIntersections; i++)
            {
                // Debug lines are visible only in the Scene view and last one frame.
                Debug.DrawLine(activeDisk.position, m_Intersections[i]);
            }
            if (numberOfIntersections == 1)
            {
                // The endpoint nearer the disk center is taken as the one inside; the other fills
                // the last slot as a straight tail.
                if ((line.start - activeDisk.position).sqrMagnitude < (line.end - activeDisk.position).sqrMagnitude)
                {
                    activeDisk.sphere.GetHyperbolicLinePoints(line.start, m_Intersections[0], m_ArcPoints, 0, m_ArcPoints.Length - 1);
                    m_ArcPoints[m_ArcPoints.Length - 1] = line.end;
                }
                else
                {
                    activeDisk.sphere.GetHyperbolicLinePoints(line.end, m_Intersections[0], m_ArcPoints, 0,  m_ArcPoints.Length - 1);
                    m_ArcPoints[m_ArcPoints.Length - 1] = line.start;
                }
                SetLineRendererPositions();
                return;
            }
            else if (numberOfIntersections == 2)
            {
                // The arc uses slots 1 to n-2, and the endpoint nearer the first hit takes slot 0.
                activeDisk.sphere.GetHyperbolicLinePoints(m_Intersections[0], m_Intersections[1], m_ArcPoints, 1, m_ArcPoints.Length - 2);
                if ((m_Intersections[0] - line.start).sqrMagnitude < (m_Intersections[1] - line.start).sqrMagnitude)
                {
                    m_ArcPoints[0] = line.start;
                    m_ArcPoints[m_ArcPoints.Length - 1] = line.end;
                }
                else
                {
                    m_ArcPoints[0] = line.end;
                    m_ArcPoints[m_ArcPoints.Length - 1] = line.start;
                }
                SetLineRendererPositions();
                return;
            }
            else
            {
                // Both endpoints must lie strictly inside for the whole segment to become an arc.
                if ((line.start - activeDisk.position).sqrMagnitude < activeDisk.radius * activeDisk.radius)
                {
                    if ((line.end - activeDisk.position).sqrMagnitude < activeDisk.radius * activeDisk.radius)
                    {
                        activeDisk.sphere.GetHyperbolicLinePoints(line.start, line.end, m_ArcPoints, 0, m_ArcPoints.Length);
                        SetLineRendererPositions();
                        return;
                    }
                }

                lineRenderer.positionCount = 2;
                lineRenderer.SetPosition(0, line.start);
                lineRenderer.SetPosition(1, line.end);
                return;
            }
        }
        else
        {
            lineRenderer.positionCount = 2;
            lineRenderer.SetPosition(0, line.start);
            lineRenderer.SetPosition(1, line.end);
        }
    }

    void Update()
    {
        UpdateRenderer();
    }
}

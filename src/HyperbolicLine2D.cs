/*
 * Draws a segment with a LineRenderer and bends the parts inside the active disk into hyperbolic
 * arcs. Each Update maps the local endpoints into world space, intersects them with the active
 * circle and branches on the hit count. One hit draws an arc from the inside endpoint to the
 * boundary, then a straight piece to the other endpoint. Two hits put the arc between the hits,
 * with straight pieces at either end. No hits bend the line only when both endpoints are inside.
 * Without an active disk it draws a straight line.
 */
using UnityEngine;

[RequireComponent(typeof(LineRenderer))]
public class HyperbolicLine2D : MonoBehaviour
{
    [SerializeField] private Vector2 start = Vector2.zero;
    [SerializeField] private Vector2 end = Vector2.up;
    /// <summary>
    /// Total points in the arc buffer; a change in the inspector reallocates it on the next update.
    /// </summary>
    [SerializeField] private int m_SegmentCount = 32;

    private Vector3[] m_ArcPoints;
    public LineRenderer lineRenderer {get; private set;}
    public Line2D line { get; private set; }
    private Vector2[] m_Intersections = new Vector2[2];

    void Start()
    {
        lineRenderer = GetComponent<LineRenderer>();
        line = new Line2D(start, end);
    }

    private void TransformLineToWorldSpace()
    {
        // The cast drops z, so the line is treated in the XY plane.
        line.start = (Vector2)transform.TransformPoint(start);
        line.end = (Vector2)transform.TransformPoint(end);
    }

    private void SetLineRendererPositions()
    {
        lineRenderer.positionCount = m_ArcPoints.Length;
        lineRenderer.SetPositions(m_ArcPoints);
    }

    private void UpdateRenderer()
    {
        if (m_ArcPoints == null || m_ArcPoints.Length != m_SegmentCount)
        {
            m_ArcPoints = new Vector3[m_SegmentCount];
        }
        TransformLineToWorldSpace();
        var activeDisk = HyperbolicDisk2D.activeDisk;
        if (activeDisk != null)
        {
            var numberOfIntersections = activeDisk.circle.IntersectNonAlloc(line, m_Intersections);
            if (numberOfIntersections == 1)
            {
                // With one hit, the endpoint nearer the disk center is taken as the inside one;
                // the arc fills every slot but the last, which holds the outside endpoint.
                if ((line.start - activeDisk.position).sqrMagnitude < (line.end - activeDisk.position).sqrMagnitude)
                {
                    activeDisk.circle.GetHyperbolicLinePoints(line.start, m_Intersections[0], m_ArcPoints, 0, m_ArcPoints.Length - 1);
                    m_ArcPoints[m_ArcPoints.Length - 1] = line.end;
                }
                else
                {
                    activeDisk.circle.GetHyperbolicLinePoints(line.end, m_Intersections[0], m_ArcPoints, 0, m_ArcPoints.Length - 1);
                    m_ArcPoints[m_ArcPoints.Length - 1] = line.start;
                }
                SetLineRendererPositions();
            }
            else if (numberOfIntersections == 2)
            {
                // The arc fills slots 1 to n-2; the endpoint nearer m_Intersections[0] goes in
                // slot 0, so each straight piece joins the arc end beside it.
                activeDisk.circle.GetHyperbolicLinePoints(m_Intersections[0], m_Intersections[1], m_ArcPoints, 1, m_ArcPoints.Length - 2);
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
            }
            else
            {
                // No hits means the segment either lies wholly inside or misses the disk; only the
                // inside case is bent.
                if ((line.start - activeDisk.position).sqrMagnitude < activeDisk.radius * activeDisk.radius)
                {
                    if ((line.end - activeDisk.position).sqrMagnitude < activeDisk.radius * activeDisk.radius)
                    {
                        activeDisk.circle.GetHyperbolicLinePoints(line.start, line.end, m_ArcPoints, 0, m_ArcPoints.Length);
                        SetLineRendererPositions();
                        return;
                    }
                }

                lineRenderer.positionCount = 2;
                lineRenderer.SetPosition(0, line.start);
                lineRenderer.SetPosition(1, line.end);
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

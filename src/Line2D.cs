/*
 * Mutable 2D segment used as the input to Circle.IntersectNonAlloc; GetDirection returns a zero
 * vector for a zero-length segment.
 */
using UnityEngine;

public class Line2D
{
    public Vector2 start { get; set; }
    public Vector2 end { get; set; }

    public Vector2 GetDirection()
    {
        return (end - start).normalized;
    }

    public float GetMagnitude()
    {
        return (end - start).magnitude;
    }

    public float GetSquareMagnitude()
    {
        return (end - start).sqrMagnitude;
    }

    public Line2D()
    {
        start = Vector2.zero;
        end = Vector2.zero;
    }

    public Line2D(Vector2 start, Vector2 end)
    {
        this.start = start;
        this.end = end;
    }
}

/*
 * Mutable 3D segment that HyperbolicLine3D keeps in world coordinates; ToString prints each
 * endpoint with the given numeric format, one decimal by default, as [start->end].
 */
using UnityEngine;

public class Line3D
{
    public Vector3 start { get; set; }
    public Vector3 end { get; set; }

    public Vector3 GetDirection()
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

    public Line3D()
    {
        start = Vector3.zero;
        end = Vector3.zero;
    }

    public Line3D(Vector3 start, Vector3 end)
    {
        this.start = start;
        this.end = end;
    }

    public string ToString(string format = "F1")
    {
        return $"[{start.ToString(format)}->{end.ToString(format)}]";
    }
}

/*
 * Component that keeps a Circle in step with its transform every frame and registers itself in a
 * static list; the first disk to wake becomes activeDisk, which HyperbolicLine2D draws against.
 */
using System.Collections.Generic;
using UnityEngine;

public class HyperbolicDisk2D : MonoBehaviour
{
    public Circle circle { get; private set; }
    public float radius => circle.radius;
    public Vector2 position => circle.center;

    public static HyperbolicDisk2D activeDisk { get; set; }

    public static List<HyperbolicDisk2D> disks { get; private set; }

    void Awake()
    {
        if (disks == null)
        {
            disks = new List<HyperbolicDisk2D>();
        }
        // Destroying the active disk leaves activeDisk null rather than promoting another disk.
        if (activeDisk == null)
        {
            activeDisk = this;
        }

        disks.Add(this);
    }
    void OnDestroy()
    {
        if(activeDisk == this)
        {
            activeDisk = null;
        }
        disks.Remove(this);
    }

    void Start()
    {
        // circle stays null until Start runs, so radius and position can't be read before then.
        circle = new Circle();
    }

    void Update()
    {
        UpdateCircleTransform();
    }

    private void UpdateCircleTransform()
    {
        circle.center = TestHelper.Utilities.ProjectAndConstrainTransformToZPlane(transform);
        circle.radius = Mathf.Max(transform.localScale.x, transform.localScale.y);
    }
}

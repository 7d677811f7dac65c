/*
 * Component that keeps a Sphere on its transform's world position and largest local scale, and
 * registers itself statically; the first disk to wake becomes activeDisk, which HyperbolicLine3D
 * uses.
 */
using System.Collections.Generic;
using UnityEngine;

public class HyperbolicDisk3D : MonoBehaviour
{
    public Sphere sphere { get; private set; }
    public float radius => sphere.radius;
    public Vector3 position => sphere.center;

    public static HyperbolicDisk3D activeDisk { get; set; }

    public static List<HyperbolicDisk3D> disks { get; private set; }

    void Awake()
    {
        if (disks == null)
        {
            disks = new List<HyperbolicDisk3D>();
        }
        if (activeDisk == null)
        {
            // Set only when no disk is active, and cleared without a replacement in OnDestroy.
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
        // sphere is null until Start runs.
        sphere = new Sphere();
    }

    void Update()
    {
        UpdateSphereFromTransform();
    }

    private void UpdateSphereFromTransform()
    {
        sphere.center = transform.position;
        sphere.radius = Mathf.Max(transform.localScale.x, Mathf.Max(transform.localScale.y, transform.localScale.z));
    }
}

// Stand-in for Unity's UnityEngine Bounds, Matrix4x4, Ray, RaycastHit, Physics and LayerMask (no engine here: no geometry, Raycast hits nothing).
using System;

namespace UnityEngine;

[Serializable]
public struct Bounds
{
    public Vector3 center { get; set; }
    public Vector3 size { get; set; }

    public Bounds(Vector3 center, Vector3 size) => (this.center, this.size) = (center, size);

    public Vector3 extents => size * 0.5f;
    public Vector3 min { get => center - extents; set => SetMinMax(value, max); }
    public Vector3 max { get => center + extents; set => SetMinMax(min, value); }

    public void SetMinMax(Vector3 min, Vector3 max)
    {
        size = max - min;
        center = min + size * 0.5f;
    }
}

public struct Matrix4x4
{
    /// <summary>
    /// Unity's Matrix4x4 holds sixteen floats, m00 to m33, not these fields.
    /// </summary>
    public Vector3 position, scale;
    public Quaternion rotation;
}

public struct Ray
{
    public Vector3 origin, direction;

    public Ray(Vector3 origin, Vector3 direction) => (this.origin, this.direction) = (origin, direction.normalized);

    public Vector3 GetPoint(float distance) => origin + direction * distance;
}

public struct RaycastHit
{
    public float distance { get; set; }
    public Vector3 point { get; set; }
}

public static class Physics
{
    public static bool Raycast(Ray ray, out RaycastHit hitInfo)
    {
        hitInfo = default;
        return false;
    }
}

public struct LayerMask
{
    /// <summary>
    /// Layer names are fixed here; Unity takes them from the project's layer settings.
    /// </summary>
    static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "HUD", "Ghost", "Tutorial" };

    public static int NameToLayer(string layerName) => string.IsNullOrEmpty(layerName) ? -1 : Array.IndexOf(names, layerName);
}

// Stand-in for Unity's UnityEngine Rigidbody and colliders (no engine here): Engine moves bodies by velocity and sends box trigger messages.
namespace UnityEngine;

public class Rigidbody : Component
{
    public bool isKinematic { get; set; }
    public Vector3 velocity { get; set; }
    public Vector3 angularVelocity { get; set; }

    public void MovePosition(Vector3 position) => transform.position = position;

    public void MoveRotation(Quaternion rotation) => transform.rotation = rotation;
}

public class Collider : Component
{
    public bool enabled { get; set; } = true;
    public bool isTrigger { get; set; }
    public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);
}

public class BoxCollider : Collider
{
    public Vector3 center { get; set; }
    public Vector3 size { get; set; } = Vector3.one;
    /// <summary>
    /// The stub box ignores the transform's scale and rotation, unlike Unity, whose world bounds
    /// include both.
    /// </summary>
    public override Bounds bounds => new Bounds(transform.position + center, size);
}

public class Collider2D : Behaviour
{
    public bool isTrigger { get; set; }
}

public sealed class CircleCollider2D : Collider2D
{
    public float radius { get; set; } = 0.5f;
}

using UnityEngine;

/// <summary>
/// The camera that follows the display's target from behind and above.
/// </summary>
public class RaceCamera : MonoBehaviour
{
    public Transform target;
    public float distance = 8;
    public float height = 4;

    void LateUpdate()
    {
        if (target != null)
        {
            Step(5 * Time.deltaTime, 1, 1);
        }
    }

    /// <summary>
    /// Moves the fraction _position of the way to its place behind the target (1 snaps there) and
    /// turns the fraction _rotation towards it.
    /// </summary>
    public void Step(float _position, float _rotation, float _zoom)
    {
        transform.position = Vector3.Lerp(transform.position, target.position - target.forward * distance + Vector3.up * height, _position);
        Vector3 _forward = Vector3.Lerp(transform.forward, (target.position - transform.position).normalized, _rotation);
        transform.rotation = Quaternion.LookRotation(_forward);
    }
}

using UnityEngine;

/// <summary>
/// The camera that follows the display's target.
/// </summary>
public class RaceCamera : MonoBehaviour
{
    public Transform target;

    public void Step(float _position, float _rotation, float _zoom)
    {
    }
}

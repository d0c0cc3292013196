using UnityEngine;

/// <summary>
/// A name label that follows a car.
/// </summary>
public class CarMarker : MonoBehaviour
{
    public Transform target;
    public string label;
    public Color color;
}

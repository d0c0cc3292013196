using UnityEngine;

/// <summary>
/// Any object with a Vehicle is a car.
/// </summary>
public class Vehicle : MonoBehaviour
{
}

using UnityEngine;

/// <summary>
/// Drives a car along its circuit while controEnabled.
/// </summary>
public class CarIA : MonoBehaviour
{
    public Circuit easyCircuit;
    public Circuit hardCircuit;
    public float nextPointDist = 0.45f;
    public bool controEnabled = true;

    public void Reset()
    {
    }
}

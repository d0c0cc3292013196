using UnityEngine;

/// <summary>
/// Drives a car along its easy circuit, or its hard one when useHardCircuit, while controEnabled:
/// it aims at the point nextPointDist of the way along the segment after the one it is on.
/// </summary>
public class CarIA : MonoBehaviour
{
    public Circuit easyCircuit;
    public Circuit hardCircuit;
    public float nextPointDist = 0.45f;
    public bool controEnabled = true;
    public bool useHardCircuit;
    public float maxSteerAngle = 25;

    /// <summary>
    /// Back to the easy circuit with no input, as at the start of a race.
    /// </summary>
    public void Reset()
    {
        useHardCircuit = false;
        GetComponent<IVehicle>().SetInput(0, 0);
    }

    void Update()
    {
        if (!controEnabled)
        {
            return;
        }
        Circuit _circuit = useHardCircuit ? hardCircuit : easyCircuit;
        int _idx;
        float _percent;
        _circuit.Project(transform.position, out _idx, out _percent);
        Vector3 _aim = _circuit.GetPoint(_idx + 1, nextPointDist) - transform.position;
        float _angle = Mathf.Atan2(Vector3.Dot(Vector3.Cross(transform.forward, _aim), Vector3.up), Vector3.Dot(transform.forward, _aim)) * Mathf.Rad2Deg;
        GetComponent<IVehicle>().SetInput(1, Mathf.Clamp(_angle / maxSteerAngle, -1, 1));
    }
}

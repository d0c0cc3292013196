using UnityEngine;

/// <summary>
/// Steers the player's car from the player's input.
/// </summary>
public class TurnController : MonoBehaviour
{
    public bool blockWheel;
    public bool blockWheelLeft;
    public bool blockWheelRight;
    public GameObject directionMarkerProp;
    public float direction;

    public void Set(float _direction)
    {
        direction = _direction;
    }

    public float ResetDirection()
    {
        return 0;
    }

    public void SteerCar()
    {
        GetComponent<IVehicle>().SetInput(1, direction);
    }
}

using UnityEngine;

/// <summary>
/// Steers the player's car from the player's input (the horizontal axis); the car accelerates by
/// itself. The direction marker's local yaw shows the steering.
/// </summary>
public class TurnController : MonoBehaviour
{
    public bool blockWheel = true;
    public bool blockWheelLeft;
    public bool blockWheelRight;
    public GameObject directionMarkerProp;
    public float maxAngle = 90;
    public float direction;

    void Update()
    {
        if (blockWheel)
        {
            return;
        }
        float _input = Input.GetAxis("Horizontal");
        if ((blockWheelLeft && _input < 0) || (blockWheelRight && _input > 0))
        {
            _input = 0;
        }
        Set(Mathf.MoveTowards(direction, _input, 4 * Time.deltaTime));
        SteerCar();
    }

    public void Set(float _direction)
    {
        direction = _direction;
        directionMarkerProp.transform.localEulerAngles = new Vector3(0, direction * maxAngle, 0);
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

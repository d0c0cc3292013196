using UnityEngine;

/// <summary>
/// A car that accelerates towards its top speed and turns as it is steered.
/// </summary>
public class SimpleCar : Vehicle, IVehicle
{
    public AudioClip squidSound;
    public float topSpeed;
    public float acceleration;
    public float turnRate;
    public float throttle;
    public float steer;
    public float handicap = 1;

    public void Setup(float _speed, float _accel, float _stiffness)
    {
        topSpeed = _speed;
        acceleration = _accel;
        turnRate = _stiffness;
    }

    public void SetInput(float _throttle, float _steer)
    {
        throttle = _throttle;
        steer = _steer;
    }

    public void SetHandicap(float _factor)
    {
        handicap = _factor;
    }
}

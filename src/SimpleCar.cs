using UnityEngine;

/// <summary>
/// A car that accelerates towards its top speed and turns as it is steered, moving its Rigidbody
/// by setting its velocity. It stands still while the Rigidbody is kinematic.
/// </summary>
public class SimpleCar : Vehicle, IVehicle
{
    public AudioClip squidSound;
    public float topSpeed = 20;
    public float acceleration = 10;
    public float turnRate = 90;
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

    void Update()
    {
        Rigidbody _body = GetComponent<Rigidbody>();
        if (_body.isKinematic)
        {
            return;
        }
        transform.rotation = Quaternion.AngleAxis(steer * turnRate * Time.deltaTime, Vector3.up) * transform.rotation;
        float _speed = Mathf.MoveTowards(_body.velocity.magnitude, topSpeed * handicap * throttle, acceleration * Time.deltaTime);
        _body.velocity = transform.forward * _speed;
    }
}

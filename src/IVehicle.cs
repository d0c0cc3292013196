/// <summary>
/// What the drivers and the race set on a car.
/// </summary>
public interface IVehicle
{
    void Setup(float _speed, float _accel, float _stiffness);
    void SetInput(float _throttle, float _steer);
    void SetHandicap(float _factor);
}

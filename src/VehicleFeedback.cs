using UnityEngine;

/// <summary>
/// Tells the player's laps and counts the coins the player earns in a race: an overtake coin for
/// each place gained, a drift coin for each second steering hard, a nitro coin for each second at
/// top speed.
/// </summary>
public class VehicleFeedback : MonoBehaviour
{
    public int nitroCoins;
    public int driftCoins;
    public int overtakeCoins;
    public LapCounter lapCounter;
    private int lastPosition = -1;
    private float driftTime;
    private float nitroTime;

    /// <summary>
    /// While it is there and enabled, each lap of the car is told with its place.
    /// </summary>
    public void Set(LapCounter _lapCounter)
    {
        lapCounter = _lapCounter;
        lapCounter.onLapCompleted += (LapCounter.TargetData _data, int _laps) =>
        {
            if (this != null && enabled && _data.target == transform)
            {
                Debug.Log("Lap " + _laps + ", place " + (_data.position + 1));
            }
        };
    }

    void Update()
    {
        int _position = lapCounter.GetTargetData(transform).position;
        if (lastPosition >= 0 && _position < lastPosition)
        {
            overtakeCoins += lastPosition - _position;
        }
        lastPosition = _position;

        SimpleCar _car = GetComponent<SimpleCar>();
        float _speed = GetComponent<Rigidbody>().velocity.magnitude;
        driftTime += Mathf.Abs(_car.steer) > 0.8f && _speed > _car.topSpeed * 0.5f ? Time.deltaTime : 0;
        nitroTime += _speed >= _car.topSpeed * 0.95f ? Time.deltaTime : 0;
        driftCoins += Mathf.FloorToInt(driftTime);
        nitroCoins += Mathf.FloorToInt(nitroTime);
        driftTime -= Mathf.FloorToInt(driftTime);
        nitroTime -= Mathf.FloorToInt(nitroTime);
    }
}

using UnityEngine;

/// <summary>
/// Counts the coins the player earns in a race: nitro, drift and overtakes.
/// </summary>
public class VehicleFeedback : MonoBehaviour
{
    public int nitroCoins;
    public int driftCoins;
    public int overtakeCoins;
    public LapCounter lapCounter;

    public void Set(LapCounter _lapCounter)
    {
        lapCounter = _lapCounter;
    }
}

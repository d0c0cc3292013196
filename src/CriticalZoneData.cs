using System;

/// <summary>
/// How often the player stayed critically long (criticalCounter) or far too long (deadCounter)
/// in the zone of that name.
/// </summary>
[Serializable]
public class CriticalZoneData
{
    public string name;
    public int criticalCounter;
    public int deadCounter;
}

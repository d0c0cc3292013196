using System;

/// <summary>
/// Fuel units: a race costs one. The units are kept in the save game.
/// </summary>
[Serializable]
public class GasMeter
{
    public int units = 5;

    public int GetNumUnits()
    {
        return units;
    }

    /// <summary>
    /// Takes one unit; an empty meter stays at 0.
    /// </summary>
    public void Consume()
    {
        if (units > 0)
        {
            units--;
        }
    }

    public void FillOneUnit()
    {
        units++;
    }
}

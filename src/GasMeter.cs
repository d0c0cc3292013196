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

    public void Consume()
    {
        units--;
    }

    public void FillOneUnit()
    {
        units++;
    }
}

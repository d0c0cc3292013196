using System;
using System.Collections.Generic;

/// <summary>
/// Parts of each category by area. A car's specs are the sums of its selected parts' specs.
/// </summary>
[Serializable]
public class VehicleSpecs
{
    /// <summary>
    /// The performance areas of a car; their fields name the areas.
    /// </summary>
    public class CarSpecs
    {
        public int engine;
        public int tires;
        public int aero;
    }

    public class BoatSpecs
    {
        public int engine;
        public int propeller;
        public int hull;
    }

    /// <summary>
    /// The looks shared by every category.
    /// </summary>
    public class CommonSpecs
    {
        public int chassis;
        public int decal;
    }

    [Serializable]
    public class PartSpec
    {
        [Serializable]
        public class Cost
        {
            public int prize1;
            public int prize2;
        }

        [Serializable]
        public class Level
        {
            public Cost cost;
        }

        public float speed;
        public float accel;
        public float stiffness;
        public Level[] levels;

        public Level GetLevel(int _level)
        {
            return levels[_level];
        }
    }

    public List<Dictionary<string, PartSpec[]>> categories;

    public PartSpec GetPartSpec(Blackboard.ScenarioType _scenario, string _area, int _partIdx)
    {
        return categories[(int)_scenario][_area][_partIdx];
    }

    public int GetSize(Blackboard.ScenarioType _scenario, string _specName)
    {
        return categories[(int)_scenario][_specName].Length;
    }
}

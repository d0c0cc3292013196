using UnityEngine;

/// <summary>
/// Keeps a CPU car near the car it follows by changing its speed within [min, max].
/// </summary>
public class CarHandicap : MonoBehaviour
{
    public LapCounter.TargetData self;
    public LapCounter.TargetData rival;
    public float minHandicap;
    public float maxHandicap;
    public float offset;
    public float hardPathOffset;

    public void Set(Blackboard.ScenarioType _scenario, LapCounter.TargetData _self, LapCounter.TargetData _rival, float _minHandicap, float _maxHandicap, float _offset, float _hardPathOffset, bool _flag)
    {
        self = _self;
        rival = _rival;
        minHandicap = _minHandicap;
        maxHandicap = _maxHandicap;
        offset = _offset;
        hardPathOffset = _hardPathOffset;
    }
}

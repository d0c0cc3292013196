using UnityEngine;

/// <summary>
/// Keeps a CPU car near the car it follows: each frame its speed is scaled within [1 + min,
/// 1 + max] towards the spot offset metres ahead of the rival, and it takes its hard circuit while
/// it is behind the spot hardPathOffset metres ahead of the rival.
/// </summary>
public class CarHandicap : MonoBehaviour
{
    public LapCounter lapCounter;
    public Transform rival;
    public float minHandicap;
    public float maxHandicap;
    public float offset;
    public float hardPathOffset;
    public float metresForFullHandicap = 15;

    public void Set(Blackboard.ScenarioType _scenario, LapCounter.TargetData _self, LapCounter.TargetData _rival, float _minHandicap, float _maxHandicap, float _offset, float _hardPathOffset, bool _flag)
    {
        lapCounter = FindObjectOfType<LapCounter>();
        rival = _rival.target;
        minHandicap = _minHandicap;
        maxHandicap = _maxHandicap;
        offset = _offset;
        hardPathOffset = _hardPathOffset;
    }

    void Update()
    {
        float _self = lapCounter.GetTargetData(transform).GetDistance(), _rival = lapCounter.GetTargetData(rival).GetDistance();
        GetComponent<IVehicle>().SetHandicap(1 + Mathf.Clamp((_rival + offset - _self) / metresForFullHandicap * maxHandicap, minHandicap, maxHandicap));
        GetComponent<CarIA>().useHardCircuit = _rival + hardPathOffset > _self;
    }
}

using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Follows each target's progress along the circuit: segment, laps and place.
/// </summary>
public class LapCounter : MonoBehaviour
{
    public class TargetData
    {
        public Transform target;
        public int currentIdx;
        public float percent;
        public int laps;
        public int position;
        public int numPoints = 1;

        public float GetCircuitPercent()
        {
            return (currentIdx + percent) / numPoints;
        }
    }

    public event Action<TargetData, int> onLapCompleted;
    public event Action<TargetData, float> onTargetOutOfCircuit;
    public Circuit circuit;
    public List<TargetData> targets = new List<TargetData>();

    public void AddTarget(Transform _target)
    {
        targets.Add(new TargetData { target = _target });
    }

    public TargetData GetTargetData(Transform _target)
    {
        return targets.Find(x => x.target == _target);
    }

    public void ResetTarget(Transform _target)
    {
    }
}

using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Follows each target's progress along the circuit every frame: segment, laps and place. Off the
/// track (farther than halfWidth from the line) a target keeps the place where it left it.
/// </summary>
public class LapCounter : MonoBehaviour
{
    /// <summary>
    /// A value: GetTargetData and the events hand out copies (the race keeps the last lap event's
    /// one, zero until a lap is done).
    /// </summary>
    public struct TargetData
    {
        public Transform target;
        public int currentIdx;
        public float percent;
        public int laps;
        public int position;
        /// <summary>
        /// Laps run since the line, fractional; below 0 on the grid behind the line.
        /// </summary>
        public float progress;
        public float circuitLength;

        /// <summary>
        /// How far along the current lap the target is (0..1).
        /// </summary>
        public float GetCircuitPercent()
        {
            return progress - Mathf.Floor(progress);
        }

        /// <summary>
        /// Metres run since the line.
        /// </summary>
        public float GetDistance()
        {
            return progress * circuitLength;
        }
    }

    public event Action<TargetData, int> onLapCompleted;
    public event Action<TargetData, float> onTargetOutOfCircuit;
    public Circuit circuit;
    public float halfWidth = 10f;
    public List<TargetData> targets = new List<TargetData>();

    /// <summary>
    /// A target starting on the half of the lap before the line counts as behind it.
    /// </summary>
    public void AddTarget(Transform _target)
    {
        TargetData _data = new TargetData { target = _target, circuitLength = circuit.length };
        circuit.Project(_target.position, out _data.currentIdx, out _data.percent);
        float _percent = circuit.GetDistance(_data.currentIdx, _data.percent) / circuit.length;
        _data.progress = _percent > 0.5f ? _percent - 1 : _percent;
        targets.Add(_data);
    }

    public TargetData GetTargetData(Transform _target)
    {
        return targets.Find(x => x.target == _target);
    }

    /// <summary>
    /// Puts the target on the line at its place, facing along the line.
    /// </summary>
    public void ResetTarget(Transform _target)
    {
        TargetData _data = GetTargetData(_target);
        _target.position = circuit.GetPoint(_data.currentIdx, _data.percent);
        _target.rotation = Quaternion.LookRotation(circuit.GetPoint(_data.currentIdx + 1) - circuit.GetPoint(_data.currentIdx));
    }

    void Update()
    {
        for (int i = 0; i < targets.Count; i++)
        {
            TargetData _data = targets[i];
            int _idx;
            float _percent;
            float _offset = circuit.Project(_data.target.position, out _idx, out _percent);
            if (_offset > halfWidth)
            {
                if (onTargetOutOfCircuit != null)
                {
                    onTargetOutOfCircuit(_data, _offset);
                }
                continue;
            }
            _data.currentIdx = _idx;
            _data.percent = _percent;
            float _delta = circuit.GetDistance(_idx, _percent) / circuit.length - _data.GetCircuitPercent();
            _data.progress += _delta > 0.5f ? _delta - 1 : _delta < -0.5f ? _delta + 1 : _delta;
            targets[i] = _data;
        }
        for (int i = 0; i < targets.Count; i++)
        {
            TargetData _data = targets[i];
            _data.position = targets.FindAll(x => x.progress > _data.progress).Count;
            targets[i] = _data;
        }
        for (int i = 0; i < targets.Count; i++)
        {
            while (Mathf.FloorToInt(targets[i].progress) > targets[i].laps)
            {
                TargetData _data = targets[i];
                _data.laps++;
                targets[i] = _data;
                if (onLapCompleted != null)
                {
                    onLapCompleted(_data, _data.laps);
                }
            }
        }
    }
}

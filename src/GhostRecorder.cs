using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Records its target's run as samples every few frames, until the buffer is full.
/// </summary>
public class GhostRecorder : MonoBehaviour
{
    public event Action onGhostRecordFull;
    public bool paused;
    private GhostData data = new GhostData();
    private Transform target;
    private int frameSkip = 1;
    private int maxSamples = 600;

    public void SetTarget(Transform _target, Blackboard.RaceConfig.CPUSettings _specs, Dictionary<string, int> _parts)
    {
        target = _target;
        data.carData = new Dictionary<string, int>(_parts);
    }

    public void SetFrameSkip(int _frameSkip, int _maxSamples)
    {
        frameSkip = _frameSkip;
        maxSamples = _maxSamples;
    }

    public byte[] Save(float _raceTime)
    {
        data.raceTime = _raceTime;
        return System.Text.Encoding.UTF8.GetBytes(JsonFx.Json.JsonWriter.Serialize(data));
    }

    public void Save(string _path, float _raceTime)
    {
        System.IO.File.WriteAllBytes(_path, Save(_raceTime));
    }
}
